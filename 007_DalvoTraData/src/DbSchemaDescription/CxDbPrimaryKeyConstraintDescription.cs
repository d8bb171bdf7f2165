using System;
namespace DalvoTra.Data.DbSchemaDescription
{
	/// <summary>
	/// Class contains description of a primary key constraint.
	/// </summary>
	public class CxDbPrimaryKeyConstraintDescription:CxDbConstraintDescription
	{
		#region Constructors
        /// <summary>
        /// Initializes a new instance of the CxDbPrimaryKeyConstraintDescription class.
        /// </summary>
        public CxDbPrimaryKeyConstraintDescription(String name, String catalog, String schema, CxDbObjectDescription parent
        ):base(name, catalog, schema, "PRIMARY KEY", parent)
		{
		}
        #endregion

        #region Methods
        public override String GetText() {
            // For columns A and B this yields "PK(A,B)".
            return "PK("+GetFieldsListAsString() +")";
        }
        #endregion
    }
}
