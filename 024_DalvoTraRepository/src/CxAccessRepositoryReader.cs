/*
 * Reads the object rows for an Access database over OleDb. It reuses the base reader's condition
 * text and parameter builder, and differs only in writing TOP 1 before each COUNT subquery.
 * Parameters therefore keep the base order: application code first, then the parent or object id.
 */
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	public class CxAccessRepositoryReader : CxOleDbRepositoryReader
	{
		#region Constructors

		public CxAccessRepositoryReader(string connectionString) : base(connectionString)
		{
		}

		#endregion

		protected internal override DataTable ReadObjectsTable(string appCode, string parentObjectId, string objectId, bool loadAllChildren)
		{
			string readerSvrQry = 
				"SELECT o.*, c.Class_Name," + 
				"(SELECT TOP 1 COUNT(1)" +
				" FROM Objects o1" +
				" WHERE o1.Parent_Id = o.Object_Id) " +
				"AS Children_Count," + // количество дочерних объектов - ожидаемое для файлового репозитория
				"(SELECT TOP 1 COUNT(1) " +
				"FROM Objects o2, Classes c2 " +
				"WHERE o2.Parent_Id = o.Object_Id " +
				"AND o2.Class_Cd = c2.Class_Cd " +
				"AND c2.Is_Hidden = 'N') " +
				"AS Visible_Children_Count " + // количество видимых дочерних объектов - для табличного просмотра
				"FROM Objects o, Classes c " +
				"WHERE o.Class_Cd = c.Class_Cd " +
				"AND c.Application_Cd = ? " +
				"AND " + GetObjectCondition(appCode, parentObjectId, objectId);

			// The array must line up with the ? marks. Application_Cd comes first because the SQL
			// places it before the appended condition, and any id parameter follows.
			System.Data.OleDb.OleDbParameter[] pars = GetObjectConditionParams(appCode, parentObjectId, objectId);

			return GetQueryResult(readerSvrQry, pars);
		}

	}
}
