using System;
using System.Data;

using DalvoTra.Data.DataManipulation;

namespace DalvoTra.Data.DemoProvider
{
    /// <summary>
    /// Base class for all grid demo providers modification classes.
    /// </summary>
    public abstract class CxAbstractDataTableModifer : CxAbstractStorageModifier
    {
		/// <summary>
		/// Upper limit, in characters or bytes, kept for string and binary values written into a
		/// table.
		/// </summary>
		private const int MAX_FIELD_SIZE = 4096;

		private DataTable m_DataTable;
		private CxDataTableHandler m_DataTableHandler;

		/// <summary>
		/// Returns the data table.
		/// </summary>
		/// <seealso cref="System.Data.DataTable" />
		protected DataTable Table 
		{
			get
			{
				// When a handler is present, its table is used instead of the one captured at
				// construction, so the table can be replaced through the handler.
				if (m_DataTableHandler != null)
					return m_DataTableHandler.Table;
		
				return m_DataTable;
			}
		}

		/// <summary>
		/// Returns the data table handler.
		/// </summary>
		/// <seealso cref="CxDataTableHandler" />
		protected CxDataTableHandler DataTableHandler
		{
			get
			{
				return m_DataTableHandler;
			}
			set
			{
				m_DataTableHandler = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CxAbstractDataTableModifer"/> class.
		/// </summary>
		/// <param name="handler">The grid demo provider data handler.</param>
		/// <param name="connection">Connection.</param>
		/// <param name="storageName">Storage name.</param>
		public CxAbstractDataTableModifer(CxDataTableHandler handler, CxDemoConnection connection, String storageName):this(handler.Table, connection, storageName)
		{
			// Set after the chained constructor has cleared it to null.
			m_DataTableHandler = handler;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CxAbstractDataTableModifer"/> class.
		/// </summary>
		/// <param name="dt">Existing datatable.</param>
		/// <param name="connection">Connection.</param>
		/// <param name="storageName">Storage name.</param>
		public CxAbstractDataTableModifer(DataTable dt, CxDemoConnection connection, String storageName):base(connection, storageName)
		{
			m_DataTable = dt;
			m_DataTableHandler = null;
		}
		/// <summary>
		/// Closes the <see cref="CxAbstractDataTableModifer"/>.
		/// </summary>
		public override void Close()
		{
			// The handler is told the modifier is closed before the table reference is dropped.
			if (DataTableHandler != null)
				DataTableHandler.CloseModifer();

			m_DataTable = null;
		}

		/// <summary>
		/// Commits the rows.
		/// </summary>
		/// <param name="progress">The writte progress.</param>
		public override void Commit(CxWriterProgress progress)
		{
			// Rows go straight into the in-memory table, so committing only copies the processed
			// count.
			m_CommitedRows = m_ProcessedRows;
			if (progress != null) progress.CommitedRows = m_CommitedRows;
		}

		/// <summary>
		/// Not supportd.
		/// </summary>
		public override void WaitCommit()
		{
		}

		/// <summary>
		/// Not supportd.
		/// </summary>
		/// <param name="timeOut"></param>
		public override void WaitCommit(int timeOut)
		{
		}

		/// <summary>
		/// Truncates the values.
		/// </summary>
		/// <param name="field">The field information.</param>
		/// <param name="val">Field value</param>
		/// <returns>Processing value.</returns>
		protected Object TruncateValues(IxField field, Object val)
		{
			// Null and DBNull pass through unchanged. So do values of other logical types and
			// values of other CLR types.
			if (val == null || val == DBNull.Value) return val;

			if (field.LogicalDataType != NxLogicalDataType.Binary && field.LogicalDataType != NxLogicalDataType.String)
				return val;

			if (val is String)
			{
				String longVal = val.ToString();
				if (longVal.Length <= MAX_FIELD_SIZE)
					return val;

				// A string longer than the limit keeps its first 4096 characters. For example,
				// 5000 characters become 4096.
				return longVal.Substring (0, MAX_FIELD_SIZE);
			}

			if (val is Byte[])
			{
				Byte[] longVal = (Byte[])val;
				if (longVal.Length <= MAX_FIELD_SIZE) 
					return val;

				// Copies the first 4096 bytes into a new array. The original array is not changed.
				Byte[] shorterVal = new Byte[MAX_FIELD_SIZE];
				for (int i = 0; i != shorterVal.Length; i++) 
					shorterVal[i] = longVal[i];

				return shorterVal;
			}

			return val;
		}
		/// <summary>
		/// Converts the specified parameter to the columns type.
		/// </summary>
		/// <param name="column">The column information.</param>
		/// <param name="val">The column values.</param>
		/// <returns>Converted object.</returns>
		protected Object ConvertToColumnType(DataColumn column, Object val)
		{
			// Null is stored as DBNull, which is how DataTable marks a missing value.
			if (val == null || val == DBNull.Value) return DBNull.Value;
			if (column.DataType == val.GetType()) return val;

			if (column.DataType == typeof(Byte[]))
			{
				// Each character becomes one byte. For example, "AB" gives {65, 66}.
				// Convert.ToByte throws for a character above 255.
				String sVal = val.ToString ();
				Byte[] returnByte = new Byte[sVal.Length];
				for (int i = 0; i != returnByte.Length; i++) returnByte[i] = Convert.ToByte (sVal[i]);

				return returnByte;
			}

			if (column.DataType == typeof(Guid))
				return new Guid (val.ToString());
  
			// All other types go through Convert.ChangeType, which throws when no conversion
			// exists.
			return Convert.ChangeType (val, column.DataType);
		}
    }
}
