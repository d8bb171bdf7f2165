/*
 * Primary-key constraint over record-set fields; both Init overloads only defer to the base, and
 * its text wraps the stored field list.
 */
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity 
{
	/// <summary>
	/// Description of CxPrimaryKeyConstraint.
	/// </summary>
	public class CxPrimaryKeyConstraint : CxAbstractRecordSetConstraint
	{
		public CxPrimaryKeyConstraint(CxRepositoryObjectDesc objDesc)
		: base(objDesc)
		{
		   this.ConstraintType = NxConstraintType.PrimaryKey;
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
			// Example: a stored field list "Id,Code" gives "PK(Id,Code)".
			return "PK(" + FieldsListAsString + ")";
		}
	}
}
