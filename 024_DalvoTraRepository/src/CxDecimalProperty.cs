/*
 * Holds a decimal repository property as current, old and saved values, each paired with its own
 * null flag on m_PropertyBase; the base numeric property works through these object-typed
 * overrides, and the class reports Decimal as its non-integer value type.
 */
using System;

namespace DalvoTra.Repository
{
    using PROPERTY_DESC = CxPropertyDesc;
    using PropertyBase = CxPropertyBase;

    public class CxDecimalProperty : CxNumericProperty
    {
        /// <summary>
        /// Nullness lives only in the flags, so a slot keeps its last decimal after null is
        /// assigned.
        /// </summary>
        private CxPropertyDecimalValues m_Values;

        protected override object InternalValue
        {
            get
            {
                return m_PropertyBase.IsValueNull ? null : (object)m_Values.Value;
            }

            set
            {
                m_PropertyBase.IsValueNull = value == null;
                // A non-null value must be a boxed Decimal: a boxed int 5 throws
                // InvalidCastException, after the null flag has already been cleared.
                m_Values.Value = m_PropertyBase.IsValueNull ? m_Values.Value : (Decimal)value;
            }
        }

        protected override object InternalOldValue
        {
            get
            {
                return m_PropertyBase.IsOldValueNull ? null : (object)m_Values.OldValue;
            }

            set
            {
                m_PropertyBase.IsOldValueNull = value == null;
                m_Values.OldValue = m_PropertyBase.IsOldValueNull ? m_Values.OldValue : (Decimal)value;
            }
        }

        protected override object InternalSavedValue
        {
            get
            {
                return m_PropertyBase.IsSavedValueNull ? null : (object)m_Values.SavedValue;
            }

            set
            {
                m_PropertyBase.IsSavedValueNull = value == null;
                m_Values.SavedValue = m_PropertyBase.IsSavedValueNull ? m_Values.SavedValue : (Decimal)value;
            }
        }

        public CxDecimalProperty(CxRepositoryObject owner, CxPropertyDesc desc)
            : base(owner, desc)
        {
        }

        public override Type GetValueType()
        {
            return typeof(Decimal);
        }


        /// <summary>
        /// Decimal values may carry fractional digits, so this property is never treated as
        /// integer.
        /// </summary>
        protected override bool GetIsInteger()
        {
            return false;
        }
    }
}
