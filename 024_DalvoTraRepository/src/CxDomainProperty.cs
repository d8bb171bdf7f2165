/*
 * Limits a string property to the keys of a domain value list that the repository fetches by
 * DomainCd; each key is a stored value, and the text it maps to is shown to users. Loaded and
 * assigned values are coerced to a listed key, and display text is translated both ways through
 * that list.
 */
using System;
using System.Collections.Specialized;

using DalvoTra.Utils;

namespace DalvoTra.Repository {
	/// <summary>
	/// Represents dynamic repository object property from domain.
	/// </summary>
	public class CxDomainProperty: CxStringProperty {
		public CxDomainProperty(CxRepositoryObject owner, CxPropertyDesc desc): base(owner, desc) {
		}

		protected override void Init(CxPropertyDesc desc) {
			base.Init(desc);
			// A domain code is required before the list is fetched; the first key becomes the
			// initial value.
			if (CxUtils.IsEmpty(DomainCd))
				throw new ExRepositoryPropertyException(this, "Field DOMAIN_CD should be not empty.");
			NameValueCollection v = GetValues();
			if (v != null && v.Count>0)
				InternalSetValue(v.AllKeys[0]);
		}

		public virtual NameValueCollection GetValues() {
			return Repository.GetDomainValues(DomainCd);
		}

		protected string CorrectValue(string proposedValue)
		{
			string value = proposedValue;
			NameValueCollection values = GetValues();
			if (values != null && values.Count>0)
			{
				string[] _values = values.AllKeys;
				// For example, with keys A and B, proposing C yields A, while an empty or missing
				// list yields "".
				if (Array.IndexOf(_values, proposedValue)<0)
					value = _values[0];
			}
			else
				value = "";
			return value;
		}

		protected internal override void LoadValue(string storableValue) {
			base.LoadValue(CorrectValue(storableValue));
		}

		protected internal override void InternalSetValue(object objectValue) {
			// Null is accepted only while cancelling, and then it is coerced like any unknown key.
			if (objectValue == null && !m_PropertyBase.Cancelling)
				throw new ExRepositoryPropertyException(this, "Value should be not empty.");
			string value = CorrectValue(objectValue != null ? objectValue.ToString() : null);
			base.InternalSetValue((object)value);
		}

		protected override string GetDisplayText() {
			string value = CxUtils.Nvl(GetValue(), "").ToString();
			NameValueCollection values = GetValues();
			if (values != null)
				return values[value];
			return "";
		}

		protected override void SetDisplayText(string displayText) {
			NameValueCollection values = GetValues();
			if (values != null) {
				string value = "";
				foreach(string _value in values.AllKeys) {
					if (values[_value] == displayText) {
						value = _value;
						break;
					}
				}
				// Text that matches no entry sets the empty string.
				SetValue(value);
			}
		}

	}
}
