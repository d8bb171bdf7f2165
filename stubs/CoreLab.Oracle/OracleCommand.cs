// Stand-in for CoreLab's Oracle data provider (CoreLab.Oracle).
using System.Data;
using System.Data.Common;

namespace CoreLab.Oracle
{
	/// <summary>
	/// A statement with its parameters. It holds what it is given; running it needs the server.
	/// </summary>
	public class OracleCommand : DbCommand
	{
		readonly OracleParameterCollection m_Parameters = new OracleParameterCollection();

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
			return new OracleParameter();
		}

		/// <summary>
		/// Runs the statement once for each of the first <paramref name="iters"/> values of the
		/// parameters' arrays.
		/// </summary>
		public int ExecuteArray(int iters)
		{
			throw OracleConnection.NotAvailable();
		}

		public override void Cancel()
		{
		}

		public override void Prepare()
		{
			throw OracleConnection.NotAvailable();
		}

		public override int ExecuteNonQuery()
		{
			throw OracleConnection.NotAvailable();
		}

		public override object ExecuteScalar()
		{
			throw OracleConnection.NotAvailable();
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			throw OracleConnection.NotAvailable();
		}
	}
}
