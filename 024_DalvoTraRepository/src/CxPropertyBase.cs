using System;
using DalvoTra.Data;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	/// <summary>
	/// The base class of the property.
	/// </summary>
	public struct CxPropertyBase
	{
		/// <summary>
		/// The property type is kept in one byte, so NxPropertyType values must fit in 0 to 255.
		/// </summary>
		private byte m_PropertyType;
		/// <summary>
		/// The type of the property.
		/// </summary>
		public NxPropertyType Type
		{
			get
			{
				return (NxPropertyType)m_PropertyType;
			}
			set
			{
				m_PropertyType = (byte)value;
			}
		}

		/// <summary>
		/// The eight flags share this byte as bits 0x01 to 0x80, each used by exactly one property
		/// below.
		/// </summary>
		private byte m_Bools;
		/// <summary>
		/// If true, the value of the property has been changed.
		/// </summary>
		public bool ValueModified
		{
			get
			{
				return ((m_Bools & 0x01) != 0);
			}
			set
			{
				// The bit is cleared first and then set again only when value is true, so the
				// other seven flags are left as they were.
				m_Bools = (byte)(m_Bools & ~0x01);
				if (value) m_Bools = (byte)(m_Bools | 0x01);
			}
		}

		/// <summary>
		/// If true, the saved value of the property has been changed.
		/// </summary>
		public bool SavedValueModified
		{
			get
			{
				return ((m_Bools & 0x02) != 0);
			}
			set
			{
				m_Bools = (byte)(m_Bools & ~0x02);
				if (value) m_Bools = (byte)(m_Bools | 0x02);
			}
		}

		/// <summary>
		/// The value of the property is saved to the database.
		/// </summary>
		public bool IsPosted
		{
			get
			{
				return ((m_Bools & 0x04) != 0);
			}
			set
			{
				m_Bools = (byte)(m_Bools & ~0x04);
				if (value) m_Bools = (byte)(m_Bools | 0x04);
			}
		}

		/// <summary>
		/// Indicates that the value of a property is to be reset.
		/// </summary>
		public bool Cancelling
		{
			get
			{
				return ((m_Bools & 0x08) != 0);
			}
			set
			{
				m_Bools = (byte)(m_Bools & ~0x08);
				if (value) m_Bools = (byte)(m_Bools | 0x08);
			}
		}

		/// <summary>
		/// Indicates that the value of a property is being loaded from the database.
		/// </summary>
		public bool LoadingValue
		{
			get
			{
				return ((m_Bools & 0x10) != 0);
			}
			set
			{
				m_Bools = (byte)(m_Bools & ~0x10);
				if (value) m_Bools = (byte)(m_Bools | 0x10);
			}
		}

		///<summary>
		/// Indicates that the value of a property is empty.
		/// </summary>
		public bool IsValueNull
		{
			get
			{
				return ((m_Bools & 0x20) != 0);
			}
			set
			{
				m_Bools = (byte)(m_Bools & ~0x20);
				if (value) m_Bools = (byte)(m_Bools | 0x20);
			}
		}

		///<summary>
		/// Indicates that the old value of a property is empty.
		/// </summary>
		public bool IsOldValueNull
		{
			get
			{
				return ((m_Bools & 0x40) != 0);
			}
			set
			{
				m_Bools = (byte)(m_Bools & ~0x40);
				if (value) m_Bools = (byte)(m_Bools | 0x40);
			}
		}

		///<summary>
		/// Indicates that the saved value of a property is empty.
		/// </summary>
		public bool IsSavedValueNull
		{
			get
			{
				return ((m_Bools & 0x80) != 0);
			}
			set
			{
				m_Bools = (byte)(m_Bools & ~0x80);
				if (value) m_Bools = (byte)(m_Bools | 0x80);
			}
		}
		/// <summary>
		/// Determines the order of the property.
		/// </summary>
		public short Order;
	}
}
