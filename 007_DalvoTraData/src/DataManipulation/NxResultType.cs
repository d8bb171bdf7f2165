namespace DalvoTra.Data.DataManipulation
{
	/// <summary>
	/// Decides whether the caller gets data rows, a result, or both.
	/// </summary>
	public enum NxResultType 				{	DataAndResult				,	ResultOnly						,	DataOnly				,
		// Aliases callers use: Mixed gives both, RecordSet the fetched rows alone.
		Mixed = DataAndResult, RecordSet = DataOnly	}
}
