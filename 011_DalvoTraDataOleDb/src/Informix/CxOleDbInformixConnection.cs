using System.Data;
using DalvoTra.Data.NetProvider;

namespace DalvoTra.Data.OleDb.Informix
{
	/// <summary>
	/// Summary description for CxOleDbInformixConnection.
	/// </summary>
	public class CxOleDbInformixConnection : CxOleDbConnection
	{
		public CxOleDbInformixConnection(IxMessager messager) : base(messager)
		{
		}

		public CxOleDbInformixConnection(IxMessager messager, string connectionString) : base(messager,connectionString)
		{
		}

		/// <summary>
		/// The clone keeps the messager and connection string and stays Informix, so it keeps these
		/// restrictions.
		/// </summary>
		public override CxAbstractConnection Clone()
		{
			return new CxOleDbInformixConnection(Messager, ConnectionString);
		}

		protected override CxAbstractNetStorageInserter CreateInserter(string storageName, System.Collections.ICollection columns)
		{
			// the OleDb provider for Informix don't allow the use of ? parameters in any command so we have to use the base class inserter to solve this problem
			Messager.SendDetailMessage("WRITER_030");
			// WRITER_030 is sent on every call, so each inserter or updater created for Informix
			// is reported.
			return base.CreateInserter(storageName, columns);
		}

		protected override CxAbstractNetStorageUpdater CreateUpdater(string storageName, System.Collections.ICollection modifiedColumns, System.Collections.ICollection pkColumns)
		{
			// the OleDb provider for Informix don't allow the use of ? parameters in any command so we have to use the base class updater to solve this problem
			Messager.SendDetailMessage("WRITER_030");
			return base.CreateUpdater(storageName, modifiedColumns, pkColumns);
		}

		/// <summary>
		/// This connection never offers a transaction; null is returned in place of one.
		/// </summary>
		public override IDbTransaction CreateTransaction()
		{
			return null;
		}
	}
}
