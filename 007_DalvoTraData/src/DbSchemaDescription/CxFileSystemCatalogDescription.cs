using System.Collections;

namespace DalvoTra.Data.DbSchemaDescription{
	/// <summary>
	/// Description for a file system
	/// </summary>
	public class CxFileSystemCatalogDescription : CxDbObjectDescription{
		/// <summary>
		/// The constructor
		/// </summary>
		/// <param name="name">Catalog name</param>
		/// <param name="parent">The node in the tree of objects for this description</param>
		public CxFileSystemCatalogDescription(string name,CxDbObjectDescription parent): base(name,null,NxDbSchemaObjectType.DBCatalog,parent)
		{
		}
		/// <summary>
		/// Method creates and returns the list that contains CxSchema object.
		/// </summary>
		/// <returns> ArrayList with one CxFileSystemUserSchemaDescription </returns>
		protected override ArrayList LoadChilds()
		{
			ArrayList objArray = new ArrayList();
			// The file-system catalog always has exactly one user schema below it.
			objArray.Add(new CxFileSystemUserSchemaDescription(this));
			return objArray;
		}
	}
}
