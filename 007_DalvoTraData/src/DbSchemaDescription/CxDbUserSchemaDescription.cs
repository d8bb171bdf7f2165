/*
 * User-schema node whose children are table-like objects such as tables, views and synonyms. They
 * are read through OpenTablesInfoReader using the parent catalog's name and this schema's name.
 * Lookups pass two-element templates of name and type to the inherited Search and SearchObject,
 * with comma-separated type lists compared as ComplexTemplate.
 */
using System.Collections;
using System.Data;

namespace DalvoTra.Data.DbSchemaDescription
{
    public class CxDbUserSchemaDescription : CxDbObjectDescription
    {
        #region Fields
        protected string m_SchemaOwner;
        #endregion

        #region Constructors
        public CxDbUserSchemaDescription(string name, string description, string owner, CxDbObjectDescription parent)
            : base(name, description, NxDbSchemaObjectType.DBUserSchema, parent)
        {
            m_SchemaOwner = owner;
        }
        #endregion

        /// <summary>
        /// Drops this level's leading entries to form the template for the child level. A null or
        /// empty template gives an empty one, a single entry gives an empty one, and {"T1",
        /// "TABLE", "COL"} starts at index 2 and gives {"COL"}.
        /// </summary>
        protected override string[] GetNextLevelTemplate(string[] template)
        {
            string[] nextTemplate = null;
            if (template == null || template.Length == 0)
            {
                nextTemplate = new string[0];
            }
            else
            {
                int index = template.Length > 1 ? 2 : 1;
                nextTemplate = new string[template.Length - index];
                System.Array.Copy(template, index, nextTemplate, 0, nextTemplate.Length);
            }
            return nextTemplate;
        }

        protected override ArrayList LoadChilds()
        {
            ArrayList childs = new ArrayList();

            // get full table list
            string catalogName = GetParentNameByType(NxDbSchemaObjectType.DBCatalog);
            string userSchemaName = Name;
            // The catalog name comes from the nearest DBCatalog ancestor; without a reader the
            // schema simply has no children.
            IDataReader reader = SchemaDescription.WriterConnection.OpenTablesInfoReader(catalogName, userSchemaName);

            if (reader == null)
                return childs;
            DataTable table = null;
            try
            {
                // All rows are copied into a DataTable first, and the reader is closed in finally
                // before the loop runs.
                table = CxDataUtils.GetDataTable(reader, -1);
            }
            finally
            {
                reader.Close();
            }

            for (int i = 0; i != table.Rows.Count; i++)
            {
                DataRow row = table.Rows[i];
                // As-casts turn DBNull names or descriptions into null, and rows without a name
                // are skipped.
                string tableName = row["TABLE_NAME"] as string;
                // The type is trimmed before it is stored on the child and compared in the
                // searches below.
                string tableType = row["TABLE_TYPE"].ToString().Trim();
                string description = row["DESCRIPTION"] as string;
                if (tableName != null)
                    childs.Add( new CxDbTableDescription( tableName, description, tableType, this ) );
            }
            return childs;
        }

        #region Public methods
        public IList GetUserObjects()
        {
            // The name slot is null and the type slot lists TABLE and VIEW, compared as a
            // ComplexTemplate.
            return Search(new string[] {null, "TABLE,VIEW"}, CxDbStringCompareType.ComplexTemplate);
        }

        public IList GetSystemObjects()
        {
            return Search(
                new string[] { null,
                                 "ALIAS,SYNONYM,SYSTEM TABLE,GLOBAL TEMPORARY,LOCAL TEMPORARY,SYSTEM VIEW",
                             },
                CxDbStringCompareType.ComplexTemplate);

        }

        public CxDbTableDescription GetObjectByName(string objectName)
        {
            // Name in the first slot and a null type in the second; the result is cast to
            // CxDbTableDescription.
            return (CxDbTableDescription)(SearchObject(
                new string[] {
                    objectName, null
                }));
        }

        public IList GetObjectsByType(string objectType)
        {
            // A single type string passed with the default comparison.
            return Search(new string[] { null, objectType } );
        }
        #endregion

        #region Public properties
        public string ShemaOwner
        {
            get { return m_SchemaOwner; }
        }

        public IList UserObjects
        {
            get { return GetUserObjects(); }
        }

        public IList SystemObjects
        {
            get { return GetSystemObjects(); }
        }

        /// <summary>
        /// Each typed property runs a fresh Search on every access.
        /// </summary>
        public IList Tables
        {
            get { return GetObjectsByType("TABLE"); }
        }
        public IList Views
        {
            get { return GetObjectsByType("VIEW"); }
        }
        public IList Aliases
        {
            get { return GetObjectsByType("ALIAS"); }
        }
        public IList Synonyms
        {
            get { return GetObjectsByType("SYNONYM"); }
        }
        public IList SystemTables
        {
            get { return GetObjectsByType("SYSTEM TABLE"); }
        }
        public IList SystemViews
        {
            get { return GetObjectsByType("SYSTEM VIEW"); }
        }
        public IList GlobalTemporaries
        {
            get { return GetObjectsByType("GLOBAL TEMPORARY"); }
        }
        public IList LocalTemporaries
        {
            get { return GetObjectsByType("LOCAL TEMPORARY"); }
        }
        #endregion
    }

}
