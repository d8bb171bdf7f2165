/*
 * Exposes the owner object's Name as a mandatory, predefined string property of length 100. It
 * appears in lookup lists and is reported as not storable. Reading it returns the owner's Name,
 * and setting it also writes the text back to the owner. The description is the owner's
 * NamePropertyDescription, or a sentence built from the lowercased class caption.
 */
using System;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	public class CxObjectNameProperty : CxStringProperty
	{
		public const string NAME = "Name";
		public static string DefaultCaption = "Name";

		public CxObjectNameProperty(CxRepositoryObject owner) : base(owner, NAME)
		{
		}

		protected override bool GetIsInLookupList()
		{
			return true;
		}

		protected override object InternalGetValue()
		{
			return m_Owner.Name;
		}

		protected internal override void InternalSetValue(object objectValue)
		{
			base.InternalSetValue(objectValue);
			// The base setter runs first, then the owner's Name takes the value's text. A null
			// objectValue makes ToString throw NullReferenceException.
			m_Owner.Name = objectValue.ToString();
		}

		protected override bool GetIsStorable()
		{
			return false;
		}

		protected override string GetCaption()
		{
			return m_Owner.GetPropertyCaption(this, DefaultCaption);
		}

		protected override bool GetIsPredefined()
		{
			return true;
		}

		protected override bool GetIsMandatory()
		{
			return true;
		}

		protected override int GetValueLength()
		{
			return 100;
		}

		protected override string GetDescription()
		{
			// With an empty description and a class caption "Report", the text would read
			// "Indicates the unique name of the report."
			return CxUtils.Nvl(
				m_Owner.NamePropertyDescription,
				"Indicates the unique name of the " + CxUtils.Nvl(m_Owner.ClassCaption, "object").ToLower() + ".");
		}
	}
}
