/*
 * Modifier of one storage on a connection. It exposes the affected columns, the current record,
 * and processed and committed row counts, with commit, wait and rollback operations.
 */
namespace DalvoTra.Data
{
	public interface IxStorageModifier
	{
		string					StorageName									{get;}
		CxColumn[]				AffectedColumns								{get;}
		object[]				CurrentRecord								{get;}
		int						ProcessedRows								{get;}
		int						CommitedRows								{get;}
		int						Timeout										{get;set;}
		CxAbstractConnection	Connection									{get;}
		
		void Close();
		void Process();
		void Commit(CxWriterProgress progress);
		void FinalCommit(CxWriterProgress progress);
		void WaitCommit();
		void WaitCommit	(int				timeOut);
		void RollBack();
	}
}
