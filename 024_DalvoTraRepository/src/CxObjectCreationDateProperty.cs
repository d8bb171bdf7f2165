/*
 * Exposes the owner object's CreationDate as a date property named "CreationDate". The owner
 * resolves the caption, with "Created" as the default. The description is built from the
 * lowercased class caption, with "object" passed to CxUtils.Nvl as the fallback.
 */
using System;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	public class CxObjectCreationDateProperty : CxObjectDateProperty
	{
		public const string NAME = "CreationDate";

		public static string DefaultCaption = "Created";
		private const string TEMPLATE_DESCRIPTION = "The date and time the {0} was created.";

		public CxObjectCreationDateProperty(CxRepositoryObject owner) : base(owner, NAME)
		{
		}

		protected override object InternalGetValue()
		{
			return m_Owner.CreationDate;
		}

		protected override string GetCaption()
		{
			return m_Owner.GetPropertyCaption(this, DefaultCaption);
		}

		protected override string GetDescription()
		{
			return string.Format(TEMPLATE_DESCRIPTION, CxUtils.Nvl(m_Owner.ClassCaption, "object").ToLower());
		}
	}
}
