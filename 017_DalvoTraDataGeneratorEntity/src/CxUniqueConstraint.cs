/*
 * A record-set constraint that is set to Unique when constructed. Both Init overloads only pass to
 * the base class. Its display text wraps FieldsListAsString as "UK(" plus that list plus ")".
 */
using DalvoTra.Data;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Repository;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity
{
	public class CxUniqueConstraint : CxAbstractRecordSetConstraint
    {
        public CxUniqueConstraint(CxRepositoryObjectDesc objDesc)
            : base(objDesc)
        {
            ConstraintType = NxConstraintType.Unique;
        }

        public override void Init(CxDbConstraintDescription constraintDescription)
        {
            base.Init(constraintDescription);
        }

        public override void Init(CxAbstractConstraint constraint)
        {
            base.Init(constraint);
        }

        protected override string GetText()
        {
            return "UK(" + FieldsListAsString + ")";
        }
    }
}
