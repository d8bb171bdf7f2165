using System;
using System.Data;
using System.Collections;

namespace DalvoTra.Data.DemoProvider
{
	/// <summary>
	/// This demo class was needed just to not let the writing go to completely invisible table.
	/// It means, we "copy" the original table (possibly empty) to a in-memory table. We then
	/// do modifications to this in-memory table and every commit we copy it to the original.
	/// All the rollbacks would reload the in-memory data from the original table.
	/// </summary>
	public class CxDataTableInserter: CxAbstractDataTableModifer
	{
		/// <summary>
		/// Rows inserted since the last commit or rollback. It has the same schema as the target
		/// table but is a separate table.
		/// </summary>
		private DataTable m_CommitDataTable;

		public CxDataTableInserter(CxDataTableHandler handler, ICollection columns, CxDemoConnection connection, string storageName)
			: this(handler.Table, columns, connection, storageName)
		{
			DataTableHandler = handler;
		}
		
		public CxDataTableInserter(DataTable dt, ICollection columns, CxDemoConnection connection, string storageName): base (dt, connection, storageName)
		{
			m_AffectedColumns = new CxColumn[columns.Count];
			columns.CopyTo(m_AffectedColumns, 0);
			m_CurrentRecord = new object[columns.Count];
			m_CommitDataTable = dt.Clone();
		}

		public override void Process()
		{
			DataRow myNewRow = m_CommitDataTable.NewRow();
			int i = 0;
			object myValue;
			DataColumn myDestColumn;
			string myColText;
			try
			{
				for (i = 0; i != m_AffectedColumns.Length; i++)
				{
					string myColName = m_AffectedColumns[i].Name;
					// Columns are looked up by name, so the order of m_AffectedColumns does not
					// need to follow the table's column order.
					myDestColumn = m_CommitDataTable.Columns[myColName];
					myValue = this.ConvertToColumnType(myDestColumn, this.CurrentRecord[i]);
					myNewRow[m_AffectedColumns[i].Name] = TruncateValues(m_AffectedColumns[i], myValue);
				}
			}
			catch (Exception e)
			{
				// i still holds the index of the column that failed, so the error names that
				// column and its raw value.
				if (CurrentRecord[i] == null)
				{
					myColText = "NULL";
				}
				else
				{
					myColText = "'" + CurrentRecord[i].ToString() +  "'";
				}
				throw Connection.Messager.BuildErrorMessage("WRITER_032", 
					"COLUMN_NAME", m_AffectedColumns[i].Name,
					"COLUMN_VALUE", myColText,
					"MESSAGE", e.Message);
			}
			try
			{
				// Constraint violations show up when the row is added, and the error then lists
				// every column value of the rejected row.
				m_CommitDataTable.Rows.Add(myNewRow);
			}
			catch (Exception e)
			{
				string columnValues = "";
				for (i = 0; i < myNewRow.Table.Columns.Count; i ++)
				{
					columnValues = columnValues + myNewRow.Table.Columns[i].ColumnName + "="; 
					if (myNewRow.IsNull(i))
					{
						columnValues = columnValues + "NULL;"; 
					}
					else
					{
						columnValues = columnValues + "'" + myNewRow[i].ToString() + "';\r\n"; 
					}
				}
				columnValues = "\r\n" + columnValues;
				throw Connection.Messager.BuildErrorMessage("WRITER_034", 
					"COLUMN_VALUES", columnValues,
					"MESSAGE", e.Message);
			}
			m_ProcessedRows ++;
		}

		public override void Commit(CxWriterProgress progress)
		{
			// Copies by ordinal, which works because the buffer was cloned from this.Table and has
			// the same column order.
			for (int i = 0; i != m_CommitDataTable.Rows.Count; i ++)
			{
				DataRow myRow = this.Table.NewRow();
				DataRow mySourceRow = m_CommitDataTable.Rows[i];
				for (int j = 0; j != m_CommitDataTable.Rows[i].ItemArray.Length; j ++)
				{
					myRow[j] = mySourceRow[j];
				}
				this.Table.Rows.Add(myRow);
			}
			base.Commit(progress);
			// Cleared after the base commit so the same rows are not copied again on the next
			// commit.
			m_CommitDataTable.Clear();
		}

		public override void RollBack()
		{
			// Only the uncommitted buffer is dropped. Rows already copied by Commit stay in the
			// table.
			m_CommitDataTable.Clear();
		}
	}
}
