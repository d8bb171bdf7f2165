// Stand-in for CoreLab's Oracle data provider (CoreLab.Oracle).
namespace CoreLab.Oracle
{
	/// <summary>
	/// Oracle's own types a parameter can be sent as.
	/// </summary>
	public enum OracleDbType
	{
		BFile,
		Char,
		Clob,
		IntervalDS,
		IntervalYM,
		NChar,
		Raw,
		RowId,
		TimeStamp
	}
}
