using System;
using System.Collections;


namespace DalvoTra.Data.DbSchemaDescription
{

    /// <summary>
    /// Class contains description of a foreign key constraint.
    /// </summary>
    public class CxDbForeignKeyConstraintDescription:CxDbConstraintDescription
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the CxDbForeignKeyConstraintDescription class.
        /// </summary>
        public CxDbForeignKeyConstraintDescription(String name, String catalog, String schema, CxDbObjectDescription parent
        ):base(name, catalog, schema, "FOREIGN KEY", parent)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Collection of information about primary columns
        /// in method GetPrimaryColumns
        /// </summary>
        public System.Collections.IList PrimaryColumnsPaths {
            get {
                return m_PrimaryColumnsPaths;
            }
        }
        /// <summary>
        /// Primary columns
        /// </summary>
        public System.Collections.IList PrimaryColumns {
            get {
                return GetPrimaryColumns();
            }
        }
        /// <summary>
        /// Name of referenced table/view.
        /// </summary>
        public String ReferencedName {
            get {
                // Each path is a six-element array: catalog, schema, table, unused, column name
                // and the "COLUMN" tag.
                System.Collections.IList columns = PrimaryColumnsPaths;
                if (columns.Count <= 0)
                    return String.Empty;
                
                // All referenced columns are assumed to belong to one table, so the first path
                // gives the name; an empty list gives an empty string.
                return (String) ((IList) columns[0])[2];
            }
        }
        #endregion

        #region Methods
        public override String GetText() {
            String columnName="";
            String refName="";
            // The table name is taken from the last path; for columns A and B of table T this
            // yields "T(A,B)".
            foreach(String[] path in PrimaryColumnsPaths) {
                columnName = columnName + path[4] +",";
                refName = path[2];
            }
            if( columnName.Length > 0) {
                // Removes the trailing comma added by the loop.
                columnName = columnName.Substring(0, columnName.Length-1);
            }
            columnName = refName+"("+columnName+")";
            return columnName;
        }
        /// <summary>
        /// Adds definition of referenced column.
        /// </summary>
        /// <param name="tableCatalog">Connection catalog of a table with the column.</param>
        /// <param name="tableSchema">Schema of a table with the column.</param>
        /// <param name="tableName">Table name.</param>
        /// <param name="columnName">Column name/</param>
        public void AddPrimaryColumn(String tableCatalog, String tableSchema, String tableName,
                    String columnName) {
            m_PrimaryColumnsPaths.Add(new String[] {tableCatalog, tableSchema, tableName, null, columnName, "COLUMN"});
        }
        /// <summary>
        /// Constructs the columns list.
        /// </summary>
        /// <returns>IList of CxColumn</returns>
        public System.Collections.IList GetPrimaryColumns() {
            // A new list of CxColumn objects, holding only the names, is built on every call, so
            // changes to it do not affect the stored paths.
            System.Collections.IList columns = new System.Collections.ArrayList();
            foreach(String[] path in PrimaryColumnsPaths) {
                columns.Add(new CxColumn((String) path[4]));
            }
            return columns;
        }
        #endregion
        #region private variables
        /// <summary>
        /// Paths are added only by AddPrimaryColumn, in order of addition, and duplicates are kept.
        /// </summary>
        private System.Collections.ArrayList m_PrimaryColumnsPaths = new System.Collections.ArrayList();
        #endregion
    }
}
