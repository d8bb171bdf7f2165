/*
 * Field type that acts as an IxDGExpression. Its display text, signature and expression name are
 * all its Name, and its expression description is built from its property list. It reports the
 * custom-list field type and reaches its owning list through RecordSet.
 */
using DalvoTra.BaseEntityClasses.Entity;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Repository;
using DalvoTra.Utils;
using DalvoTra.DataGenerator.Functions;
using DalvoTra.DataGenerator.Utils;

namespace DalvoTra.DataGenerator.Entity
{
    public class CxCustomListField : CxAbstractField, IxDGExpression
    {
        #region Constructors
        public CxCustomListField(CxRepositoryObjectDesc objDesc)
            : base(objDesc)
        {
        }

        #endregion Constructors

        protected override string GetText()
        {
            return Name;
        }

        protected override NxFieldType GetFieldType()
        {
            return NxFieldType.CustomListField;
        }

        public string ExpressionDescription
        {
            get { return GetPropertyListDescription("\n", true); }
        }

        /// <summary>
        /// Null when the record set holding this field is absent or is not a CxCustomList.
        /// </summary>
        public CxCustomList CustomList
        {
            get { if (this.RecordSet is CxCustomList) return (CxCustomList)this.RecordSet; return null; }
        }

        public virtual string GetSignature()
        {
            return Name;
        }

        /// <summary>
        /// Explicit interface member; setting it renames the field itself.
        /// </summary>
        string IxDGExpression.Name
        {
            get { return Name; }
            set { this.Name = value; }
        }
    }
}
