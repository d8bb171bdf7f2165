namespace DalvoTra.Repository
{
	using System;
	using DalvoTra.Utils;
	/// <summary>
	/// A 32-bit integer member property.
	/// </summary>
	public class CxInt32Property : CxNumericProperty
	{
		/// <summary>
		/// Holds the current, old and saved numbers. Whether each is empty is tracked by separate
		/// flags on m_PropertyBase.
		/// </summary>
		private CxPropertyInt32Values m_Values;

		/// <summary>
		/// The value of the property as Int32.
		/// </summary>
		/// <remarks>When the property is not internally unknown, the value of the property is stored into the m_Values.Value. Otherwise, the returned value is null. When the value is assigned, the property is set to be not internally unknown and m_Values.Value is assigned the property value. If the value is null, the internal property is set internally unknown and the value of the m_Values.Value is preserved. </remarks>
		/// <returns>Main value of the property as Int32.</returns>
		protected override object InternalValue
		{
			get
			{
                // Emptiness comes from the flag, so a number left in m_Values is hidden while the
                // flag is set.
                if( m_PropertyBase.IsValueNull )
                    return null;
                else
                    return m_Values.Value;
			}
			set
			{
				// The flag must be set first, because the next line reads it to decide whether to
				// keep the old number.
				m_PropertyBase.IsValueNull = ( value == null );
				// On null the previous number stays in place, hidden by the flag. Any boxed type
				// other than Int32 makes the cast throw InvalidCastException.
				m_Values.Value = m_PropertyBase.IsValueNull ? m_Values.Value : (Int32) value;
			}
		}
		/// <summary>
		/// The old value of the property as Int32.
		/// </summary>
		/// <remarks>When the property is not internally unknown, the value of the property is stored into the m_Values.OldValue. Otherwise, the returned value is null. When the value is assigned, the property is set to be not internally unknown and m_Values.OldValue is assigned the property value. If the value is null, the internal property is set internally unknown and the value of the m_Values.OldValue is preserved. </remarks>
		/// <returns>Old value of the property as Int32.</returns>
		protected override object InternalOldValue
		{
			get
			{
                if( m_PropertyBase.IsOldValueNull )
                    return null;
                else
                    return m_Values.OldValue;
			}
			set
			{
				// The flag must be set before the next line reads it.
				m_PropertyBase.IsOldValueNull = ( value == null );
				// On null the previous old number is kept, hidden by the flag.
				m_Values.OldValue = m_PropertyBase.IsOldValueNull ? m_Values.OldValue : (Int32) value;
			}
		}
		/// <summary>
		/// The saved property value as Int32.
		/// </summary>
		/// <remarks>When the property is not saved internally unknown, the value of the property is stored into the m_Values.SavedValue. Otherwise, the returned value is null. When the value is assigned, the property is set to be not saved internally unknown and m_Values.SavedValue is assigned the property value. If the value is null, the saved internal property is set saved internally unknown and the value of the m_Values.SavedValue is preserved. </remarks>
		/// <returns>Saved value of the property as Int32.</returns>
		protected override object InternalSavedValue
		{
			get
			{
                if( m_PropertyBase.IsSavedValueNull )
                    return null;
                else
                    return m_Values.SavedValue;
			}
			set
			{
				// The flag must be set before the next line reads it.
				m_PropertyBase.IsSavedValueNull = ( value == null );
				// On null the previous saved number is kept, hidden by the flag.
				m_Values.SavedValue = m_PropertyBase.IsSavedValueNull ? m_Values.SavedValue : (Int32) value;
			}
		}

		/// <summary>
		/// Constructor of the CxInt32Property.
		/// </summary>
		/// <param name="owner">The repository object that declared the property.</param>
		/// <param name="desc">Int32 member property description.</param>
        public CxInt32Property( CxRepositoryObject owner, CxPropertyDesc desc ) : base( owner, desc )
		{
		}
		/// <summary>
		/// Returns System.Int32 as type of values of the property.
		/// </summary>
		/// <remarks>Returns System.Int32 value.</remarks>
		/// <returns>The value infrastructural type of the values of the Int32.</returns>
        public override Type GetValueType()
        {
            return typeof( System.Int32 );
        }
	}
}
