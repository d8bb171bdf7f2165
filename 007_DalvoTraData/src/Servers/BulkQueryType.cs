/*
 * One value for each kind of bulk metadata query named in IxServer's builders.
 */
namespace DalvoTra.Data.Servers
{
	internal enum BulkQueryType
	{
		ConstraintsInfo,
		ForeignKeyConstraintInfo,
		ConstraintColumnInfo,
		ColumnInfo
	}
}
