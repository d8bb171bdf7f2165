using System;
using System.Collections;

namespace DalvoTra.Data.OleDb.Db2
{
	/// <summary>
	/// Builds DB2 inserts that carry each record's values as literal text in the SQL instead of
	/// bound parameters.
	/// </summary>
	public class CxOleDbDb2StorageInserter : CxOleDbStorageInserter
	{
		/// <summary>
		/// Same INSERT as the returned statement, but with numbered slots "{0}", "{1}"… in place of
		/// "?"; it is set only by BuildStatement, so that must run before SetParameterValues.
		/// </summary>
		private string m_StatementTemplate;

		public CxOleDbDb2StorageInserter(CxOleDbConnection connection, string storageName, ICollection columns)
            : base(connection, storageName, columns) { }

        protected override string BuildStatement(string storageName, ICollection columns)
        {
            string columnsSql = "";
            string valuesSqlParams = "";
            string valuesSqlValues = "";

            int index = 0;
            foreach (CxColumn column in columns)
            {
                if (columnsSql != "")
                {
                    columnsSql += ", ";
                    valuesSqlParams += ", ";
                    valuesSqlValues += ", ";
                }
                columnsSql += Connection.Server.WrapColumnName(column.Name);
                valuesSqlParams += "?";
                // For two columns A and B this yields "VALUES ({0}, {1})", while the returned text
                // has "VALUES (?, ?)".
                valuesSqlValues += "{" + index.ToString() + "}";
                index++;
            }
            m_StatementTemplate =
               " INSERT INTO " + Connection.Server.WrapStorageName(storageName) +
               " (" + columnsSql + ")\r\n VALUES (" + valuesSqlValues + ")";
            return
                " INSERT INTO " + Connection.Server.WrapStorageName(storageName) +
                " (" + columnsSql + ")\r\n VALUES (" + valuesSqlParams + ")";
        }

        /// <summary>
        /// Replaces the command text for each record, so the "?" form from BuildStatement is
        /// overwritten here.
        /// </summary>
        protected override void SetParameterValues()
        {
            string[] values = new string[CurrentRecord.Length];
            for (int index = 0; index < CurrentRecord.Length; index++)
            {
                // Record values and m_AffectedColumns are matched by position, so their order must
                // agree.
                CxColumn column = m_AffectedColumns[index];
                values[index] = 
                    CxOleDbDb2Connection.ValueToStr(column, CurrentRecord[index], Connection.Messager);
            }
            Command.CommandText = CxOleDbDb2Connection.FillPlaceholders(m_StatementTemplate, values);
        }
    }

}
