/*
 * Implements the repository reader over OleDb: metadata reads, object tree reads, and inserts,
 * updates and deletes of rows. All SQL uses positional ? marks, and CreateOleDbParameter builds
 * the matching parameters in the same order. The generic record writers take column names from the
 * DataRow's table, optionally filtered by an included list. The Objects and Object_References
 * overrides pass through them using key field lists held by the base class. The object reads share
 * GetObjectCondition and GetObjectConditionParams, which must pick the same branch so that
 * placeholders and parameters match.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Collections;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	public class CxOleDbRepositoryReader : CxAbstractRepositoryReader
	{

		public CxOleDbRepositoryReader()
		{
		}

		#region Constructors
		public CxOleDbRepositoryReader(string connectionString)
			: base(connectionString)
		{
		}
		#endregion

		#region Support Methods
		/// <summary>
		/// For {"A","B"} this yields "A = ? AND B = ?". An empty array yields an empty string.
		/// </summary>
		protected string GetWhereCondition(string[] fieldArray)
		{
			string wh = "";
			for (int i=0; i<fieldArray.Length; i++)
				wh += (wh.Length > 0 ? " AND " : "") + fieldArray[i] + " = ?";
			return wh;
		}

		/// <summary>
		/// Names keep the table's column order, not the order of includedFields, and the generated
		/// placeholders follow that order. A null includedFields keeps every column.
		/// </summary>
		protected ArrayList GetIncludedList(DataRow row, string[] includedFields)
		{
			ArrayList fieldList = new ArrayList();
			// находим имена столбцов
			foreach (DataColumn col in row.Table.Columns)
				if (includedFields == null || Array.IndexOf(includedFields, col.ColumnName) >= 0)
					fieldList.Add(col.ColumnName);
			return fieldList;
		}

		/// <summary>
		/// Ids are treated as Guid values whenever m_Connection is set.
		/// </summary>
		protected bool GetIsGuidUsedAsId()
		{
			return m_Connection != null;
		}

		protected OleDbParameter CreateOleDbParameter(string paramName, object paramValue)
		{
			// A non-empty id value that is not already a Guid is parsed from its string form. A
			// string that cannot be parsed makes the Guid constructor throw FormatException.
			if (GetIsIdField(paramName) && GetIsGuidUsedAsId() && CxUtils.NotEmpty(paramValue) && !(paramValue is Guid))
			{
				paramValue = new Guid(CxUtils.ToString(paramValue));
			}

			OleDbParameter par = new OleDbParameter();
			par.ParameterName = paramName;
			// Property_Values is always bound as LongVarBinary. This check comes before the null
			// test, so a null value still gets that type.
			if (paramName == "Property_Values")
			{
				par.OleDbType = OleDbType.LongVarBinary;
			}
			else if (paramValue != null)
			{
				Type valueType = paramValue.GetType();
				if (CxUtils.IsInteger(valueType))
					par.OleDbType = OleDbType.Integer;
				else if (CxUtils.IsNumber(valueType))
					par.OleDbType = OleDbType.Decimal;
				else if (CxUtils.IsDateTime(valueType))
					par.OleDbType = OleDbType.Date;
				else if (CxUtils.IsGuid(valueType))
					par.OleDbType = OleDbType.Guid;
			}
			par.Value = paramValue;
			return par;
		}
		#endregion

		#region Insert/update/delete operations
		/// <summary>
		/// With columns Object_Id and Object_Name the SQL is "INSERT INTO Objects (Object_Id,
		/// Object_Name) VALUES (?, ?)", with parameters in the same order. The method returns
		/// ExecCommand's result.
		/// </summary>
		protected int InsertRecord(string tableName, DataRow row, string[] includedFields)
		{
			ArrayList fieldList = GetIncludedList(row, includedFields);

			// составляем список имен столбцов к вставке
			// формируем знаки ?
			// формируем массив значений
			string listNames = "", listValue = "";
			string colName;
			OleDbParameter[] pars = new OleDbParameter[fieldList.Count];
			int i;
			for (i=0; i<fieldList.Count; i++)
			{
				colName = (string) fieldList[i];

				listNames += (listNames.Length > 0 ? ", " : "") + colName;
				listValue += (listValue.Length > 0 ? ", " : "") + "?";
				pars[i] = CreateOleDbParameter(colName, row[colName]);
			}

			// конструируем SQL
			return ExecCommand(
				"INSERT INTO " + tableName +
				" (" + listNames +
				") VALUES (" + listValue + ")",
				pars);
		}

		protected int InsertRecord(string tableName, DataRow row)
		{
			return InsertRecord(tableName, row, null);
		}

		protected int UpdateRecord(string tableName, DataRow row, string[] pkFields, string[] includedFields)
		{
			ArrayList fieldList = GetIncludedList(row, includedFields);

			string setStat = "";
			string colName;
			// Every key field must also be an included column. The array has one slot per included
			// column: the SET values fill it from the front and the keys fill the last
			// pkFields.Length slots, matching the SET-then-WHERE order. For columns A, B and Id
			// with key Id, the SQL is "UPDATE T SET A = ?, B = ? WHERE Id = ?" with parameters [A,
			// B, Id].
			OleDbParameter[] pars = new OleDbParameter[fieldList.Count];
			int inx = 0;
			int i;
			for (i=0; i<fieldList.Count; i++)
			{
				colName = (string) fieldList[i];
				if (Array.IndexOf(pkFields, colName) < 0)
				{
					setStat += (setStat.Length > 0 ? ", " : "") + colName + " = ?";
					pars[inx] = CreateOleDbParameter(colName, row[colName]);
					inx++;
				}
			}

			for (i=0; i<pkFields.Length; i++)
			{
				pars[pars.Length - pkFields.Length + i] = CreateOleDbParameter(pkFields[i], row[pkFields[i]]);
			}

			string condStat = GetWhereCondition(pkFields);

			// конструируем SQL
			return ExecCommand(
				"UPDATE " + tableName +
				" SET " + setStat +
				" WHERE " + condStat,
				pars);
		}

		protected int UpdateRecord(string tableName, DataRow row, string[] pkFields)
		{
			return UpdateRecord(tableName, row, pkFields, null);
		}

		protected int DeleteRecord(string tableName, DataRow row, string[] pkFields)
		{
			// Only the key columns are bound, one parameter per key, in the order
			// GetWhereCondition writes them.
			OleDbParameter[] pars = new OleDbParameter[pkFields.Length];
			for (int i=0; i<pkFields.Length; i++)
			{
				pars[i] = CreateOleDbParameter(pkFields[i], row[pkFields[i]]);
			}

			return ExecCommand(
				"DELETE FROM " + tableName +
				" WHERE " + GetWhereCondition(pkFields),
				pars);
		}

		/// <summary>
		/// Reference writes are limited to the columns in m_ObjRefAllFields. Object writes below
		/// use every column of the row.
		/// </summary>
		protected internal override int InsertReferenceRecord(DataRow row)
		{
			return InsertRecord("Object_References", row, m_ObjRefAllFields);
		}

		protected internal override int UpdateReferenceRecord(DataRow row)
		{
			return UpdateRecord("Object_References", row, m_ObjRefPkFields, m_ObjRefAllFields);
		}

		protected internal override int DeleteReferenceRecord(DataRow row)
		{
			return DeleteRecord("Object_References", row, m_ObjRefPkFields);
		}

		protected internal override int InsertObjectRecord(DataRow row)
		{
			return InsertRecord("Objects", row);
		}

		protected internal override int UpdateObjectRecord(DataRow row)
		{
			return UpdateRecord("Objects", row, m_ObjectPkFields);
		}

		protected internal override int DeleteObjectRecord(DataRow row)
		{
			return DeleteRecord("Objects", row, m_ObjectPkFields);
		}

		protected internal override void UpdateObjectModificationDate(string id, DateTime date)
		{
			string sql = "UPDATE Objects SET Modification_Date = ? WHERE Object_Id = ?";
			// The date comes first and the id second, matching the two ? marks in the SQL.
			OleDbParameter[] pars = new OleDbParameter[2];
			pars[0] = CreateOleDbParameter("Modification_Date", date);
			pars[1] = CreateOleDbParameter("Object_Id", id);
			ExecCommand(sql, pars);
		}

		protected internal override void DeleteObjectLocks(string objectId)
		{
			string sql = "DELETE FROM Object_Locks WHERE Object_Id = ?";
			OleDbParameter[] pars = new OleDbParameter[1];
			pars[0] = CreateOleDbParameter("Object_Id", objectId);
			ExecCommand(sql, pars);
		}

		#endregion

		#region Metadata reading
		/// <summary>
		/// Application_Cd and Is_Hidden exist in both tables, as the join and ReadApplicationsTable
		/// show. They are aliased ahead of c.* and a.* so that they have one clear name, and
		/// CxClassDesc.Init reads both.
		/// </summary>
		protected internal override DataTable ReadClassesTable()
		{
			return GetQueryResult(
				"SELECT a.Application_Cd AS Application_Cd, " +
				"       c.Is_Hidden AS Is_Hidden, " +
				"       c.*, a.* " +
				"  FROM Classes c, Applications a " +
				" WHERE c.Application_Cd = a.Application_Cd");
		}

		protected internal override DataTable ReadClassInheritanceTable()
		{
			// Rows are grouped by class and, within each class, ordered by Ancestor_Sqk.
			return GetQueryResult(
				"SELECT ci.* " +
				"  FROM Class_Inheritance ci " +
				" ORDER BY ci.Class_Cd, ci.Ancestor_Sqk");
		}

		protected internal override DataTable ReadPropertiesTable()
		{
			// Property_Class_Cd is aliased first so the join column has one clear name before the
			// p.* and pc.* columns.
			return GetQueryResult(
				"SELECT pc.Property_Class_Cd AS Property_Class_Cd, " +
				"       p.*, pc.* " +
				"  FROM Properties p, Property_Classes pc " +
				" WHERE p.Property_Class_Cd = pc.Property_Class_Cd");
		}

		protected internal override DataTable ReadLookupLocationTable()
		{
			return GetQueryResult(
				"SELECT l.* " +
				"  FROM Lookup_Locations l");
		}

		protected internal override DataTable ReadActionsTable()
		{
			return GetQueryResult(
				"SELECT ag.Action_Group_Cd AS Action_Group_Cd, " +
				"       a.*, ag.* " +
				"  FROM Actions a, Action_Groups ag " +
				" WHERE a.Action_Group_Cd = ag.Action_Group_Cd " +
				" ORDER BY a.Action_Cd");
		}

		protected internal override DataTable ReadClassActionsTable()
		{
			return GetQueryResult(
				"SELECT a.Action_Cd AS Action_Cd, " +
				"       ag.Action_Group_Cd AS Action_Group_Cd, " +
				"       a.*, ca.*, ag.* " +
				"  FROM Actions a, Class_Actions ca, Action_Groups ag " +
				" WHERE a.Action_Cd = ca.Action_Cd " +
				"   AND a.Action_Group_Cd = ag.Action_Group_Cd");
		}

		protected internal override DataTable ReadApplicationActionsTable()
		{
			return GetQueryResult(
				"SELECT a.Action_Cd AS Action_Cd, " +
				"       ag.Action_Group_Cd AS Action_Group_Cd, " +
				"       a.*, aa.*, ag.* " +
				"  FROM Actions a, Application_Actions aa, Action_Groups ag " +
				" WHERE a.Action_Cd = aa.Action_Cd " +
				"   AND a.Action_Group_Cd = ag.Action_Group_Cd");
		}

		protected internal override DataTable ReadApplicationsTable()
		{
			return GetQueryResult(
				"SELECT a.* " +
				"  FROM Applications a " +
				" WHERE a.Is_Hidden = 'N' " +
				" ORDER BY a.Application_Cd");
		}

		protected internal override DataTable ReadConsoleAttrTable(string consoleCd)
		{
			string sql =
				"SELECT ca.* " +
				"  FROM Gui_Console_Attrs ca " +
				" WHERE ca.Gui_Console_Cd = ? " +
				" ORDER BY ca.Gui_Console_Attr_Cd";
			OleDbParameter[] pars = new OleDbParameter[1];
			pars[0] = CreateOleDbParameter("Gui_Console_Cd", consoleCd);
			return GetQueryResult(sql, pars);
		}

		protected internal override DataTable ReadConsoleAttrValuesTable(string consoleCd)
		{
			string sql =
				"SELECT av.* " +
				"  FROM Gui_Console_Attr_Values av " +
				" WHERE av.Gui_Console_Cd = ?";
			OleDbParameter[] pars = new OleDbParameter[1];
			pars[0] = CreateOleDbParameter("Gui_Console_Cd", consoleCd);
			return GetQueryResult(sql, pars);
		}

		protected internal override DataTable ReadDomainsTable()
		{
			return GetQueryResult(
				"SELECT d.* " +
				"  FROM Domain_Values d " +
				" ORDER BY d.Domain_Cd, d.Domain_Value_Sqk, d.Domain_Value_Name");
		}
		#endregion

		#region Objects reading
		/// <summary>
		/// A parent id takes precedence over an object id. When both are empty, the condition
		/// selects root objects, those with a null Parent_Id.
		/// </summary>
		protected string GetObjectCondition(string appCode, string parentObjectId, string objectId)
		{
			if (!CxUtils.IsEmpty(parentObjectId))
				return "o.Parent_Id = ?";
			if (!CxUtils.IsEmpty(objectId))
				return "o.Object_Id = ?";
			return "o.Parent_Id IS NULL";
		}

		/// <summary>
		/// This must follow GetObjectCondition's branch order. Application_Cd is always first
		/// because the caller's SQL has "c.Application_Cd = ?" ahead of the appended condition.
		/// </summary>
		protected OleDbParameter[] GetObjectConditionParams(string appCode, string parentObjectId, string objectId)
		{
			OleDbParameter[] pars;
			if (!CxUtils.IsEmpty(parentObjectId))
			{
				pars = new OleDbParameter[2];
				pars[0] = CreateOleDbParameter("Application_Cd", appCode);
				pars[1] = CreateOleDbParameter("Parent_Id", parentObjectId);
			}
			else if (!CxUtils.IsEmpty(objectId))
			{
				pars = new OleDbParameter[2];
				pars[0] = CreateOleDbParameter("Application_Cd", appCode);
				pars[1] = CreateOleDbParameter("Object_Id", objectId);
			}
			else
			{
				pars = new OleDbParameter[1];
				pars[0] = CreateOleDbParameter("Application_Cd", appCode);
			}
			return pars;
		}

		protected internal override DataTable ReadObjectsTable(string appCode, string parentObjectId, string objectId, bool loadAllChildren)
		{
			// Children_Count counts all direct children. Visible_Children_Count counts only those
			// whose class has Is_Hidden = 'N'.
			string sql =
				"SELECT o.*, c.Class_Name, " +
				"       (SELECT COUNT(1) " +
				"          FROM Objects o1 " +
				"         WHERE o1.Parent_Id = o.Object_Id) " +
				"       AS Children_Count, " +
				"       (SELECT COUNT(1) " +
				"          FROM Objects o2, Classes c2 " +
				"         WHERE o2.Parent_Id = o.Object_Id " +
				"           AND o2.Class_Cd = c2.Class_Cd " +
				"           AND c2.Is_Hidden = 'N') " +
				"       AS Visible_Children_Count " +
				"  FROM Objects o, Classes c " +
				" WHERE o.Class_Cd = c.Class_Cd " +
				"   AND c.Application_Cd = ? " +
				"   AND " + GetObjectCondition(appCode, parentObjectId, objectId);

			OleDbParameter[] pars = GetObjectConditionParams(appCode, parentObjectId, objectId);

			return GetQueryResult(sql, pars);
		}

		/// <summary>
		/// The method walks Parent_Id links upward from id, then adds the application code, then
		/// reverses the list. For object C under B under root A in application APP, the list builds
		/// as [C, B, A, APP] and is returned as [APP, A, B, C]. An unknown id gives [id] alone.
		/// </summary>
		protected internal override string[] GetObjectPath(string id)
		{
			ArrayList path = new ArrayList();
			path.Add(id);
			string currentId = id;
			DataTable table;

			while (true)
			{
				string parentSql =
					"SELECT Parent_Id " +
					"  FROM Objects " +
					" WHERE Object_Id = ?";
				OleDbParameter[] parentPars = new OleDbParameter[1];
				parentPars[0] = CreateOleDbParameter("Object_Id", currentId);
				table = GetQueryResult(parentSql, parentPars);
				try
				{
					// The walk stops when the current id has no row or its parent is empty.
					if (table.Rows.Count > 0)
					{
						currentId = table.Rows[0]["Parent_Id"].ToString();
						if (CxUtils.IsEmpty(currentId))
							break;
						path.Add(currentId);
					}
					else
						break;
				}
				finally
				{
					table.Dispose();
				}
			}

			string appSql =
				"SELECT c.Application_Cd " +
				"  FROM Classes c, Objects o " +
				" WHERE o.Class_Cd = c.Class_Cd " +
				"   AND o.Object_Id = ?";
			OleDbParameter[] appPars = new OleDbParameter[1];
			appPars[0] = CreateOleDbParameter("Object_Id", id);
			table = GetQueryResult(appSql, appPars);
			try
			{
				if (table.Rows.Count > 0)
					path.Add(table.Rows[0]["Application_Cd"].ToString());
			}
			finally
			{
				table.Dispose();
			}

			if (path.Count > 0)
			{
				string[] result = new string[path.Count];
				for (int i=0; i<path.Count; i++)
					result[path.Count - i - 1] = path[i].ToString();
				return result;
			}
			return null;
		}

		/// <summary>
		/// The method returns the names of the direct children of id, or an empty list when it has
		/// none.
		/// </summary>
		public override IList GetUsedObjectsNames(string id)
		{
			ArrayList names = new ArrayList();
			string sql =
				"SELECT Object_Name " +
				"  FROM Objects " +
				" WHERE Parent_Id = ?";
			OleDbParameter[] pars = new OleDbParameter[1];
			pars[0] = CreateOleDbParameter("Parent_Id", id);
			DataTable table = GetQueryResult(sql, pars);
			foreach (DataRow row in table.Rows)
				names.Add(row["Object_Name"].ToString());
			table.Dispose();
			return names;
		}

		/// <summary>
		/// When no object references id, the result is null rather than an empty array.
		/// </summary>
		protected internal override string[] FindReferences(string id)
		{
			string[] result = null;
			string sql =
				"SELECT DISTINCT Object_Id " +
				"  FROM Object_References " +
				" WHERE Ref_Object_Id = ?";
			OleDbParameter[] pars = new OleDbParameter[1];
			pars[0] = CreateOleDbParameter("Object_Id", id);
			DataTable table = GetQueryResult(sql, pars);
			try
			{
				if (table.Rows.Count > 0)
				{
					result = new string[table.Rows.Count];
					for (int i=0; i<table.Rows.Count; i++)
						result[i] = table.Rows[i]["Object_Id"].ToString();
				}
			}
			finally
			{
				table.Dispose();
			}
			return result;
		}

		/// <summary>
		/// The method reads every reference ordered by Ref_Object_Id and keeps the pairs whose
		/// referenced id, in string form, is a key of objects. Both result columns are typed Guid,
		/// so stored values must convert to Guid. The values array is reused because each Rows.Add
		/// creates a new row from it. The reader is closed even when reading throws.
		/// </summary>
		protected internal override DataTable FindReferencesAll(IDictionary objects)
		{
			IDataReader reader = null;
			DataTable result = new DataTable();
			result.Columns.Add("RefObjectId", typeof(Guid));
			result.Columns.Add("ObjectId", typeof(Guid));
			try
			{
				reader = GetQueryResultReader(
					"SELECT DISTINCT Ref_Object_Id,Object_Id " +
					"  FROM Object_References " +
					" ORDER BY Ref_Object_Id ",
					null);
				object[] values = new object[2];
				while (reader.Read())
				{
					if (objects.Contains(reader[0].ToString()))
					{
						reader.GetValues(values);
						result.Rows.Add(values);
					}
				}
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
			return result;
		}
		#endregion

	}
}
