namespace DalvoTra.Data.DataManipulation
{
	/// <summary>
	/// result decides whether the returned row is kept, skipped, or ends processing.
	/// </summary>
	public delegate object[] 		DxRowFunction		(object			[]data,				out NxRowFuncResult	result);
	public delegate object[]	  DxRowRemapFunction								(object			[]data);
	public enum NxRowFuncResult		{	ContinueRecord				,	SkipRecord				,	Stop					,
		// Aliases callers use: NORMAL and Modify keep the row, SKIP skips it, CANCEL stops.
		NORMAL = ContinueRecord, Modify = ContinueRecord, SKIP = SkipRecord, CANCEL = Stop	}		
	
	/// <summary>
	/// How the target is prepared before rows are written: keep the rows, truncate, or delete.
	/// </summary>
	public enum NxInsertType			{	Append						,	Truncate				,	Delete					,
		// Aliases callers use for the same preparations.
		InsertOnly = Append, TruncateThenInsert = Truncate, DeleteThenInsert = Delete, NxDelete = Delete	}
}
