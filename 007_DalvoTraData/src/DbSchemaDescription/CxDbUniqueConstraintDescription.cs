namespace DalvoTra.Data.DbSchemaDescription{
	/// <summary>
	/// Description for a unique constraint.
	/// </summary>
	public class CxDbUniqueConstraintDescription : CxDbConstraintDescription{
		/// <summary>
		/// The constructor
		/// </summary>
		/// <param name="name">The constraint name</param>
		/// <param name="catalog">The catalog containing constraint</param>
		/// <param name="schema">The schema containing constraint</param>
		/// <param name="parent">The node in the tree of objects for this description</param>
		public CxDbUniqueConstraintDescription(string name,string catalog,string schema,CxDbObjectDescription parent) : base(name,catalog,schema,"UNIQUE",parent){
		}
		/// <summary>
		/// Returns text for the unique constraint in the form
		/// UQ (column1,column2,...,columnN)
		/// </summary>
		/// <returns>Text for the unique constraint</returns>
		public override string GetText(){
			// Example: a constraint on columns A and B gives "UQ(A,B)", with the list text
			// formatted by GetFieldsListAsString.
			return "UQ("+GetFieldsListAsString()+")";
		}
	}
}
