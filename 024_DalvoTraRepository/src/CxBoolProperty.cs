using System;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	/// <summary>
	/// A yes/no property. It is stored as "Y" or "N", like the flag columns of the repository, and
	/// an empty stored value means no value.
	/// </summary>
	public class CxBoolProperty : CxAbstractProperty
	{
		private object m_Value;
		private object m_OldValue;
		private object m_SavedValue;

		protected override object InternalValue
		{
			get { return m_Value; }
			set { m_Value = value; }
		}

		protected override object InternalOldValue
		{
			get { return m_OldValue; }
			set { m_OldValue = value; }
		}

		protected override object InternalSavedValue
		{
			get { return m_SavedValue; }
			set { m_SavedValue = value; }
		}

		public CxBoolProperty(CxRepositoryObject owner, CxPropertyDesc desc)
			: base(owner, desc)
		{
		}

		public override Type GetValueType()
		{
			return typeof(bool);
		}

		/// <summary>
		/// Accepts the texts CxUtils.ParseBool knows ("Y", "N", "True", "0" ...); anything else
		/// reads as false.
		/// </summary>
		protected internal override void InternalSetStorableValue(string strValue)
		{
			InternalSetValue(CxUtils.IsEmpty(strValue) ? null : (object)CxUtils.ParseBool(strValue));
		}

		public override string GetStorableValue()
		{
			object value = GetValue();
			return value == null ? "" : ((bool)value ? "Y" : "N");
		}

		/// <summary>
		/// False when the property has no value.
		/// </summary>
		public bool BoolValue
		{
			get
			{
				object value = GetValue();
				return value is bool && (bool)value;
			}
		}
	}
}
