/*
 * Holds a string property value with its old and saved copies and, on each set outside loading or
 * cancelling, rejects text longer than ValueLength.
 */
using System;

namespace DalvoTra.Repository
{
	/// <summary>
	/// Summary description for CxStringProperty.
	/// </summary>
	public class CxStringProperty : CxAbstractProperty
	{
		private string m_Value;
		private string m_OldValue;
		private string m_SavedValue;

		protected override object InternalValue
		{
			get { return m_Value; }
			set { m_Value = (string)value; }
		}

		protected override object InternalOldValue
		{
			get { return m_OldValue; }
			set { m_OldValue = (string)value; }
		}
		
		protected override object InternalSavedValue
		{
			get { return m_SavedValue; }
			set { m_SavedValue = (string)value; }
		}

		public CxStringProperty(CxRepositoryObject owner, CxPropertyDesc desc)
			: base(owner, desc)
		{
		}

		public CxStringProperty(CxRepositoryObject owner, string name)
			: base(owner, name)
		{
		}

		public CxStringProperty(CxRepositoryObject owner, string name, string propValue)
			: this(owner, name)
		{
			// Assigns the fields directly, so this initial value skips the length check in
			// InternalSetValue.
			m_Value = propValue;
			m_OldValue = propValue;
		}

		public override Type GetValueType()
		{
			return typeof(string);
		}

		protected internal override void InternalSetValue(object objectValue)
		{
			// A ValueLength of zero or less means no limit and null counts as empty; with
			// ValueLength 5, "abcdef" (length 6) throws ExRepositoryPropertyLengthException.
			if (!m_PropertyBase.Cancelling 
				&& !m_PropertyBase.LoadingValue
				&& ValueLength > 0 
				&& DalvoTra.Utils.CxUtils.Nvl(objectValue, "").ToString().Length > ValueLength)
					throw new ExRepositoryPropertyLengthException(this);

			base.InternalSetValue(objectValue);
		}
	}
}
