/*
 * Describes one database table or view in a schema tree and loads its children (column
 * descriptions, then constraint descriptions) from the writer connection's metadata readers. A
 * single table loads itself through LoadChilds, which copies column, foreign-key and constraint
 * metadata into DataTables and builds descriptions row by row. BulkLoadChildren instead fetches
 * metadata for many unloaded tables at once and sorts every result by shared key columns. A tree
 * of CxDataTableScroller objects then walks those results, and the nested CxOnRowPositioned class
 * turns each positioned row into a description. Children are found later through Search templates
 * whose second entry names the child kind, and the same object opens data readers on the table
 * through the writer connection.
 */
using System;
using System.Collections;
using System.Data;

using DalvoTra.Utils;
using DalvoTra.Data;
using DalvoTra.NativeUtils;

namespace DalvoTra.Data.DbSchemaDescription
{
	/// <summary>
	/// Table node of the schema description. Its children are column descriptions followed by
	/// constraint descriptions, and its IxReadable members read the table's data through the
	/// schema's writer connection.
	/// </summary>
	public class CxDbTableDescription: CxDbObjectDescription, IxReadable, IxFieldsContainer
	{
		/// <summary>
		/// Table type names. The two combined constants below join several of them with commas, so
		/// DB_TABLE_TYPE_USER_OBJECTS is "TABLE,VIEW".
		/// </summary>
		public const string DB_TABLE_TYPE_ALIAS = "ALIAS";
		public const string DB_TABLE_TYPE_TABLE = "TABLE";
		public const string DB_TABLE_TYPE_SYNONYM = "SYNONYM";
		public const string DB_TABLE_TYPE_SYSTEM_TABLE = "SYSTEM TABLE";
		public const string DB_TABLE_TYPE_VIEW = "VIEW";
		public const string DB_TABLE_TYPE_GLOBAL_TEMPORARY = "GLOBAL TEMPORARY";
		public const string DB_TABLE_TYPE_LOCAL_TEMPORARY = "LOCAL TEMPORARY";
		public const string DB_TABLE_TYPE_SYSTEM_VIEW = "SYSTEM VIEW";
		public const string DB_TABLE_TYPE_USER_OBJECTS = DB_TABLE_TYPE_TABLE+","+DB_TABLE_TYPE_VIEW;
		public const string DB_TABLE_TYPE_SYSTEM_OBJECTS = DB_TABLE_TYPE_ALIAS+","+DB_TABLE_TYPE_SYNONYM+","+DB_TABLE_TYPE_SYSTEM_TABLE+","+DB_TABLE_TYPE_GLOBAL_TEMPORARY+","+DB_TABLE_TYPE_LOCAL_TEMPORARY+","+DB_TABLE_TYPE_SYSTEM_VIEW;

		/// <summary>
		/// Child kinds placed as the second entry of a search template by GetColumns, GetColumn,
		/// GetConstraints and GetConstraint.
		/// </summary>
		public const string DB_TABLE_CHILD_TYPE_CONSTRAINT = "CONSTRAINT";
		public const string DB_TABLE_CHILD_TYPE_COLUMN = "COLUMN";
		/// <summary>
		/// Type string given to the constructor. It is exposed as TableType and matched by IsValid
		/// against the second template entry.
		/// </summary>
		protected string m_TableType;
		/// <summary>
		/// Cache filled on first use of the WriterConnection property; it stays null until then.
		/// </summary>
		protected CxAbstractConnection m_WriterConnection;

		/// <summary>
		/// Picks a case-sensitive or case-insensitive plain comparison from the server's
		/// IsTableCaseSensitive flag, so name matching follows the server's rule for table names.
		/// Each get asks the writer connection again instead of using the cached field.
		/// </summary>
		public override DxDbSchemaStringCompareMethod DefaultCompareMethod
		{
			get
			{
				DxDbSchemaStringCompareMethod compareType = null;
				IxServer server = GetWriterConnection().Server;
				if (server.IsTableCaseSensitive)
				{
					compareType = CxDbStringCompareType.SimpleCaseSensitive;
				}
				else
				{
					compareType = CxDbStringCompareType.SimpleCaseUnsensitive;
				}
				return compareType;
			}
		}

		/// <summary>
		/// Registers the node as NxDbSchemaObjectType.DBTable under the given parent. No metadata
		/// is read here; children are loaded later.
		/// </summary>
		public CxDbTableDescription(string name, string description, string type, CxDbObjectDescription parent):
			base(name, description, NxDbSchemaObjectType.DBTable, parent)
		{
			m_TableType = type;
		}

		/// <summary>
		/// Always returns an empty array, whatever template comes in, so no next-level template is
		/// produced below a table.
		/// </summary>
		protected override string[] GetNextLevelTemplate(string[] template)
		{
			//Method is for descendants
			string[] result = null;
			result = new string[]{};
			return result;
		}

		/// <summary>
		/// Matching takes two steps: first the base check on the template, then, only when the
		/// template has a second entry, that entry is compared with TableType using the given
		/// method. A one-entry template therefore ignores the type, while {"Orders", "VIEW"} fails
		/// for a node of type "TABLE".
		/// </summary>
		public override bool IsValid(string[] template, DxDbSchemaStringCompareMethod compareMethod)
		{
			bool result = false;
			result = base.IsValid(template, compareMethod);
			if (result && (template.Length > 1))
			{
				result = compareMethod(template[1], TableType);
			}
			return result;
		}

		/// <summary>
		/// Reads one metadata row into strings and hands them to the string overload. COLUMN_NAME
		/// and DESCRIPTION use "as string", so a DBNull becomes null; the other fields use
		/// ToString, which turns DBNull into an empty string. Rows without a column name yield
		/// null.
		/// </summary>
		protected CxDbColumnDescription CreateColumnDescription(DataRow row, DataTable keyInfo)
		{
			CxDbColumnDescription column = null;
			string columnName = row["COLUMN_NAME"] as string;
			if (!CxUtils.IsEmpty(columnName))
			{
				string ordinalPosition = row["ORDINAL_POSITION"].ToString();
				string isHasDefault = row["COLUMN_HASDEFAULT"].ToString();//isColumnHasDefault
				string defaultValue = row["COLUMN_DEFAULT"].ToString();
				string isNullable = row["IS_NULLABLE"].ToString();
				string dataType = row["DATA_TYPE"].ToString();
				string length = row["CHAR_MAX_LENGTH"].ToString();
				string numericPrecision = row["NUMERIC_PRECISION"].ToString();
				string numericScale = row["NUMERIC_SCALE"].ToString();
				string description = row["DESCRIPTION"] as string;
				string isComputed = row["IS_COMPUTED"].ToString();
				string maxValue = row["MAX_VALUE"].ToString();
				string minValue = row["MIN_VALUE"].ToString();
				column = CreateColumnDescription(columnName, ordinalPosition, isHasDefault, defaultValue, 
					isNullable, dataType, length, numericPrecision, numericScale, description, isComputed,
					maxValue, minValue, keyInfo);
			}
			return column;
		}

		/// <summary>
		/// Builds the column with this table as parent, then attaches the foreign keys that point
		/// at it. It returns null for an empty name, so callers must skip null results.
		/// </summary>
		protected CxDbColumnDescription CreateColumnDescription(string columnName, string ordinalPosition, string isHasDefault, string defaultValue,
			string isNullable, string dataType, string length, string numericPrecision, string numericScale, string description,
			string isComputed, string maxValue, string minValue, DataTable keyInfo)
		{
			CxDbColumnDescription column = null;
			if (!CxUtils.IsEmpty(columnName))
			{
				column = new CxDbColumnDescription(columnName, dataType, length,
					numericPrecision, numericScale, isNullable, isHasDefault,
					defaultValue, ordinalPosition, description, isComputed, maxValue, minValue, this);
				AddReferencedByToColumn(column, keyInfo);
			}
			return column;
		}

		/// <summary>
		/// keyInfo holds foreign-key rows in which this table is the referenced side. Each row with
		/// a foreign-key name whose PK_COLUMN_NAME equals the column name exactly (case-sensitive)
		/// adds the referencing catalog, schema, table and column. Every row is scanned for every
		/// column, so n columns and m key rows cost n times m comparisons.
		/// </summary>
		protected void AddReferencedByToColumn(CxDbColumnDescription column, DataTable keyInfo)
		{
			foreach (DataRow row in keyInfo.Rows)
			{
				string pkName = row["FK_NAME"].ToString();
				string pkCol = row["PK_COLUMN_NAME"].ToString();
				if (!CxUtils.IsEmpty(pkName) && (pkCol == column.Name))
				{
					string fkCatalog = row["FK_TABLE_CATALOG"].ToString();
					string fkSchema = row["FK_TABLE_SCHEMA"].ToString();
					string fkTable = row["FK_TABLE_NAME"].ToString();
					string fkCol = row["FK_COLUMN_NAME"].ToString();

					column.AddReferencedBy(fkCatalog, fkSchema, fkTable, pkName, fkCol);
				}
			}
		}

		/// <summary>
		/// Asks the writer connection for this constraint's columns in this table and adds each
		/// one. A null reader leaves the constraint without columns, and the finally block closes
		/// the reader even when AddColumn throws.
		/// </summary>
		protected void AddColumnsToConstraint(CxDbConstraintDescription constraint)
		{
			string catalog = GetParentNameByType(NxDbSchemaObjectType.DBCatalog);
			string schema = GetParentNameByType(NxDbSchemaObjectType.DBUserSchema);
			string tableName = Name;
			string constraintCatalog = constraint.Catalog;
			string constraintSchema = constraint.Schema;
			string constraintName = constraint.Name;
			IDataReader constraintColumnReader = SchemaDescription.WriterConnection.OpenConstraintColumnInfoReader(catalog,
				schema, tableName, null, constraintCatalog, constraintSchema, constraintName);
			if (constraintColumnReader != null)
			{
				try
				{
					while (constraintColumnReader.Read())
					{
						string columnName = constraintColumnReader["COLUMN_NAME"].ToString();
						string constraintBelongsTo = constraintColumnReader["CONSTRAINT_NAME"].ToString();
						// Rows are still checked against the constraint's name, so columns the
						// reader returns for other constraints are not added.
						if (!CxUtils.IsEmpty(columnName) && (constraintBelongsTo == constraint.Name))
						{
							constraint.AddColumn(catalog, schema, tableName, columnName);
						}
					}
				}
				finally
				{
					constraintColumnReader.Close();
				}
			}
		}

		/// <summary>
		/// Builds a check constraint and fills CheckClause by appending the CHECK_CLAUSE of every
		/// row the reader returns. With a null reader or no rows, CheckClause keeps whatever value
		/// the constructor gave it.
		/// </summary>
		protected CxDbConstraintDescription CreateCheckConstraint(string constraintCatalog,
			string constraintSchema, string constraintName)
		{
			CxDbCheckConstraintDescription result =
				new CxDbCheckConstraintDescription(constraintName, constraintCatalog, constraintSchema, this);
			IDataReader checkReader = SchemaDescription.WriterConnection.OpenCheckConstraintsInfoReader(
				constraintCatalog, constraintSchema, constraintName);
			if (checkReader == null)
			{
				return result;
			}
			try
			{
				while(checkReader.Read())
				{
					// The first row turns a null clause into an empty string before appending. For
					// example, rows "a > 0" and " AND a < 10" give "a > 0 AND a < 10".
					if (result.CheckClause == null)
					{
						result.CheckClause = "";
					}
					result.CheckClause += checkReader["CHECK_CLAUSE"].ToString();
				}
			}
			finally
			{
				checkReader.Close();				
			}
			return result;
		}

		/// <summary>
		/// Unpacks the constraint's catalog, schema, name and type from one row of the constraints
		/// reader; DBNull fields become empty strings.
		/// </summary>
		protected CxDbConstraintDescription CreateConstraintDescription(IList loadedColumns, DataRow row)
		{
			string constraintCatalog = row["CONSTRAINT_CATALOG"].ToString();
			string constraintSchema = row["CONSTRAINT_SCHEMA"].ToString();
			string constraintName = row["CONSTRAINT_NAME"].ToString();
			string constraintType = row["CONSTRAINT_TYPE"].ToString();
			return CreateConstraintDescription(loadedColumns, constraintCatalog, constraintSchema, constraintName, constraintType);
		}

		/// <summary>
		/// Chooses the description class from the type string: UNIQUE, FOREIGN KEY, PRIMARY KEY and
		/// CHECK get their own classes, and any other type falls back to the generic description
		/// carrying the raw type. Columns are then added from the database. loadedColumns must
		/// already hold this table's column descriptions for the primary-key step below.
		/// </summary>
		protected CxDbConstraintDescription CreateConstraintDescription(IList loadedColumns, string constraintCatalog,
			string constraintSchema, string constraintName, string constraintType)
		{
			CxDbConstraintDescription constraint = null;
			switch (constraintType)
			{
				case "UNIQUE":
					constraint = new CxDbUniqueConstraintDescription(constraintName, constraintCatalog, constraintSchema,
						this);
					break;
				case "FOREIGN KEY":
					// Foreign-key and check constraints run their own extra query, to read the
					// referenced columns or the check text.
					constraint = CreateForeignKeyConstraint(constraintCatalog, constraintSchema, constraintName);
					break;
				case "PRIMARY KEY":
					constraint = new CxDbPrimaryKeyConstraintDescription(constraintName, constraintCatalog, constraintSchema,
						this);
					break;
				case "CHECK":
					constraint = CreateCheckConstraint(constraintCatalog, constraintSchema, constraintName);
					break;
				default:
					constraint = new CxDbConstraintDescription(constraintName, constraintCatalog, constraintSchema, 
						constraintType, this);
					break;
			}
			if (constraint != null)
			{
				AddColumnsToConstraint(constraint);
			}
			// Only for ADO and ODBC connections, each primary-key column is marked as not allowing
			// nulls. Names are compared after ToUpper, so "Id" and "ID" match. Other connection
			// types keep the nullability from the column metadata. This step needs the
			// constraint's columns added just above.
			if ("PRIMARY KEY" == constraintType)
			{//Setting AllowNulls of the column to false
				switch (SchemaDescription.ConnectionDescription.ConnectionType)
				{
					case NxConnectionType.ADO:case NxConnectionType.ODBC:
						foreach (string colName in constraint.GetColumnNames())
						{
							foreach (CxDbColumnDescription column in loadedColumns)
							{
								if (column.Name.ToUpper() == colName.ToUpper())
								{
									column.AllowNulls = false;
									break;
								}
							}
						}
						break;
				}
			}
			return constraint;
		}

		/// <summary>
		/// Reads the foreign keys in which this table is the referencing side and keeps the rows
		/// whose FK_NAME equals this constraint's name. Each kept row adds the referenced catalog,
		/// schema, table and column as a primary column. A null reader returns the constraint
		/// without primary columns.
		/// </summary>
		protected CxDbConstraintDescription CreateForeignKeyConstraint(string constraintCatalog, string constraintSchema,
			string constraintName)
		{
			string catalog = GetParentNameByType(NxDbSchemaObjectType.DBCatalog);
			string schema = GetParentNameByType(NxDbSchemaObjectType.DBUserSchema);
			CxDbForeignKeyConstraintDescription result =
				new CxDbForeignKeyConstraintDescription(constraintName, constraintCatalog, constraintSchema, this);
			IDataReader fkReader = SchemaDescription.WriterConnection.OpenForeignKeyConstraintInfoReader(
				null, null, null, catalog, schema, Name);
			if (fkReader == null)
			{
				return result;
			}
			try
			{
				while(fkReader.Read())
				{
					string primaryKeyCatalog = fkReader["PK_TABLE_CATALOG"].ToString();
					string primaryKeySchema = fkReader["PK_TABLE_SCHEMA"].ToString();
					string primaryKeyTable = fkReader["PK_TABLE_NAME"].ToString();
					string primaryKeyColumnName = fkReader["PK_COLUMN_NAME"].ToString();
					string fkName = fkReader["FK_NAME"].ToString();
					if ((primaryKeyColumnName != null) && (fkName == result.Name))
					{
						result.AddPrimaryColumn(primaryKeyCatalog, primaryKeySchema, primaryKeyTable, primaryKeyColumnName);
					}
				}
			}
			finally
			{
				fkReader.Close();				
			}
			return result;
		}

		/// <summary>
		/// Loads this table alone. Column metadata and the foreign keys that point at this table
		/// are each copied into a DataTable, and each reader is closed before the next query opens.
		/// The returned list holds columns in ORDINAL_POSITION order, then constraints.
		/// </summary>
		protected override ArrayList LoadChilds()
		{
			ArrayList result = new ArrayList();
			string catalog = GetParentNameByType(NxDbSchemaObjectType.DBCatalog);
			string schema = GetParentNameByType(NxDbSchemaObjectType.DBUserSchema);
			
			//Column processing
			IDataReader reader = SchemaDescription.WriterConnection.OpenColumnInfoReader(catalog, schema,
				Name, null);
			DataTable infoTable = null;
			try
			{
				infoTable = CxDataUtils.GetDataTable(reader);
			}
			finally
			{
				reader.Close();
			}
			string tableName = Name;
			reader = SchemaDescription.WriterConnection.OpenForeignKeyConstraintInfoReader(catalog, schema, tableName,
				null, null, null);
			DataTable keyInfoTable = null;
			// Without a foreign-key reader, an empty table with the usual columns is used.
			// AddReferencedByToColumn still finds FK_NAME and PK_COLUMN_NAME there and simply adds
			// nothing.
			if (reader == null)
			{
				keyInfoTable = CreateEmptyTable("PK_TABLE_CATALOG", typeof(string), "PK_TABLE_SCHEMA", typeof(string), "PK_TABLE_NAME", typeof(string), "PK_COLUMN_NAME", typeof(string), 
					"FK_TABLE_CATALOG", typeof(string), "FK_TABLE_SCHEMA", typeof(string), "FK_TABLE_NAME", typeof(string), "FK_COLUMN_NAME", typeof(string), "ORDINAL", typeof(int),
					"PK_NAME", typeof(string), "FK_NAME", typeof(string));
			}
			else
			{
				try
				{
					keyInfoTable = CxDataUtils.GetDataTable(reader);
				}
				finally
				{
					reader.Close();
				}
			}
			// Sorting the view leaves the DataTable untouched, yet columns are created in ordinal
			// order: rows stored at positions 3, 1, 2 are built as 1, 2, 3.
			DataView view = new DataView(infoTable);
			view.Sort = "ORDINAL_POSITION"; 
			for (int i = 0; i < view.Count; i++)
			{
				DataRow row = view[i].Row;
				CxDbColumnDescription column = CreateColumnDescription(row, keyInfoTable);
				if (column != null)
				{
					result.Add(column);
				}
			}
			//Constraints processing
			reader = SchemaDescription.WriterConnection.OpenConstraintsInfoReader(catalog, schema, catalog, schema,
				tableName, null, null);
			// If the constraint reader is null, the table ends up with columns only.
			if (reader == null)
			{
				return result;
			}
			DataTable constraintInfoTable = null;
			try
			{
				constraintInfoTable = CxDataUtils.GetDataTable(reader);
			}
			finally
			{
				reader.Close();
			}
			// Constraints are gathered in a separate list and appended after the loop. This keeps
			// result holding only column descriptions while CreateConstraintDescription walks it
			// as loadedColumns and casts each entry to CxDbColumnDescription.
			ArrayList constraints = new ArrayList();
			for (int i = 0; i != constraintInfoTable.Rows.Count; i++)
			{
				DataRow row = constraintInfoTable.Rows[i];
				CxDbConstraintDescription constraint = CreateConstraintDescription(result, row);
				if (constraint != null)
				{
					constraints.Add(constraint);
				}
			}
			result.AddRange(constraints);
			return result;
		}

		/// <summary>
		/// Maps column names to their ordinals in dt, in the order given, so the scroller callbacks
		/// can read rows by index. A name missing from dt makes the Columns indexer return null,
		/// and the Ordinal access then throws.
		/// </summary>
		private static int[] DefineDataTableColumnIndexes(DataTable dt, string[] columnNames)
		{
			int[] result = new int[columnNames.Length];
			for (int i = 0; i != result.Length; i++)
			{
				result[i] = dt.Columns[columnNames[i]].Ordinal;
			}
			return result;
		}

		private static TProfiler prof = new TProfiler("BulkLoadChildren", 1);
		private static TProfiler prof1 = new TProfiler("Read DB", 1);
		private static TProfiler prof11 = new TProfiler("GetColumnsInfo", 1);
		private static TProfiler prof12 = new TProfiler("GetConstraintsInfo", 1);
		private static TProfiler prof13 = new TProfiler("GetConstraintsColumnsInfo", 1);
		private static TProfiler prof14 = new TProfiler("GetForeignKeyConstraintInfo", 1);
		private static TProfiler prof2 = new TProfiler("Sort", 1);
		private static TProfiler prof3 = new TProfiler("Scroll", 1);
		
		/// <summary>
		/// Loads the children of many tables with one set of metadata queries. Null entries and
		/// tables already loaded are skipped, and every non-null entry of descs must be a
		/// CxDbTableDescription or the foreach cast throws. progress receives 0, 1, 10 and so on up
		/// to 100; with nothing to load it receives only 0.
		/// </summary>
		public static void BulkLoadChildren(CxDbSchemaDescription shema, IList descs, DxPercentProgress progress)
		{
			progress(0);
			// Work table of the tables to load. TABLE_OBJ keeps the description object so the
			// table callback can reach it as row[3].
			DataTable tables = new DataTable();
			tables.Columns.Add("TABLE_CATALOG", typeof(string));
			tables.Columns.Add("TABLE_SCHEMA", typeof(string));
			tables.Columns.Add("TABLE_NAME", typeof(string));
			tables.Columns.Add("TABLE_OBJ", typeof(CxDbTableDescription));
			foreach (CxDbTableDescription table in descs)
			{
				if ((table != null) && !table.IsLoaded)
				{
					string catalog = table.GetParentNameByType(NxDbSchemaObjectType.DBCatalog);
					string schema = table.GetParentNameByType(NxDbSchemaObjectType.DBUserSchema);
					tables.Rows.Add(new object[]{catalog, schema, table.Name, table});
				}
			}
			if (tables.Rows.Count == 0)
			{
				return;
			}
			// Sorting by catalog, schema and name sets the parent order that every child table
			// below is sorted to follow.
			CxDataUtils.SortDataTable(tables, new DataColumn[]{tables.Columns["TABLE_CATALOG"], tables.Columns["TABLE_SCHEMA"],
				tables.Columns["TABLE_NAME"]});
			
			progress(1);
			// Parallel arrays with one entry per table, taken in row order after the sort, passed
			// as filters to the metadata queries. Index i of each array describes the same table.
			string[] tableCatalogs = new string[tables.Rows.Count];
			string[] tableSchemas = new string[tables.Rows.Count];
			string[] tableNames = new string[tables.Rows.Count];
			for (int i = 0; i != tables.Rows.Count; i++)
			{
				tableCatalogs[i] = tables.Rows[i][0].ToString();
				tableSchemas[i] = tables.Rows[i][1].ToString();
				tableNames[i] = tables.Rows[i][2].ToString();
			}

			DataTable columns = GetColumnsInfo(shema.WriterConnection, tableCatalogs, tableSchemas, tableNames);
			progress(10);
			
			// As in LoadChilds, the constraint catalog and schema filters are the tables' own
			// catalogs and schemas.
			DataTable constraints = GetConstraintsInfo(shema.WriterConnection, tableCatalogs, tableSchemas, tableCatalogs, tableSchemas, tableNames);
			// Names are listed in the argument order of the CxDbColumnDescription constructor, so
			// OnColumnPositioned can pass row[map[0]] through row[map[12]] positionally.
			int[] table2columnMap = DefineDataTableColumnIndexes(columns, 
				new string[]{"COLUMN_NAME","DATA_TYPE","CHAR_MAX_LENGTH","NUMERIC_PRECISION","NUMERIC_SCALE","IS_NULLABLE",
							"COLUMN_HASDEFAULT","COLUMN_DEFAULT","ORDINAL_POSITION","DESCRIPTION", "IS_COMPUTED", 
							"MAX_VALUE", "MIN_VALUE"} );
			int[] table2cosntraintMap = DefineDataTableColumnIndexes(constraints, 
				new string[]{"CONSTRAINT_CATALOG","CONSTRAINT_SCHEMA","CONSTRAINT_NAME","CONSTRAINT_TYPE","TABLE_CATALOG","TABLE_SCHEMA","TABLE_NAME"} );
			progress(20);
			DataTable constraintCols = GetConstraintsColumnsInfo(shema.WriterConnection, tableCatalogs, tableSchemas, tableNames);
			int[] table2cosntraintColMap = DefineDataTableColumnIndexes(constraintCols, 
			new string[]{"CONSTRAINT_CATALOG","CONSTRAINT_SCHEMA","CONSTRAINT_NAME","COLUMN_NAME"} );
			progress(30);
			// fkRefs holds the foreign keys whose referencing side is one of the loaded tables,
			// with the referenced-side filters left as null entries. pkRefs below is the reverse:
			// foreign keys that point at the loaded tables.
			DataTable fkRefs = GetForeignKeyConstraintInfo(shema.WriterConnection, new string[tableNames.Length],
				new string[tableNames.Length], new string[tableNames.Length], tableCatalogs, tableSchemas, tableNames);
			progress(40);
			DataTable pkRefs = GetForeignKeyConstraintInfo(shema.WriterConnection, tableCatalogs, tableSchemas, tableNames,
				new string[tableNames.Length], new string[tableNames.Length], new string[tableNames.Length]);
			progress(50);

			// Each result is sorted by its parent's key columns first. Columns extend the table
			// order with ORDINAL_POSITION and COLUMN_NAME, which are also the keys the pkRefs
			// child is matched on.
			CxDataUtils.SortDataTable(columns, new DataColumn[]{columns.Columns["TABLE_CATALOG"], columns.Columns["TABLE_SCHEMA"],
				columns.Columns["TABLE_NAME"], columns.Columns["ORDINAL_POSITION"], columns.Columns["COLUMN_NAME"]});
			progress(60);

			CxDataUtils.SortDataTable(constraints, new DataColumn[]{constraints.Columns["TABLE_CATALOG"], constraints.Columns["TABLE_SCHEMA"],
				constraints.Columns["TABLE_NAME"], constraints.Columns["CONSTRAINT_CATALOG"], constraints.Columns["CONSTRAINT_SCHEMA"],
				constraints.Columns["CONSTRAINT_NAME"]});
			progress(70);

			CxDataUtils.SortDataTable(constraintCols, new DataColumn[]{constraintCols.Columns["TABLE_CATALOG"], constraintCols.Columns["TABLE_SCHEMA"],
				constraintCols.Columns["TABLE_NAME"], constraintCols.Columns["CONSTRAINT_CATALOG"], constraintCols.Columns["CONSTRAINT_SCHEMA"],
				constraintCols.Columns["CONSTRAINT_NAME"]});
			progress(80);

			// fkRefs is ordered by referencing table, then foreign-key name, then ORDINAL, so
			// primary columns reach each foreign-key constraint in key order.
			CxDataUtils.SortDataTable(fkRefs, new DataColumn[]{fkRefs.Columns["FK_TABLE_CATALOG"], fkRefs.Columns["FK_TABLE_SCHEMA"],
				fkRefs.Columns["FK_TABLE_NAME"], fkRefs.Columns["FK_NAME"], fkRefs.Columns["ORDINAL"]});

			// Each pkRefs row gets the ordinal position of the column it references, so pkRefs is
			// sorted in the same order as the columns it is joined to.
			pkRefs.Columns.Add("PK_COLUMN_ORDINAL", columns.Columns["ORDINAL_POSITION"].DataType);
			// Lookup view keyed by table and column name; FindRows needs its four values in the
			// order of Sort. A pkRefs row whose column is not found keeps DBNull in
			// PK_COLUMN_ORDINAL.
			DataView columnsByName = new DataView(columns);
			columnsByName.Sort = "TABLE_CATALOG,TABLE_SCHEMA,TABLE_NAME,COLUMN_NAME";
			foreach (DataRow refRow in pkRefs.Rows)
			{
				DataRowView[] found = columnsByName.FindRows(new object[]{refRow["PK_TABLE_CATALOG"], refRow["PK_TABLE_SCHEMA"],
					refRow["PK_TABLE_NAME"], refRow["PK_COLUMN_NAME"]});
				if (found.Length > 0)
				{
					refRow["PK_COLUMN_ORDINAL"] = found[0]["ORDINAL_POSITION"];
				}
			}
			CxDataUtils.SortDataTable(pkRefs, new DataColumn[]{pkRefs.Columns["PK_TABLE_CATALOG"], pkRefs.Columns["PK_TABLE_SCHEMA"],
				pkRefs.Columns["PK_TABLE_NAME"], pkRefs.Columns["PK_COLUMN_ORDINAL"], pkRefs.Columns["PK_COLUMN_NAME"]});
			progress(90);

			// One shared callback object carries the current table, column and constraint between
			// scrollers. Child callbacks rely on their parent having been positioned before them.
			CxOnRowPositioned rowPositioned = new CxOnRowPositioned(table2columnMap, table2cosntraintMap,
				table2cosntraintColMap);
			CxDataTableScroller tableScroller = new CxDataTableScroller(tables);
			tableScroller.OnRowPositioned = new CxDataTableScroller.DxOnRowPositioned(rowPositioned.OnTablePositioned);
			tableScroller.OnAfterRowScrolled = new CxDataTableScroller.DxOnAfterRowScrolled(rowPositioned.OnAfterTableScrolled);
			CxDataTableScroller columnScroller = new CxDataTableScroller(columns);
			columnScroller.OnRowPositioned = new CxDataTableScroller.DxOnRowPositioned(rowPositioned.OnColumnPositioned);
			// Scroller tree: tables lead, with columns and constraints as children matched on
			// catalog, schema and name. pkRefs hangs under columns on table keys plus ordinal and
			// name, and constraint columns and fkRefs hang under constraints. Each pair of key
			// lists names parent and child columns in matching order.
			tableScroller.AddChildScroller(columnScroller, new string[]{"TABLE_CATALOG","TABLE_SCHEMA","TABLE_NAME"},
				new string[]{"TABLE_CATALOG","TABLE_SCHEMA","TABLE_NAME"});
			CxDataTableScroller fkRefByColScroller = new CxDataTableScroller(pkRefs);
			fkRefByColScroller.OnRowPositioned = new CxDataTableScroller.DxOnRowPositioned(rowPositioned.OnFkRefByColumnPositioned);
			columnScroller.AddChildScroller(fkRefByColScroller, new string[]{"TABLE_CATALOG","TABLE_SCHEMA","TABLE_NAME","ORDINAL_POSITION","COLUMN_NAME"},
																new string[]{"PK_TABLE_CATALOG","PK_TABLE_SCHEMA","PK_TABLE_NAME","PK_COLUMN_ORDINAL","PK_COLUMN_NAME"});
			CxDataTableScroller constraintScroller = new CxDataTableScroller(constraints);
			constraintScroller.OnRowPositioned = new CxDataTableScroller.DxOnRowPositioned(rowPositioned.OnConstraintPositioned);
			constraintScroller.OnAfterRowScrolled = new CxDataTableScroller.DxOnAfterRowScrolled(rowPositioned.OnAfterConstraintPositioned);
			tableScroller.AddChildScroller(constraintScroller, new string[]{"TABLE_CATALOG","TABLE_SCHEMA","TABLE_NAME"},
				new string[]{"TABLE_CATALOG","TABLE_SCHEMA","TABLE_NAME"});
			
			CxDataTableScroller constraintColScroller = new CxDataTableScroller(constraintCols);
			constraintColScroller.OnRowPositioned = new CxDataTableScroller.DxOnRowPositioned(rowPositioned.OnContraintColumnPositioned);
			constraintScroller.AddChildScroller(constraintColScroller, new string[]{"CONSTRAINT_CATALOG","CONSTRAINT_SCHEMA",
				"CONSTRAINT_NAME","TABLE_CATALOG","TABLE_SCHEMA","TABLE_NAME"},
				new string[]{"CONSTRAINT_CATALOG","CONSTRAINT_SCHEMA",
					"CONSTRAINT_NAME","TABLE_CATALOG","TABLE_SCHEMA","TABLE_NAME"});
			
			CxDataTableScroller fkRefToColScroller = new CxDataTableScroller(fkRefs);
			fkRefToColScroller.OnRowPositioned = new CxDataTableScroller.DxOnRowPositioned(rowPositioned.OnFkRefToColumnPositioned);
			// Foreign-key rows are matched on the constraint name plus the referencing table, with
			// FK_NAME in fkRefs compared against CONSTRAINT_NAME.
			constraintScroller.AddChildScroller(fkRefToColScroller, new string[]{"CONSTRAINT_NAME","TABLE_CATALOG",
				"TABLE_SCHEMA","TABLE_NAME"}, 
				new string[]{"FK_NAME","FK_TABLE_CATALOG","FK_TABLE_SCHEMA","FK_TABLE_NAME"});
			// A single Scroll drives all callbacks; progress reports 100 only after it returns.
			tableScroller.Scroll();
			progress(100);
		}

		/// <summary>
		/// Each call runs a new Search over the children, using a template with a null first entry
		/// and the COLUMN kind second.
		/// </summary>
		public IList GetColumns()
		{
			string[] template = new string[]{null, DB_TABLE_CHILD_TYPE_COLUMN};
			return Search(template);
		}

		/// <summary>
		/// The name goes in the first template entry and the COLUMN kind in the second. The match
		/// is cast to CxDbColumnDescription.
		/// </summary>
		public CxDbColumnDescription GetColumn(string columnName)
		{
			string[] template = new string[]{columnName, DB_TABLE_CHILD_TYPE_COLUMN};
			return (CxDbColumnDescription)SearchObject(template);
		}

		public IList GetConstraints()
		{
			string[] template = new string[]{null, DB_TABLE_CHILD_TYPE_CONSTRAINT};
			return Search(template);
		}
		
		public CxDbConstraintDescription GetConstraint(string constraintName)
		{
			string[] template = new string[]{constraintName, DB_TABLE_CHILD_TYPE_CONSTRAINT};
			return (CxDbConstraintDescription)SearchObject(template);
		}

		/// <summary>
		/// Two steps through the server: encode catalog, schema and name, then convert the encoded
		/// form to the server's physical name.
		/// </summary>
		public override string GetDbSpecificFullName()
		{
			string encodedName = GetEncodedName();
			return GetWriterConnection().Server.EncodedToPhysicalName(encodedName);
		}

		public override string GetEncodedName()
		{
			string catalog = GetParentNameByType(NxDbSchemaObjectType.DBCatalog);
			string schema = GetParentNameByType(NxDbSchemaObjectType.DBUserSchema);
			IxServer server = GetWriterConnection().Server;
			return server.EncodeTableName(catalog, schema, Name);
		}

		/// <summary>
		/// Joins the non-empty parts with dots after the server reduces the schema. For catalog
		/// "C", an empty schema and name "T" the result is "C.T"; with all parts empty it is an
		/// empty string.
		/// </summary>
		public override string GetFullName()
		{
			string catalog = GetParentNameByType(NxDbSchemaObjectType.DBCatalog);
			string schema = GetParentNameByType(NxDbSchemaObjectType.DBUserSchema);
			IxServer server = GetWriterConnection().Server;
			if (!CxUtils.IsEmpty(schema))
			{
				schema = server.ReduceOwner(schema);
			}
			string result = "";
			if (!CxUtils.IsEmpty(catalog))
			{
				result = result + catalog;
			}
			if (!CxUtils.IsEmpty(schema))
			{
				if (result != "")
				{
					result = result + ".";
				}
				result = result + schema;
			}
			if (!CxUtils.IsEmpty(Name))
			{
				if (result != "")
				{
					result = result + ".";
				}
				result = result + Name;
			}
			return result;
		}

		/// <summary>
		/// Casts SchemaDescription to CxDbSchemaDescription, so the cast throws if the node sits
		/// under another kind of schema description.
		/// </summary>
		protected CxAbstractConnection GetWriterConnection()
		{
			CxDbSchemaDescription sd = (CxDbSchemaDescription)SchemaDescription;
			CxAbstractConnection writerConnection = sd.WriterConnection;
			return writerConnection;
		}
		
		/// <summary>
		/// Always -1: this type does not count rows, and RowCount returns the same value.
		/// </summary>
		public int GetRowCount()
		{
			return -1;
		}
	
		/// <summary>
		/// Reads every column from Columns of the table named by DbSpecificFullName. Without a
		/// writer connection it returns null instead of throwing.
		/// </summary>
		public IDataReader OpenReader(int timeOut)
		{
			IDataReader reader = null;
			if (WriterConnection != null)
			{
				reader = WriterConnection.OpenReader(DbSpecificFullName, Columns, timeOut, null);
			}
			return reader;
		}

		public IDataReader OpenReader(ICollection columns, int timeOut)
		{
			IDataReader reader = null;
			if (WriterConnection != null)
			{
				reader = WriterConnection.OpenReader(DbSpecificFullName, columns, timeOut, null);
			}
			return reader;
		}

		/// <summary>
		/// Closes the writer connection this node cached; does nothing when none is available.
		/// </summary>
		public void Close()
		{
			if (WriterConnection != null)
			{
				WriterConnection.Close();
			}
		}

		public string TableType
		{
			get
			{
				return m_TableType;
			}
		}

		/// <summary>
		/// Columns, Fields and RegisteredColumns all run GetColumns on every access, so each read
		/// repeats the search.
		/// </summary>
		public IList Columns
		{
			get
			{
				return GetColumns();
			}
		}

		public IList Fields
		{
			get
			{
				return Columns;
			}
		}

		public IList Constraints
		{
			get
			{
				return GetConstraints();
			}
		}

		/// <summary>
		/// Schema the connection reports for the table's database-specific name; null without a
		/// connection.
		/// </summary>
		public ICollection CurrentSchema
		{
			get
			{
				if (WriterConnection != null)
				{
					return WriterConnection.GetSchema(DbSpecificFullName, null);
				}
				return null;
			}
		}

		public ICollection RegisteredColumns
		{
			get
			{
				return Columns;
			}
		}

		/// <summary>
		/// Resolved once and then reused, so a later change of the schema's connection is not seen
		/// here. DefaultCompareMethod and the name methods ask the schema each time instead.
		/// </summary>
		protected CxAbstractConnection WriterConnection
		{
			get
			{
				if (m_WriterConnection == null)
				{
					m_WriterConnection = GetWriterConnection();
				}
				return m_WriterConnection;
			}
		}

		public int RowCount
		{
			get
			{
				return GetRowCount();
			}
		}
		
		/// <summary>
		/// Tries the bulk column reader first and returns its table as is. Without a bulk reader,
		/// each table is queried on its own and its rows are appended to the table made from the
		/// first reader. With no bulk reader and empty arrays the result is null.
		/// </summary>
		public static DataTable GetColumnsInfo(CxAbstractConnection conn, string[] tableCatalogs, string[] tableSchemas,
			string[] tableNames)
		{
			IDataReader columnsReader = conn.OpenBulkColumnInfoReader(tableCatalogs, tableSchemas, tableNames);
			DataTable columns = null;
			if (columnsReader != null)
			{
				try
				{
					columns = CxDataUtils.GetDataTable(columnsReader);
				}
				finally
				{
					columnsReader.Close();				
				}
				return columns;
			}
			for (int i = 0; i != tableCatalogs.Length; i++)
			{
				columnsReader = conn.OpenColumnInfoReader(tableCatalogs[i], tableSchemas[i],
					tableNames[i], null);
				try
				{
					if (columns == null)
					{
						columns = CxDataUtils.GetDataTable(columnsReader);
					}
					else
					{
						CxDataUtils.AppendRows(columns, columnsReader, -1);
					}
				}
				finally
				{
					columnsReader.Close();				
				}
			}
			return columns;
		}

		/// <summary>
		/// Same fallback as GetColumnsInfo, except that per-table readers returning null are
		/// skipped. When nothing is read, an empty table is made with the seven columns
		/// BulkLoadChildren sorts and maps on.
		/// </summary>
		public static DataTable GetConstraintsInfo(CxAbstractConnection conn, string[] constraintCatalogs,
			string[] constraintSchemas, string[] tableCatalogs, string[] tableSchemas,
			string[] tableNames)
		{
			IDataReader constraintReader = conn.OpenBulkConstraintsInfoReader(constraintCatalogs, constraintSchemas, tableCatalogs,
				tableSchemas, tableNames, new string[tableNames.Length], new string[tableNames.Length]);
			DataTable constraints = null;
			if (constraintReader != null)
			{
				try
				{
					constraints = CxDataUtils.GetDataTable(constraintReader);
				}
				finally
				{
					constraintReader.Close();				
				}
				return constraints;
			}
			for (int i = 0; i != tableCatalogs.Length; i++)
			{
				constraintReader = conn.OpenConstraintsInfoReader(constraintCatalogs[i], constraintSchemas[i],
					tableCatalogs[i], tableSchemas[i], tableNames[i],
					null, null);
				if (constraintReader != null)
				{
					try
					{
						if (constraints == null)
						{
							constraints = CxDataUtils.GetDataTable(constraintReader);
						}
						else
						{
							CxDataUtils.AppendRows(constraints, constraintReader, -1);
						}
					}
					finally
					{
						constraintReader.Close();				
					}
				}
			}
			if (constraints == null)
			{
				constraints = CreateEmptyTable("TABLE_CATALOG", typeof(string), "TABLE_SCHEMA", typeof(string), "TABLE_NAME", typeof(string), 
					"CONSTRAINT_NAME", typeof(string), "CONSTRAINT_SCHEMA", typeof(string), "CONSTRAINT_CATALOG", typeof(string), "CONSTRAINT_TYPE", typeof(string));
			}
			return constraints;
		}

		/// <summary>
		/// Same bulk-then-per-table pattern for constraint columns. The last three filters are
		/// passed as null entries, and per-table readers are used without a null check.
		/// </summary>
		public static DataTable GetConstraintsColumnsInfo(CxAbstractConnection conn, string[] tableCatalogs,
			string[] tableSchemas, string[] tableNames)
		{
			IDataReader constraintColReader = conn.OpenBulkConstraintColumnInfoReader(tableCatalogs, tableSchemas, tableNames,
				new string[tableNames.Length], new string[tableNames.Length], new string[tableNames.Length]);
			DataTable constraintCols = null;
			if (constraintColReader != null)
			{
				try
				{
					constraintCols = CxDataUtils.GetDataTable(constraintColReader);
				}
				finally
				{
					constraintColReader.Close();				
				}
				return constraintCols;
			}
			for (int i = 0; i != tableCatalogs.Length; i++)
			{
				constraintColReader = conn.OpenConstraintColumnInfoReader(tableCatalogs[i], tableSchemas[i],
					tableNames[i], null, null, null, null);
				try
				{
					if (constraintCols == null)
					{
						constraintCols = CxDataUtils.GetDataTable(constraintColReader);
					}
					else
					{
						CxDataUtils.AppendRows(constraintCols, constraintColReader, -1);
					}
				}
				finally
				{
					constraintColReader.Close();				
				}
			}
			return constraintCols;
		}

		/// <summary>
		/// Returns foreign-key rows filtered by the referenced side (pk arrays) and the referencing
		/// side (fk arrays), using the bulk-then-per-table pattern. Null per-table readers are
		/// skipped. When nothing is read, an empty table with the eleven usual columns is returned,
		/// with ORDINAL typed as int.
		/// </summary>
		public static DataTable GetForeignKeyConstraintInfo(CxAbstractConnection conn, string[] pkTableCatalogs,
			string[] pkTableSchemas, string[] pkTableNames, string[] fkTableCatalogs,
			string[] fkTableSchemas, string[] fkTableNames)
		{
			IDataReader fkRefReader = conn.OpenBulkForeignKeyConstraintInfoReader(pkTableCatalogs,
				pkTableSchemas, pkTableNames, fkTableCatalogs, fkTableSchemas, fkTableNames);
			DataTable fkRefs = null;
			if (fkRefReader != null)
			{
				try
				{
					fkRefs = CxDataUtils.GetDataTable(fkRefReader);
				}
				finally
				{
					fkRefReader.Close();				
				}
				return fkRefs;
			}
			for (int i = 0; i != pkTableCatalogs.Length; i++)
			{
				fkRefReader = conn.OpenForeignKeyConstraintInfoReader(pkTableCatalogs[i], pkTableSchemas[i],
					pkTableNames[i], fkTableCatalogs[i], fkTableSchemas[i], fkTableNames[i]);
				if (fkRefReader != null)
				{
					try
					{
						if (fkRefs == null)
						{
							fkRefs = CxDataUtils.GetDataTable(fkRefReader);
						}
						else
						{
							CxDataUtils.AppendRows(fkRefs, fkRefReader, -1);
						}
					}
					finally
					{
						fkRefReader.Close();				
					}
				}
			}
			if (fkRefs == null)
			{
				fkRefs = CreateEmptyTable("PK_TABLE_CATALOG", typeof(string), "PK_TABLE_SCHEMA", typeof(string), "PK_TABLE_NAME", typeof(string), "PK_COLUMN_NAME", typeof(string), 
					"FK_TABLE_CATALOG", typeof(string), "FK_TABLE_SCHEMA", typeof(string), "FK_TABLE_NAME", typeof(string), "FK_COLUMN_NAME", typeof(string), "ORDINAL", typeof(int),
					"PK_NAME", typeof(string), "FK_NAME", typeof(string));
			}
			return fkRefs;
		}

		/// <summary>
		/// Arguments come as name/type pairs, and the count is halved with integer division, so a
		/// trailing unpaired name is ignored. Each second item must be a Type or the cast throws.
		/// For ("A", typeof(string), "B", typeof(int)) the table gets columns A and B.
		/// </summary>
		private static DataTable CreateEmptyTable(params object[] columns)
		{
			DataTable result = new DataTable();
			for (int i = 0; i != columns.Length/2; i++)
			{
				result.Columns.Add(columns[2*i].ToString(), (Type)columns[2*i + 1]);
			}
			return result;
		}

		/// <summary>
		/// Callback target for the scroller tree in BulkLoadChildren. It keeps the last table,
		/// column and constraint reached, so child callbacks attach their rows to the parent
		/// positioned most recently.
		/// </summary>
		private class CxOnRowPositioned
		{
			/// <summary>
			/// Ordinals from DefineDataTableColumnIndexes for the columns, constraints and
			/// constraint-columns tables, in the order the callbacks read them.
			/// </summary>
			private int[] m_ColumnRowIndexes;
			private int[] m_ContraintRowIndexes;
			private int[] m_ConstraintColRowIndexes;
			private CxDbTableDescription m_CurrentTable;
			private CxDbColumnDescription m_CurColumn;
			private CxDbConstraintDescription m_CurConstraint;

			public CxOnRowPositioned(int[] columnRowIndexes, int[] constraintRowIndexes, int[] constraintColRowIndexes)
			{
				m_ColumnRowIndexes = columnRowIndexes;
				m_ContraintRowIndexes = constraintRowIndexes;
				m_ConstraintColRowIndexes = constraintColRowIndexes;
			}
			
			/// <summary>
			/// row[3] is TABLE_OBJ of the work table. The table is pushed so later callbacks can
			/// find it on the stack.
			/// </summary>
			public void OnTablePositioned(DataRow row, Stack stack)
			{
				m_CurrentTable = (CxDbTableDescription)row[3];
				stack.Push(m_CurrentTable);
			}

			/// <summary>
			/// Marks the table loaded after its child rows have been scrolled, so a later bulk load
			/// skips it.
			/// </summary>
			public void OnAfterTableScrolled(Stack stack)
			{
				if (m_CurrentTable != null)
				{
					m_CurrentTable.m_IsLoaded = true;
				}
			}

			/// <summary>
			/// Builds the column from the mapped indexes, whose order matches the name list in
			/// BulkLoadChildren. DESCRIPTION (index 9) goes through ToString here, so a DBNull
			/// description becomes an empty string rather than the null LoadChilds gives. The new
			/// column becomes current for pkRefs rows.
			/// </summary>
			public void OnColumnPositioned(DataRow row, Stack stack)
			{
				m_CurColumn = new CxDbColumnDescription(
					row[m_ColumnRowIndexes[0]].ToString(),
					row[m_ColumnRowIndexes[1]].ToString(),
					row[m_ColumnRowIndexes[2]].ToString(),
					row[m_ColumnRowIndexes[3]].ToString(),
					row[m_ColumnRowIndexes[4]].ToString(),
					row[m_ColumnRowIndexes[5]].ToString(),
					row[m_ColumnRowIndexes[6]].ToString(),
					row[m_ColumnRowIndexes[7]].ToString(),
					row[m_ColumnRowIndexes[8]].ToString(),
					row[m_ColumnRowIndexes[9]].ToString(),
					row[m_ColumnRowIndexes[10]].ToString(),
					row[m_ColumnRowIndexes[11]].ToString(),
					row[m_ColumnRowIndexes[12]].ToString(),
					m_CurrentTable);
				stack.Push(m_CurColumn);
			}

			/// <summary>
			/// The stack cast requires the table to be on top when a constraint row is reached.
			/// Unlike CreateConstraintDescription, this runs no extra queries. Columns come from
			/// the constraint-column scroller, and foreign-key targets come from the fkRefs
			/// scroller.
			/// </summary>
			public void OnConstraintPositioned(DataRow row, Stack stack)
			{
				CxDbTableDescription parent = (CxDbTableDescription)stack.Peek();
				string constraintCatalog = row[m_ContraintRowIndexes[0]].ToString();
						string constraintSchema = row[m_ContraintRowIndexes[1]].ToString();
						string constraintName = row[m_ContraintRowIndexes[2]].ToString();
						string constraintType = row[m_ContraintRowIndexes[3]].ToString();
				switch (constraintType)
				{
					case "UNIQUE":
						m_CurConstraint = new CxDbUniqueConstraintDescription(constraintName, constraintCatalog, constraintSchema,
							m_CurrentTable);
						break;
					case "FOREIGN KEY":
						m_CurConstraint = new CxDbForeignKeyConstraintDescription(constraintName, constraintCatalog, constraintSchema, 
							m_CurrentTable);
						break;
					case "PRIMARY KEY":
						m_CurConstraint = new CxDbPrimaryKeyConstraintDescription(constraintName, constraintCatalog, constraintSchema,
							m_CurrentTable);
						break;
					case "CHECK":
						m_CurConstraint = CreateCheckConstraint(constraintCatalog, constraintSchema, constraintName, m_CurrentTable);
						break;
					default:
						m_CurConstraint = new CxDbConstraintDescription(constraintName, constraintCatalog, constraintSchema, 
							constraintType, m_CurrentTable);
						break;
				}
				stack.Push(m_CurConstraint);
			}

			/// <summary>
			/// Runs after a constraint's child rows, when its columns are known. It applies the
			/// same ADO/ODBC rule as CreateConstraintDescription: each primary-key column of
			/// m_CurrentTable, matched by upper-cased name, gets AllowNulls set to false.
			/// </summary>
			public void OnAfterConstraintPositioned(Stack stack)
			{
				if ("PRIMARY KEY" != m_CurConstraint.ConstraintType)
				{
					return;
				}
				switch (m_CurrentTable.SchemaDescription.ConnectionDescription.ConnectionType)
				{
					case NxConnectionType.ADO:case NxConnectionType.ODBC:
						foreach (string colName in m_CurConstraint.GetColumnNames())
						{
							foreach (CxDbColumnDescription column in m_CurrentTable.Columns)
							{
								if (column.Name.ToUpper() == colName.ToUpper())
								{
									column.AllowNulls = false;
									break;
								}
							}
						}
						break;
				}
			}

			/// <summary>
			/// Columns are added with the current table's catalog, schema and name; only
			/// COLUMN_NAME is read from the row.
			/// </summary>
			public void OnContraintColumnPositioned(DataRow row, Stack stack)
			{
				string catalog = m_CurrentTable.GetParentNameByType(NxDbSchemaObjectType.DBCatalog);
				string schema = m_CurrentTable.GetParentNameByType(NxDbSchemaObjectType.DBUserSchema);
				string columnName = row["COLUMN_NAME"].ToString();
				m_CurConstraint.AddColumn(catalog, schema, m_CurrentTable.Name, columnName);
			}

			/// <summary>
			/// Rows under a constraint that is not a foreign key are ignored. Each other row adds
			/// one referenced column, in ORDINAL order from the fkRefs sort.
			/// </summary>
			public void OnFkRefToColumnPositioned(DataRow row, Stack stack)
			{
				if (!(m_CurConstraint is CxDbForeignKeyConstraintDescription))
				{
					return;
				}
				string primaryKeyCatalog = row["PK_TABLE_CATALOG"].ToString();
				string primaryKeySchema = row["PK_TABLE_SCHEMA"].ToString();
				string primaryKeyTable = row["PK_TABLE_NAME"].ToString();
				string primaryKeyColumnName = row["PK_COLUMN_NAME"].ToString();						
				((CxDbForeignKeyConstraintDescription)m_CurConstraint).AddPrimaryColumn(primaryKeyCatalog,
					primaryKeySchema, primaryKeyTable, primaryKeyColumnName);
			}

			/// <summary>
			/// Each pkRefs row under the current column records one referencing table and column,
			/// as AddReferencedByToColumn does for a single table.
			/// </summary>
			public void OnFkRefByColumnPositioned(DataRow row, Stack stack)
			{
				string fkCatalog = row["FK_TABLE_CATALOG"].ToString();
				string fkSchema = row["FK_TABLE_SCHEMA"].ToString();
				string fkTable = row["FK_TABLE_NAME"].ToString();
				string pkName = row["FK_NAME"].ToString();
				string fkCol = row["FK_COLUMN_NAME"].ToString();
				m_CurColumn.AddReferencedBy(fkCatalog, fkSchema, fkTable, pkName, fkCol);
			}

			/// <summary>
			/// Only constructs the description; no check-clause query is made during a bulk load.
			/// </summary>
			private CxDbConstraintDescription CreateCheckConstraint(string constraintCatalog,
				string constraintSchema, string constraintName, CxDbObjectDescription parent)
			{
				CxDbCheckConstraintDescription result =
					new CxDbCheckConstraintDescription(constraintName, constraintCatalog, constraintSchema, parent);
				return result;
			}
		}
	}
}
