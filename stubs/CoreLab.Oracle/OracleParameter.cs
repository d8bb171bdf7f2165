// Stand-in for CoreLab's Oracle data provider (CoreLab.Oracle).
using System.Data;
using System.Data.Common;

namespace CoreLab.Oracle
{
	/// <summary>
	/// A statement parameter. Besides one value it can hold an array of values, one for each run of
	/// <see cref="OracleCommand.ExecuteArray"/>.
	/// </summary>
	public class OracleParameter : DbParameter
	{
		object[] m_ArrayValues = new object[0];

		/// <summary>
		/// The Oracle type the value is sent as.
		/// </summary>
		public OracleDbType OracleDbType { get; set; }

		/// <summary>
		/// The number of array values; setting it starts a new, empty array of that length.
		/// </summary>
		public int ArrayLength
		{
			get => m_ArrayValues.Length;
			set => m_ArrayValues = new object[value];
		}

		/// <summary>
		/// The array value at <paramref name="index"/>.
		/// </summary>
		public object this[int index]
		{
			get => m_ArrayValues[index];
			set => m_ArrayValues[index] = value;
		}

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
