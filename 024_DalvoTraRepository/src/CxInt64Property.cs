/*
 * Keeps a 64-bit integer property's current, old and saved values in a typed values holder.
 * Whether each value is null is stored in a separate flag on the property base, so the
 * object-typed accessors can return null.
 */
using System;
using DalvoTra.Data;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	public class CxInt64Property : CxNumericProperty
	{
		private CxPropertyInt64Values m_Values;

		protected override object InternalValue
		{
			get
			{
				if (!m_PropertyBase.IsValueNull)
					return m_Values.Value;

				return null;
			}

			set
			{
				m_PropertyBase.IsValueNull = (value == null);
				// On null, the stored number stays unchanged and only the flag is set, so the
				// getter returns null. A non-null value must be a boxed Int64, or the cast throws.
				m_Values.Value = (m_PropertyBase.IsValueNull) ? m_Values.Value : (Int64)value;
			}

		}

		protected override object InternalOldValue
		{
			get
			{
				if (!m_PropertyBase.IsOldValueNull)
					return m_Values.OldValue;

				return null;
			}

			set
			{
				m_PropertyBase.IsOldValueNull = (value == null);
				m_Values.OldValue = (m_PropertyBase.IsOldValueNull) ? m_Values.OldValue : (Int64)value;
			}
		}

		protected override object InternalSavedValue
		{
			get
			{
				if (!m_PropertyBase.IsSavedValueNull)
					return m_Values.SavedValue;

				return null;
			}

			set
			{
				m_PropertyBase.IsSavedValueNull = (value == null);
				m_Values.SavedValue = (m_PropertyBase.IsSavedValueNull) ? m_Values.SavedValue : (Int64)value;
			}
		}

		public CxInt64Property(CxRepositoryObject owner, CxPropertyDesc desc)
			: base(owner, desc)
		{
		}

		public override Type GetValueType()
		{
			return typeof(Int64);
		}
	}
}//namespace DalvoTra.Repository
