// Stand-in for Sybase's ASE data provider (Sybase.Data.AseClient).
using System.Data;
using System.Data.Common;

namespace Sybase.Data.AseClient
{
	/// <summary>
	/// A statement parameter.
	/// </summary>
	public class AseParameter : DbParameter
	{
		/// <summary>
		/// The ASE type the value is sent as.
		/// </summary>
		public AseDbType AseDbType { get; set; }

		public override byte Precision { get; set; }

		public override byte Scale { get; set; }

		public override DbType DbType { get; set; } = DbType.String;

		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

		public override bool IsNullable { get; set; }

		public override string ParameterName { get; set; }

		public override int Size { get; set; }

		public override string SourceColumn { get; set; }

		public override bool SourceColumnNullMapping { get; set; }

		public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

		public override object Value { get; set; }

		public override void ResetDbType()
		{
			DbType = DbType.String;
		}
	}
}
