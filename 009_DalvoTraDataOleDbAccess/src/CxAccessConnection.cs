/*
 * Adds Access-specific schema steps to an OLE DB connection. After the base class creates a table,
 * the code opens the database file through DAO to set each column's default value and a validation
 * rule on the table definition. Default expressions are rewritten first: "getdate" becomes "now",
 * and any default containing "newid" is dropped. After the base class creates a foreign key, an
 * index is created over the foreign key columns under a generated unique name.
 */
using System;
using System.Collections;
using dao;
using DalvoTra;
using DalvoTra.Data;
using DalvoTra.Data.NetProvider;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Utils;

namespace DalvoTra.Data.OleDb.Access
{
	/// <summary>
	/// Connection to MS Access database
	/// </summary>
	public class CxAccessConnection : CxOleDbConnection
    {
        #region < Constructors & Destructor >

        /// <inheritdoc />
		public CxAccessConnection(IxMessager messager)
            : base(messager)
        { }

        /// <inheritdoc />
		public CxAccessConnection(IxMessager messager, string connectionString)
            : base(messager, connectionString)
		{ }
        #endregion

        //--------------------------------------------------------------------

        #region < Public methods >

        /// <inheritdoc />
        public override CxAbstractConnection Clone()
		{
            return new CxAccessConnection(Messager, ConnectionString);
        }

        /// <inheritdoc />
        public override void CreateStorage(string storageName, ICollection columns, object storageInfo)
        {
            base.CreateStorage(storageName, columns, storageInfo);

            // Only a table description carries column defaults and checks, so for any other
            // storage info the base result stands as is.
            if (!(storageInfo is CxDbTableDescription))
                return;

            var tableInfo = (CxDbTableDescription) storageInfo;

            var dbEngine = new DBEngine();
            // The password goes into the DAO connect string only when one is set, as ";pwd=secret"
            // for password "secret".
            string sPwd = CxUtils.NotEmpty(Password) ? string.Format(";pwd={0}", Password) : string.Empty;
            Database db = dbEngine.OpenDatabase(DataSource, false, false, sPwd);
            // The table must already exist by this name, which the base CreateStorage call above
            // provides.
            TableDef tableDef = db.TableDefs[storageName];

            foreach (CxDbColumnDescription columnDesc in tableInfo.Columns)
            {
                tableDef.Fields[columnDesc.Name].DefaultValue = TranslitExpression(columnDesc.DefaultValue);
                // Only the first check becomes the validation rule, since a field holds one rule.
                if (columnDesc.Checks.Count > 0)
                    tableDef.Fields[columnDesc.Name].ValidationRule = ((CxDbCheckConstraintDescription) columnDesc.Checks[0]).CheckClause;
            }
            
            db.Close();

            Messager.SendDetailMessage("WRITER_036", "SQL", "Access: add check constraints and default values");
        }

        /// <inheritdoc />
        public override void CreateStorageFk(string fkStorageName, string pkStorageName, ICollection fkColumns, ICollection pkColumns, object fkStorageInfo, object pkStorageInfo)
        {
            base.CreateStorageFk(fkStorageName, pkStorageName, fkColumns, pkColumns, fkStorageInfo, pkStorageInfo);

            string fkColumnsStr = string.Empty;
            foreach (IxField fkColumn in fkColumns)
                fkColumnsStr += string.Format("{0}, ", fkColumn.Name);

            // Trimming drops the trailing separator, so "A, B, " becomes "A, B".
            fkColumnsStr = fkColumnsStr.Trim(' ', ',');

            // The GUID's dashes become underscores, so the name has only hex digits and
            // underscores after the prefix.
            string idxName = string.Format("fk_idx_{0}", Guid.NewGuid().ToString().Replace("-", "_"));
            string commandText = string.Format("CREATE INDEX {0} ON {1} ({2})", idxName, fkStorageName, fkColumnsStr);

            ExecuteNonQuery(commandText);
        }
        #endregion

        //--------------------------------------------------------------------

        #region < Private methods >
        private string TranslitExpression(string expression)
        {
            if (CxUtils.IsEmpty(expression))
                return expression;

            string result = expression;
            // Any expression containing "newid" returns an empty default, so "newid()" gives "".
            if (expression.IndexOf("newid") > -1)
                return string.Empty;

            // The match is case-sensitive, so "getdate()" becomes "now()" but "GETDATE()" is left
            // unchanged.
            result = result.Replace("getdate", "now");

            return result;
        }
        #endregion
    }
}
