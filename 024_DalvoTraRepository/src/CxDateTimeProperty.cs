/*
 * Stores a nullable DateTime property of a repository object, keeping current, old and saved
 * values with their null state held in flags on m_PropertyBase. Values reach storage as text
 * through GetStorableValue and come back through LoadValue, both using the invariant culture so
 * the text parses the same on any machine. CxObjectDateProperty fixes the subclass as a read-only,
 * non-storable, predefined entry in a "History" group.
 */
using System;

using System.Globalization;
using DalvoTra.Utils;
using DalvoTra.Data;


namespace DalvoTra.Repository
{
	/// <summary>
	/// Summary description for CxDateTimeProperty.
	/// </summary>
	public class CxDateTimeProperty : CxAbstractProperty
	{
		/// <summary>
		/// Holds the current, old and saved DateTime; whether each is null is tracked separately by
		/// the IsValueNull, IsOldValueNull and IsSavedValueNull flags.
		/// </summary>
		private CxPropertyDateTimeValues m_Values;

		protected override object InternalValue
		{
			get 
			{ 
				return m_PropertyBase.IsValueNull ? null : m_Values.Value; 
			}
			set	
			{
				m_PropertyBase.IsValueNull = (value == null);
				// A null value only sets the flag and leaves the stored DateTime unchanged, since
				// unboxing null to DateTime would throw.
				m_Values.Value = (m_PropertyBase.IsValueNull ? m_Values.Value : (DateTime)value );
			}
		}

		protected override object InternalOldValue
		{
			get 
			{ 
				return m_PropertyBase.IsOldValueNull ? null : m_Values.OldValue; 
			}
			set	
			{
				m_PropertyBase.IsOldValueNull = (value == null);
				m_Values.OldValue = (m_PropertyBase.IsOldValueNull ? m_Values.OldValue : (DateTime)value );
			}
		}
		protected override object InternalSavedValue
		{
			get 
			{ 
				return m_PropertyBase.IsSavedValueNull ? null : m_Values.SavedValue; 
			}
			set	
			{
				m_PropertyBase.IsSavedValueNull = (value == null);
				m_Values.SavedValue = (m_PropertyBase.IsSavedValueNull ? m_Values.SavedValue : (DateTime)value );
			}
		}

		public CxDateTimeProperty(CxRepositoryObject owner, CxPropertyDesc desc)
			: base(owner, desc)
		{
		}

		public CxDateTimeProperty(CxRepositoryObject owner, string name)
			: base(owner, name)
		{
		}

		public CxDateTimeProperty(CxRepositoryObject owner, string name, DateTime propValue)
			: this(owner, name)
		{
			// Both are set so the value and old value begin equal.
			this.InternalValue = propValue;
			this.InternalOldValue = propValue;
		}

		public override Type GetValueType()
		{
			return typeof(DateTime);
		}

		protected override string GetFormatString()
		{
			string result = m_Desc.FormatString;
			
			// An empty format falls back to "g", the standard short date and short time pattern.
			if (CxUtils.IsEmpty(result))
				result = "g";
			
			return result;
		}

		protected virtual bool GetIsDateOnly()
		{
			return false;
		}

		protected IFormatProvider GetDefaultFormatProvider()
		{
			return DateTimeFormatInfo.InvariantInfo;
		}

		public override string GetStorableValue()
		{
			// A null value becomes an empty string, which LoadValue later routes to
			// InternalSetStorableValue rather than parsing.
			object objectValue = CxUtils.Nvl(GetValue(), "");

			return Convert.ToString(objectValue, GetDefaultFormatProvider());
		}

		protected internal override void LoadValue(string storableValue)
		{
			// The loading flag is cleared in finally, so a FormatException from DateTime.Parse
			// does not leave it set.
			m_PropertyBase.LoadingValue = true;

			try
			{
				if (CxUtils.IsEmpty(storableValue))
				{
					InternalSetStorableValue(storableValue);
				}
				else
				{
					DateTime propValue;
					
					propValue = DateTime.Parse(storableValue, GetDefaultFormatProvider());
					
					InternalSetValue(propValue);
				}
			}
			finally
			{
				m_PropertyBase.LoadingValue = false;
			}
		}

		public bool IsDateOnly
		{
			get 
			{ 
				return GetIsDateOnly(); 
			}
		}
	}


	/// <summary>
	/// Summary description for CxObjectDateProperty.
	/// </summary>
	public class CxObjectDateProperty : CxDateTimeProperty
	{
		public const int OBJ_DATE_PROP_GROUP_ORDER = 1000;
		public const string OBJ_DATE_PROP_GROUP_NAME = "History";

		public CxObjectDateProperty(CxRepositoryObject owner, string name)
			:base(owner, name)
		{
		}

		protected override bool GetIsStorable()
		{
			return false;
		}
		protected override bool GetIsReadOnly()
		{
			return true;
		}
		protected override bool GetIsPredefined()
		{
			return true;
		}
		protected override int GetGroupOrder()
		{
			return OBJ_DATE_PROP_GROUP_ORDER;
		}
		protected override string GetGroupName()
		{
			return OBJ_DATE_PROP_GROUP_NAME;
		}
	}
}
