namespace DalvoTra.Repository
{
	using System;
	using System.Globalization;
	using DalvoTra.Utils;
	/// <summary>
	/// A numeric member property.
	/// </summary>
    public abstract class CxNumericProperty : CxAbstractProperty
	{
		/// <summary>
		/// Constructor of the CxNumericProperty.
		/// </summary>
		/// <param name="owner">The repository object that declared the property.</param>
		/// <param name="desc">Number member property description.</param>
        public CxNumericProperty( CxRepositoryObject owner, CxPropertyDesc desc ) : base( owner, desc )
		{
		}
        /// <summary>
        /// Determines whether values of properties are integers.
        /// </summary>
        /// <remarks>The property is an integral type if this method returns true, False otherwise. This method may be overridden in inheriting classes.</remarks>
        /// <returns>True if values of the properties are integral, false otherwise.</returns>
        protected virtual bool GetIsInteger()
        {
            // Integral by default, so a subclass holding fractional values has to override this to
            // return false.
            return true;
        }
		/// <summary>
		/// Gets the number that is the minimal value that the property can have.
		/// </summary>
		/// <remarks>The value of the MinValue attribute of the property description is returned as a numeric constant.</remarks>
		/// <returns>The value of the MinValue property.</returns>
		protected decimal GetMinValue()
		{
			// A bound that does not parse is reported as absent by GetIsExistMinValue, so check
			// that before relying on the number returned here.
			return CxUtils.ParseDecimal( m_Desc.MinValue, 0 );
		}
		/// <summary>
		/// Gets the number that is the maximal value that the property can have.
		/// </summary>
		/// <remarks>The value of the MaxValue attribute of the property description is returned as a numeric constant.</remarks>
		/// <returns>The value of the MaxValue property.</returns>
        protected decimal GetMaxValue()
		{
			return CxUtils.ParseDecimal( m_Desc.MaxValue, 0 );
		}

		/// <summary>
		/// Validates if the property has the minimal value and if it can be read as numeric constant.
		/// </summary>
		/// <remarks>Returns true if the MinValue.HasValue property of the property desriptor is true and the MinValue can be read as a numeric constant.</remarks>
		/// <returns>True if the property has MinValue defined correctly, false otherwise.</returns>
        protected override bool GetIsExistMinValue()
        {
            // A bound counts only if the base reports it and its text also parses as a decimal.
            bool exist = base.GetIsExistMinValue();
            if( exist )
            {
                try
                {
                    // The result is discarded because this only tests the text. Any exception,
                    // including one for null text, marks the bound as absent. With no provider
                    // given, parsing follows the current thread culture.
                    Decimal.Parse( m_Desc.MinValue );
                }
                catch
                {
                    exist = false;
                }
            }
            return exist;
        }
		/// <summary>
		/// Validates if the property has the maximal value and if it can be read as numeric constant.
		/// </summary>
		/// <remarks>Returns true if the MaxValue.HasValue property of the property desriptor is true and the MaxValue can be read as a numeric constant.</remarks>
		/// <returns>True if the property has MaxValue defined correctly, false otherwise.</returns>
        protected override bool GetIsExistMaxValue()
        {
            // A bound counts only if the base reports it and its text also parses as a decimal.
            bool exist = base.GetIsExistMaxValue();
            if( exist )
            {
                try
                {
                    // The result is discarded because this only tests the text. Any exception
                    // marks the bound as absent. Parsing follows the current thread culture.
                    Decimal.Parse( m_Desc.MaxValue );
                }
                catch
                {
                    exist = false;
                }
            }
            return exist;
        }

        /// <summary>
        /// Gets the format provider used for reading and writing numbers from/to internal storage as string.
        /// </summary>
        /// <remarks>NumberFormatInfo.InvariantInfo is returned.</remarks>
        /// <returns>The NumberFormatInfo.InvariantInfo instance.</returns>
        protected IFormatProvider GetDefaultFormatProvider()
        {
            // Invariant formatting keeps stored text the same on every machine, e.g. 1234.5 is
            // always written "1234.5" and never "1234,5".
            return NumberFormatInfo.InvariantInfo;
        }
        /// <summary>
        /// Retrieves the value of the instance as string from the internal storage.
        /// </summary>
        /// <remarks>If the instance is not null, the Convert.ToString( value, this.GetDefaultFormatProvider() ) value is returned. Otherwise String.Empty is returned. </remarks>
        /// <returns>String value of the value of the instance that may be used in serialization or when storing the value.</returns>
        public override string GetStorableValue()
        {
            // An empty value is written as an empty string, which LoadValue recognises and loads
            // back as empty.
            object val = DalvoTra.Utils.CxUtils.Nvl( GetValue(), "" );
            return Convert.ToString( val, GetDefaultFormatProvider() );
        }
        /// <summary>
        /// Loads given value as main value of the instance.
        /// </summary>
        /// <remarks>If the storable value is not empty the value is Decimal.Parse( storableValue, num format provider ). 
        /// The main value is set to the calculated numeric constant (as object). Otherwise, the storable value is set as it is.</remarks>
        /// <param name="storableValue">Storable value that is used when loading the value.</param>
        /// <exception cref="DalvoTra.Repository.CxValueLoadFaultException"> if problems with loading the value are encountered.</exception>
        /// <exception cref="DalvoTra.Repository.CxPropertyInvalidContentException"> if the property value is not suitable to the type.</exception>
        protected internal override void LoadValue( string storableValue )
        {
            // The flag is raised for the whole load and cleared in finally, so a FormatException
            // or OverflowException from parsing cannot leave it set.
            m_PropertyBase.LoadingValue = true;
            try
            {
                if( CxUtils.IsEmpty( storableValue ) )
                {
                    // Empty text is stored as it is rather than parsed, because Decimal.Parse
                    // would throw on it.
                    this.InternalSetStorableValue( storableValue );
                }
                else
                {
                    // The default number style allows a sign, a decimal point and group
                    // separators, e.g. "-1,234.5" gives -1234.5, but exponent text such as "1e3"
                    // throws.
                    decimal dec = Decimal.Parse( storableValue, GetDefaultFormatProvider() );
                    this.InternalSetValue( dec );
                }
            }
            finally
            {
                m_PropertyBase.LoadingValue = false;
            }
        }

        /// <summary>
        /// Determines whether values of the property are integers.
        /// </summary>
        /// <remarks>The property is an integral type if this property returns true, False otherwise.</remarks>
        /// <returns>True if values of the properties are integral, false otherwise.</returns>
        public bool IsInteger
        {
            get
            {
                return this.GetIsInteger();
            }
        }
        /// <summary>
        /// Gets the number that is the minimal value that the property can have.
        /// </summary>
        /// <remarks>The value of the MinValue attribute of the property description is returned as a decimal constant.</remarks>
        /// <returns>The value of the MinValue property.</returns>
        public decimal MinValue
        {
            get
            {
                return this.GetMinValue();
            }
        }
        /// <summary>
        /// Gets the number that is the maximal value that the property can have.
        /// </summary>
        /// <remarks>The value of the MaxValue attribute of the property description is returned as a decimal constant.</remarks>
        /// <returns>The value of the MaxValue property.</returns>
        public decimal MaxValue
        {
            get
            {
                return this.GetMaxValue();
            }
        }
    }
}
