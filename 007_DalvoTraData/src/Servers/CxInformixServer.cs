using System;

using DalvoTra.Utils;
using DalvoTra.Data;
using DalvoTra.Data.DataManipulation;

namespace DalvoTra.Data.Servers
{
	//-*************************************************************************************************	
	//-*************************************************************************************************	
	public class CxInformixServer : CxSQL92Server
	//-*************************************************************************************************	
	{
		//--------------------------------------------------------------------------------
		/// <summary>
		/// Конструктор.
		/// Записывает в ноду имя сервера (INFORMIX).
		/// </summary>
		/// <param name="connection"></param>
		//--------------------------------------------------------------------------------
		public CxInformixServer(CxAbstractConnection connection) : base(connection)
		{
			// The node name is set from the overridden ServerType, so this node is always named
			// "INFORMIX".
			m_NodeName = ServerType;
		}

		/// <summary>
		/// the String that identifies this server.
		/// </summary>
		//-----------------------------------------------------------------------------------------
		public override string ServerType
		{
			get { return "INFORMIX"; }
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// The character that has to be added before a physical identifier in order to escape it.
		/// </summary>
		//--------------------------------------------------------------------------------
		public override char LeftQuote
		{
			get { return '\"'; }
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// The character that has to be added after a physical identifier in order to escape it.
		/// </summary>
		//--------------------------------------------------------------------------------
		public override char RightQuote
		{
			get { return '\"'; }
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// Converts a name in an encoded form into a name acceptable by this DBMS
		/// (the non-empty parts joined with dots).
		/// </summary>
		//--------------------------------------------------------------------------------
		public override string EncodedToPhysicalName(string encodedName)
		{
			// Parts that are empty are skipped, and dots are placed only between the parts that
			// remain. For example, parts "", "owner", "tab" give "owner.tab".
			string[] comp = CxUtils.DecodeComposedName(encodedName);
			string name = "";
			for (int i = 0; i != comp.Length; i++)
			{
				if (!CxUtils.IsEmpty(comp[i]))
				{
					if (name != "")
					{
						name += "."; 
					}
					name += comp[i];
				}
			}
			return name;
		}

		/// <summary>
		/// Keeps only the last part of the split name, so any owner or other prefix is dropped.
		/// </summary>
		public override string UnWrapStorageName(string storageName)
		{
			string[] split = SplitStrorageName(storageName, '\"', '\"');
			return split[split.Length - 1];
		}

		/// <summary>
		/// Returns the name unchanged. Names are not wrapped in quotes for this server.
		/// </summary>
		public override string WrapStorageName(string storageName) 
		{
			return storageName;
		}


		public override System.String BuildConstraintColumnInfoQuery(string tableCatalog, string tableSchema, string tableName, string columnName, string constraintCatalog, string constraintSchema, string constraintName)
		{
			string criteriaString = "";

			// A null argument adds no filter. An empty string still adds an equality test against
			// ''.
			if (tableSchema != null)
				criteriaString += " and tabs.owner = '" + PrepareSQLStr(tableSchema) + "'\r\n ";
			if (tableName != null)
				criteriaString += " and tabs.tabname = '" + PrepareSQLStr(tableName) + "'\r\n ";
			if (columnName != null)
				criteriaString += " and col.colname = '" + PrepareSQLStr(columnName) + "'\r\n ";
			if (constraintName != null)
				criteriaString += " and constr.constrname = '" + PrepareSQLStr(constraintName) + "'\r\n ";

			string query = GetQueryFromResource(CONSTR_COL_INFO);

			// Reads the second query template from a literal resource name, unlike the first,
			// which uses a constant.
			string query2 = GetQueryFromResource("ConstraintColumnInfoQuery2");
			query += criteriaString;

			// Adds 16 more copies of the second template, each followed by its number 1 to 16 and
			// the same filter text. The filters therefore have to be valid SQL after every copy.
			for (int i = 1; i <= 16; i++)
				query = query + query2 + i + " \r\n " + criteriaString;
			return query;
		}

		public override string IsStorageExistsStatement(string storageName)
		{
			string[] parts = SplitStrorageName(storageName, '\"', '\"');
			// The table name is compared through UPPER on the stored side only, so the value
			// passed in must already be upper case to match.
			string criteria = "UPPER(tabname) = '" + PrepareSQLStr(parts[parts.Length - 1]) + "'";
			// An owner filter is added only when the name splits into at least two parts. For
			// example, "o"."t" filters on owner o and table t.
			if (parts.Length - 2 >= 0)
			{
				criteria += " and UPPER(owner)='" + PrepareSQLStr(parts[parts.Length - 2]) + "'";
			}
			return GetQueryFromResource(IS_STORAGE_EXISTS) + criteria;
		}

		protected override string BuildIntColumnType(CxColumn column)
		{
			return "integer";
		}

		protected override string BuildDecimalColumnType(CxColumn column)
		{
			// Precision and scale come straight from the column object and are not checked for
			// range.
			return "decimal(" + column.Precision + "," +
			column.Scale + ")";
		}

		protected override string BuildStringColumnType(CxColumn column)
		{
			return "varchar(" + column.Length + ")";
		}

		protected override string BuildDateTimeColumnType(CxColumn column)
		{
			// Date-time columns keep the time of day to the millisecond, as TypeMapper.xml maps them.
			return "datetime year to fraction(3)";
		}
	}

}
