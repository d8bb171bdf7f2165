/*
 * Exposes the owning object's modification date as a date property and returns null when no date
 * is set. The owner resolves the caption, and the description is built from the owner's class
 * caption.
 */
using System;

using DalvoTra.Utils;

namespace DalvoTra.Repository
{
    public class CxObjectModificationDateProperty : CxObjectDateProperty
    {
        public const string NAME = "ModificationDate";
        public static string DefaultCaption = "Modified";
        private const string TEMPLATE_DESCRIPTION = "The data and time the {0} was last modified.";

        public CxObjectModificationDateProperty(CxRepositoryObject owner) : base(owner, NAME)
        {
        }

        protected override object InternalGetValue()
        {
            // DateTime.MinValue marks an unset date, so the property yields null rather than a
            // year-one timestamp.
            if(m_Owner.ModificationDate != DateTime.MinValue)
                return m_Owner.ModificationDate;

            return null;
        }

        protected override string GetCaption()
        {
            return m_Owner.GetPropertyCaption(this, DefaultCaption);
        }

        protected override string GetDescription()
        {
            return string.Format(TEMPLATE_DESCRIPTION, m_Owner.ClassCaption.Nvl("object").ToLower());
        }
    }
}
