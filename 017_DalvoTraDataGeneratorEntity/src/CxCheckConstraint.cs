/*
 * Check constraint over record-set fields whose clause is stored in the "CheckClause" slot. The
 * clause is copied from a database check description or from another check constraint, and it
 * serves as the constraint's text.
 */
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity 
{
	/// <summary>
	/// Description of CxCheckConstraint.
	/// </summary>
	public class CxCheckConstraint : CxAbstractRecordSetConstraint
	{
		public CxCheckConstraint(CxRepositoryObjectDesc objDesc)
		: base(objDesc)
		{
		   this.ConstraintType = NxConstraintType.Check;
		}
		
		public override void Init(CxDbConstraintDescription constraintDescription)
		{
		   base.Init(constraintDescription);
		   // Only a check-constraint description carries a clause; other descriptions set just the
		   // name and field list.
		   if (constraintDescription != null && constraintDescription is CxDbCheckConstraintDescription)
		   {
		      CheckClause = ((CxDbCheckConstraintDescription)constraintDescription).CheckClause;
		   }
		}

		public override void Init(CxAbstractConstraint constraint)
		{
		   base.Init(constraint);
		   if (constraint is CxCheckConstraint)
		   {
		      CheckClause = ((CxCheckConstraint)constraint).CheckClause;
		   }
		}
		
		protected override string GetText()
		{
			return CheckClause;
		}

        public string CheckClause
        {
            get{return (string)this["CheckClause"];}
            set{this["CheckClause"] = value;}
        }    
	}
}
