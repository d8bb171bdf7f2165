// Stand-in for Sybase's ASE data provider (Sybase.Data.AseClient).
using System;
using System.Data;
using System.Data.Common;

namespace Sybase.Data.AseClient
{
	/// <summary>
	/// A connection to a Sybase Adaptive Server Enterprise. The provider's client library and an ASE
	/// server can't be had here, so the connection never opens: opening it fails with a message
	/// saying what is needed.
	/// </summary>
	public class AseConnection : DbConnection
	{
		public const string NOT_AVAILABLE_TEXT =
			"Sybase's ASE data provider (Sybase.Data.AseClient) is not available: connecting to a Sybase ASE database needs Sybase's ASE client library and an Adaptive Server Enterprise server.";

		public AseConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		internal static NotSupportedException NotAvailable()
		{
			return new NotSupportedException(NOT_AVAILABLE_TEXT);
		}

		public override string ConnectionString { get; set; }

		/// <summary>
		/// The database named by the connection string.
		/// </summary>
		public override string Database => GetValue("Database");

		/// <summary>
		/// The server named by the connection string.
		/// </summary>
		public override string DataSource => GetValue("Data Source");

		public override string ServerVersion => throw NotAvailable();

		/// <summary>
		/// Always closed, since the connection never opens.
		/// </summary>
		public override ConnectionState State => ConnectionState.Closed;

		string GetValue(string key)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
			return builder.TryGetValue(key, out object value) ? (string)value : string.Empty;
		}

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
			return new AseCommand { Connection = this };
		}
	}
}
