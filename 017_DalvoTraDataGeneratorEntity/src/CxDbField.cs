/*
 * Builds a repository field from a database column description. Init copies the column's
 * description, ordinal position, native type, default value, computed flag and min/max values into
 * inherited properties. It also derives two summaries from the column's ReferencedByPaths: a
 * comma-separated list of dotted names, and a caption list. The caption list is stored in the
 * ReferencedByAsString property, so the public GetReferencedByAsString override returns the stored
 * text and does not recompute it. The field's display text is its Name, and its field type is
 * always DbField.
 */
using System;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Utils;
using DalvoTra.Data;
using DalvoTra.Repository;
using DalvoTra.DataGenerator.Entity;

namespace DalvoTra.DataGenerator.Entity
{
	public class CxDbField : CxAbstractNativeField 
    {
        public CxDbField(CxRepositoryObjectDesc objDesc)
            : base(objDesc)
        {
        }

        protected override string GetText()
        {
            return Name;
        }

        public string PreSavedReferencedByAsString
        {
            get
            {
                return (string)this["ReferencedByAsString"];
            }
            set
            {
                this["ReferencedByAsString"] = value;
            }
        }

        protected override NxFieldType GetFieldType()
        {
            return NxFieldType.DbField;
        }

        /// <summary>
        /// Joins path[0], path[1] and path[2] with dots, dropping empty leading parts. For example,
        /// paths ("s","t","c") and ("","t","c") give "s.t.c,t.c". A column with no paths gives "".
        /// </summary>
        protected string GetReferencedByNames(CxDbColumnDescription columnDescription)
        {
            string refNames = "";

            // Each path must hold at least three entries, because indexes 0 to 2 are read.
            foreach (string[] path in columnDescription.ReferencedByPaths)
            {
                string full = (CxUtils.IsEmpty(path[0]) ? "" : path[0] + ".") +
                               (CxUtils.IsEmpty(path[1]) ? "" : path[1] + ".") +
                               path[2];

                // Delimited check, so only a name equal to an earlier entry is treated as a
                // duplicate.
                if (("," + refNames).IndexOf("," + full + ",") < 0)
                {
                    refNames = refNames + full + ",";
                }
            }
            // Removes the trailing comma the loop leaves after every entry; an empty result is
            // returned unchanged.
            refNames = refNames.Length > 0 ? refNames.Substring(0, refNames.Length - 1) : refNames;

            return refNames;
        }
        /// <summary>
        /// Builds one "name(id)" caption per path from path[2] and path[7], so each path needs at
        /// least eight entries. The id goes through EncodeComposedName with a quote and a comma as
        /// its characters. Captions are joined with ", ", and repeated captions are kept once.
        /// </summary>
        protected string GetReferencedByAsString(CxDbColumnDescription columnDescription)
        {
            string refString = "";
            foreach (string[] path in columnDescription.ReferencedByPaths)
            {
                string id = path[7];
                id = CxUtils.EncodeComposedName(new string[] { id }, '\'', ',');
                string caption = path[2] + "(" + id + ")";

                // Padding both sides with ", " means only a whole caption counts as already
                // present, not a caption that merely contains the new one.
                if ((", " + refString + ", ").IndexOf(", " + caption + ", ") < 0)
                {
                    refString += (refString != "" ? ", " : "") + caption;
                }
            }

            return refString;
        }

        public override string GetReferencedByAsString()
        {
            return this.PreSavedReferencedByAsString;
        }

        public void Init(CxDbColumnDescription columnDescription)
        {
            base.Init(columnDescription);
            this.Comment = columnDescription.Description;
            this.OrdinalNumber = columnDescription.OrdinalPosition;
            this.NativeDataType = columnDescription.NativeType;
            this.Default = columnDescription.DefaultValue;
            this.ReferencedByNames = GetReferencedByNames(columnDescription);
            // Stored in a property so that GetReferencedByAsString later returns this value
            // without the column description.
            this.PreSavedReferencedByAsString = GetReferencedByAsString(columnDescription);
            // bool.Parse throws if IsComputed is not a true/false string.
            this.IsServerHandled = bool.Parse(columnDescription.IsComputed);
            this.MaxValue = columnDescription.MaxValue;
            this.MinValue = columnDescription.MinValue;
        }
    }
}
