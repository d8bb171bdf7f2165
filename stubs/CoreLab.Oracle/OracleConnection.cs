// Stand-in for CoreLab's Oracle data provider (CoreLab.Oracle).
using System;
using System.Data;
using System.Data.Common;

namespace CoreLab.Oracle
{
	/// <summary>
	/// A connection to an Oracle server. The provider's client library and an Oracle server can't be
	/// had here, so the connection never opens: opening it fails with a message saying what is needed.
	/// </summary>
	public class OracleConnection : DbConnection
	{
		public const string NOT_AVAILABLE_TEXT =
			"CoreLab's Oracle data provider (CoreLab.Oracle) is not available: connecting to an Oracle database needs CoreLab's Oracle client library and an Oracle server.";

		public OracleConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		internal static NotSupportedException NotAvailable()
		{
			return new NotSupportedException(NOT_AVAILABLE_TEXT);
		}

		public override string ConnectionString { get; set; }

		/// <summary>
		/// An Oracle connection has no database of its own to switch to.
		/// </summary>
		public override string Database => string.Empty;

		/// <summary>
		/// The server named by the connection string.
		/// </summary>
		public override string DataSource
		{
			get
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
				return builder.TryGetValue("Data Source", out object value) ? (string)value : string.Empty;
			}
		}

		public override string ServerVersion => throw NotAvailable();

		/// <summary>
		/// Always closed, since the connection never opens.
		/// </summary>
		public override ConnectionState State => ConnectionState.Closed;

		public override void Open()
		{
			throw NotAvailable();
		}

		public override void Close()
		{
		}

		public override void ChangeDatabase(string databaseName)
		{
			throw NotAvailable();
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			throw NotAvailable();
		}

		protected override DbCommand CreateDbCommand()
		{
			return new OracleCommand { Connection = this };
		}
	}
}
