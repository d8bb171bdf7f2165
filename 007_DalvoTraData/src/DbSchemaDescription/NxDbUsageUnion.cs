namespace DalvoTra.Data.DbSchemaDescription 
{
	/// <summary>
	/// The numbers start at 1, so a default 0 matches no named member.
	/// </summary>
	public enum NxDbTypeSearchAbility {DB_UNSEARCHABLE=1,DB_LIKE_ONLY=2,DB_ALL_EXCEPT_LIKE=3,DB_SEARCHABLE=4,DB_UNKNOWN=5}
	public enum NxDbSchemaObjectType {	DBSchema,	DBCatalog, DBUserSchema,	DBTable,	DBConstraint,	DBColumn,
		// Names the record set descriptions use for the same levels.
		Catalog = DBCatalog, Container = DBUserSchema, Table = DBTable, Field = DBColumn};

	public delegate void DxPercentProgress(double percent);
	
	/// <summary>
	/// Reports whether str matches template.
	/// </summary>
	public delegate bool DxDbSchemaStringCompareMethod(string template, string str);
	public enum NxSchemaDescriptionType 
	{	
		Db,
		FileSystem,
		Other,
		/// <summary>
		/// Record sets of a native connection: neither a database nor a folder.
		/// </summary>
		RecordSet = Other
	}
}
