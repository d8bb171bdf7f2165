// Stand-in for Sybase's ASE data provider (Sybase.Data.AseClient).
using System.Data;
using System.Data.Common;

namespace Sybase.Data.AseClient
{
	/// <summary>
	/// A statement with its parameters. It holds what it is given; running it needs the server.
	/// </summary>
	public class AseCommand : DbCommand
	{
		readonly AseParameterCollection m_Parameters = new AseParameterCollection();

		public override string CommandText { get; set; }

		public override int CommandTimeout { get; set; } = 30;

		public override CommandType CommandType { get; set; } = CommandType.Text;

		public override bool DesignTimeVisible { get; set; }

		public override UpdateRowSource UpdatedRowSource { get; set; }

		protected override DbConnection DbConnection { get; set; }

		protected override DbParameterCollection DbParameterCollection => m_Parameters;

		protected override DbTransaction DbTransaction { get; set; }

		protected override DbParameter CreateDbParameter()
		{
			return new AseParameter();
		}

		public override void Cancel()
		{
		}

		/// <summary>
		/// Prepare and the Execute methods here always throw, unlike the provider's own command,
		/// which runs the statement on the server.
		/// </summary>
		public override void Prepare()
		{
			throw AseConnection.NotAvailable();
		}

		public override int ExecuteNonQuery()
		{
			throw AseConnection.NotAvailable();
		}

		public override object ExecuteScalar()
		{
			throw AseConnection.NotAvailable();
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			throw AseConnection.NotAvailable();
		}
	}
}
