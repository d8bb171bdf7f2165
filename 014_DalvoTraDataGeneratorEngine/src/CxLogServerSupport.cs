/*
 * Reads and maintains a database log of generation sessions and their steps. Each method looks up
 * its SQL text by name in an embedded XML resource, inside the element named after the connected
 * server type. It runs that text on the lazily created connection and closes the connection
 * afterwards. Read methods copy the result schema into a fresh table and normalise each row. They
 * then append a computed status icon, status text, elapsed time and, for the session list, a mode
 * caption. Write methods run their statements in one transaction that is committed before the
 * connection is closed.
 */
namespace DalvoTra.DataGenerator.Engine
{
	using DalvoTra.DataGenerator.Entity;
	using DalvoTra.Data;
    using DalvoTra.Data.NetProvider;
    using DalvoTra.Utils;
	using System;
	using System.Xml;
	using System.Data;
	using System.Reflection;

public class CxLogServerSupport
{
    /// <summary>
    /// Status codes as stored in the log; rows are trimmed before matching, so a stored value must
    /// equal one of these exactly apart from surrounding spaces.
    /// </summary>
    public const string STATUS_ACTIVE = "ACTIVE";
    public const string STATUS_DONE = "DONE";
    public const string STATUS_FAILED = "FAILED";
    public const string STATUS_STOPPED = "STOPPED";
    public const string STATUS_KILLED = "KILLED";
    public const string STATUS_PAUSED = "PAUSED";
	
    /// <summary>
    /// Created on first use of the Connection property and kept for the lifetime of this object;
    /// the methods close it but reuse the same instance.
    /// </summary>
    private DalvoTra.Data.CxAbstractConnection m_Connection;
    private readonly string ConnectionString;

    protected Assembly m_Assembly;
    protected string m_QueriesFileName = "LogQueries.xml";
    protected string m_NodeName = "";
    /// <summary>
    /// Cached XML element holding the queries for the server type; it is set on the first
    /// successful lookup and reused after that.
    /// </summary>
    private XmlNode m_Node;
    private XmlDocument m_XmlDoc;

    /// <summary>
    /// Parallel tables: a code's position in m_StatusCode selects its caption in m_StatusText and
    /// its icon number in m_StatusIcoOrder, so all three arrays must keep the same length and
    /// order; FAILED sits at position 2, giving "Failed" and icon 2.
    /// </summary>
    protected static string[] m_StatusCode = new string[]{STATUS_ACTIVE, STATUS_DONE, STATUS_FAILED, STATUS_STOPPED, STATUS_KILLED, STATUS_PAUSED};
    protected static string[] m_StatusText = new string[]{"Active", "Success", "Failed", "Stopped", "Killed", "Paused"};
    protected static int[] m_StatusIcoOrder = new int[]{0, 1, 2, 3, 4, 5};
    
    public CxLogServerSupport(string LogConnectionString)
    {
        ConnectionString = LogConnectionString;
    }
    private CxLogServerSupport() {
    }

    public DalvoTra.Data.CxAbstractConnection Connection
    {
        get
        {
			// Built once from the stored connection string; later reads return the same object,
			// even after a method has closed it.
			if(m_Connection==null)
			{
                m_Connection=CxConnectionImplDesc.CreateByConnectionString(ConnectionString);
			}
            return m_Connection;
        }
    }
    
    protected string GetService()
    {
        return Connection.Server.ServerType;
    }

    protected string GetQueryFromResource(string queryName)
    {
        m_Assembly = Assembly.GetExecutingAssembly();
        m_NodeName = GetService();

        // The resource is parsed only while no element has been found; if the server type's
        // element is missing, m_Node stays null and the next call loads and searches again.
        if (m_Node == null)
        {
            m_XmlDoc = new XmlDocument();
            m_XmlDoc.Load(CxUtils.LoadStreamFromResource(m_Assembly, m_QueriesFileName));

            // The XmlNodeList indexer yields null when no element has the server-type name, which
            // is answered below with an empty query.
            m_Node = m_XmlDoc.GetElementsByTagName(m_NodeName)[0];
            if (m_Node == null)
                return "";
        }
        
        // Each query is an attribute of the server-type element named by queryName; a missing
        // attribute gives an empty string rather than an exception.
        if (m_Node.Attributes.GetNamedItem(queryName) != null)
            return m_Node.Attributes.GetNamedItem(queryName).Value;
        
        return "";
    }

    /// <summary>
    /// Loads one session by id and returns the query's own columns plus STATUSICON, STATUSTEXT and
    /// DURATION, or null when the script returns no table.
    /// </summary>
    public virtual DataTable GetSessionDetail(string sessionId)
    {
        string query = GetQueryFromResource("SessionDetail");
        CxAbstractNetConnection cn = (CxAbstractNetConnection)Connection;

        DataTable dt, temp;
        CxParam sessionIdParam;

        try
        {
            sessionIdParam = new CxParam("SID", DbType.String, sessionId);
            temp = cn.ExecuteScript(query, -1, sessionIdParam);

            if (temp == null)
                return null;

            // Only names and types are copied, so the new table starts without rows or constraints
            // and can take the extra computed columns.
            DataColumn[] cols = new DataColumn[temp.Columns.Count];

            for (int i = 0; i < cols.Length; i++)
                cols[i] = new DataColumn(temp.Columns[i].ColumnName, temp.Columns[i].DataType);

            dt = new DataTable();
            dt.Columns.AddRange(cols);

            DataColumn col = new DataColumn("STATUSICON", typeof(int));
            col.Caption = " ";
            dt.Columns.Add(col);

            col = new DataColumn("STATUSTEXT", typeof(string));
            col.Caption = "Status";
            dt.Columns.Add(col);

            col = new DataColumn("DURATION", typeof(TimeSpan));
            col.Caption = "Elapsed Time";
            dt.Columns.Add(col);

            foreach (DataRow dr in temp.Rows)
            {
                // Normalised before import, so ImportRow carries the trimmed STATUS and corrected
                // TOTALROWS into the new row.
                CorrectRow(dr);
                dt.ImportRow(dr);

                // ImportRow appends at the end, so the last row is the one just copied; the added
                // columns start empty and are filled here.
                DataRow newRow = dt.Rows[dt.Rows.Count - 1];
                newRow["STATUSICON"] = GetStatusIcon(dr["STATUS"].ToString());
                newRow["STATUSTEXT"] = GetStatusText(dr["STATUS"].ToString());
                // DURATION is left null unless both STARTTIME and STOPTIME hold values.
                if (!CxUtils.IsNull(dr["STARTTIME"]) && !CxUtils.IsNull(dr["STOPTIME"]))
                {
                    newRow["DURATION"] = GetElapsedTime((DateTime)dr["STARTTIME"], (DateTime)dr["STOPTIME"]);
                }
            }
        }
        finally
        {
            // The connection is closed whether the script succeeded or threw, and only if it is
            // still open.
            if (cn.IsOpened)
                cn.Close();
        }
        return dt;
    }

    /// <summary>
    /// Runs the named query with the session id and with both ACTIVE and PAUSED as status
    /// parameters, returning its table unchanged.
    /// </summary>
    public virtual DataTable IsSessionRunningFromAnotherProcess(string sessionId)
    {
        string query = GetQueryFromResource("IsSessionRunningFromAnotherProcess");
        
        CxParam sessionIdParam = new CxParam("SID", DbType.String, sessionId);
        CxParam statusParam = new CxParam("ST0", DbType.String, STATUS_ACTIVE);
        CxParam statusParam1 = new CxParam("ST1", DbType.String, STATUS_PAUSED);
        CxAbstractNetConnection cn = (CxAbstractNetConnection)Connection;

        DataTable dt;
        
        try
        {
            dt = cn.ExecuteScript(query, -1, sessionIdParam, statusParam, statusParam1);

        }
        finally
        {
            if (cn.IsOpened)
                cn.Close();
        }
        return dt;
    }

    /// <summary>
    /// Lists sessions, optionally filtered by a start-time cut-off of nDays and by one status code;
    /// lastSessionCount goes to the script as its count argument.
    /// </summary>
    public virtual DataTable GetSessions(int nDays, string statusCode, int lastSessionCount)
    {
		// Conditions are joined with AND and prefixed by WHERE only when at least one applies:
		// nDays 3 with status DONE gives "WHERE <start condition> AND <status condition>", and
		// neither gives an empty clause.
		string whereClause = ""; 
        if (nDays > 0)
        {
            whereClause = GetQueryFromResource("GetSessionsStartTimeCondition");
		}
        if (CxUtils.NotEmpty(statusCode))
        {
			whereClause += (CxUtils.NotEmpty(whereClause)?" AND ":"") + GetQueryFromResource("GetSessionsStatusCondition");
		}
        if (CxUtils.NotEmpty(whereClause))
			whereClause = "WHERE "+whereClause;
			
		// The fragments are joined with no separator, so the resource texts must carry their own
		// spacing.
		string queryText = GetQueryFromResource("GetSessions")+whereClause+GetQueryFromResource("GetSessionsOrderBy");
		
        // An unused filter leaves its parameter null, and that null is still passed to
        // ExecuteScript.
        CxParam param0 = null;
        CxParam param1 = null;
        if (nDays > 0)
        {
			// The cut-off is midnight of the earliest included day: nDays 1 gives today, nDays 7
			// gives six days before today.
			param0 = new CxParam("STTime", DbType.DateTime, DateTime.Today.AddDays(-nDays+1));
        }
        if (CxUtils.NotEmpty(statusCode))
        {
			param1 = new CxParam("STat", DbType.String, statusCode);
        }

        CxAbstractNetConnection cn = (CxAbstractNetConnection)Connection;

        DataTable temp, dt;
        
        try
        {
            // A count of 0 is replaced by -1, the same value the other queries pass.
            temp = cn.ExecuteScript(queryText, lastSessionCount==0?-1:lastSessionCount, param0, param1);

            if (temp == null)
                return null;

            DataColumn[] cols = new DataColumn[temp.Columns.Count];
            for (int i = 0; i < cols.Length; i++)
                cols[i] = new DataColumn(temp.Columns[i].ColumnName,
                                         temp.Columns[i].DataType);

            dt = new DataTable();
            dt.Columns.AddRange(cols);

            DataColumn col = new DataColumn("STATUSICON", typeof(int));
            col.Caption = " ";
            dt.Columns.Add(col);

            col = new DataColumn("STATUSTEXT", typeof(string));
            col.Caption = "Status";
            dt.Columns.Add(col);

            col = new DataColumn("DURATION", typeof(TimeSpan));
            col.Caption = "Elapsed Time";
            dt.Columns.Add(col);

            col = new DataColumn("DEBUGMODETEXT", typeof(string));
            col.Caption = "Mode";
            dt.Columns.Add(col);

            foreach (DataRow dr in temp.Rows)
            {
                CorrectRow(dr);
                dt.ImportRow(dr);
                DataRow newRow = dt.Rows[dt.Rows.Count - 1];
                if (!CxUtils.IsNull(dr["STARTTIME"]) && !CxUtils.IsNull(dr["STOPTIME"]))
                {
                    newRow["DURATION"] = GetElapsedTime((DateTime)dr["STARTTIME"], (DateTime)dr["STOPTIME"]);
                }
                
                newRow["STATUSICON"] = GetStatusIcon(dr["STATUS"].ToString());
                newRow["STATUSTEXT"] = GetStatusText(dr["STATUS"].ToString());
                // DEBUGMODE is turned into a bool according to the server type before its caption
                // is looked up.
                newRow["DEBUGMODETEXT"] = CxDataGeneratorApplication.GetDebugModeCaption(GetboolValue(dr["DEBUGMODE"]));
            }
        }
        finally
        {
            if (cn.IsOpened)
                cn.Close();
        }
        return dt;
    }

    /// <summary>
    /// Returns the rows for one step, copied into a fresh table with the same columns.
    /// </summary>
    public virtual DataTable GetStepDetail(string stepId)
    {
        string query = GetQueryFromResource("GetStepDetail");
        CxAbstractNetConnection cn = (CxAbstractNetConnection)Connection;

        DataTable dt;
        CxParam param1 = new CxParam("STep1", DbType.String, stepId);

        DataTable temp;
        
        try
        {
            temp = cn.ExecuteScript(query, -1, param1);

            if (temp == null)
                return null;

            DataColumn[] cols = new DataColumn[temp.Columns.Count];
            for (int i = 0; i < cols.Length; i++)
                cols[i] = new DataColumn(temp.Columns[i].ColumnName,
                                         temp.Columns[i].DataType);

            dt = new DataTable();
            dt.Columns.AddRange(cols);

            // Requires the result to contain a TIMESTAMP column; otherwise the indexer returns
            // null and setting Caption throws.
            dt.Columns["TIMESTAMP"].Caption = "Time";
            foreach (DataRow dr in temp.Rows)
            {
                dt.ImportRow(dr);
            }
        }
        finally
        {
            if (cn.IsOpened)
                cn.Close();
        }

        return dt;
    }

    /// <summary>
    /// Sets status KILLED on the session and on the step records matched by the same id, in one
    /// transaction. sessionId must be a GUID string, or the Guid constructor throws FormatException
    /// before any update runs.
    /// </summary>
    public void MarkSessionAsKilled(string sessionId)
    {
        CxAbstractNetConnection cn = (CxAbstractNetConnection)Connection;
        cn.Transaction = cn.CreateTransaction();
        CxParam statusParam = new CxParam("Status", DbType.String, STATUS_KILLED);
        CxParam sessionParam = new CxParam("SessId", DbType.Guid, new Guid(sessionId));
        string sql = GetQueryFromResource("UpdateSessionStorage");
        // Both statements reuse the same two parameters.
        cn.ExecuteNonQuery(sql, statusParam, sessionParam);
        sql = GetQueryFromResource("UpdateStepStorage");
        cn.ExecuteNonQuery(sql, statusParam, sessionParam);
        cn.Transaction.Commit();
        cn.Close();
    }

    /// <summary>
    /// Runs the detail, step and session deletes in that order within one transaction, using a
    /// cut-off of today minus days; with days 30 the cut-off is midnight thirty days before today.
    /// </summary>
    public void ClearSessionLog(int days)
    {
        CxAbstractNetConnection cn = (CxAbstractNetConnection)Connection;
        cn.Transaction = cn.CreateTransaction();
        CxParam dateParam = new CxParam("DelDate", DbType.DateTime, DateTime.Today.AddDays(-days));
        string sql = GetQueryFromResource("DeleteLogDetails");
        cn.ExecuteNonQuery(sql, dateParam);
        sql = GetQueryFromResource("DeleteLogStep");
        cn.ExecuteNonQuery(sql, dateParam);
        sql = GetQueryFromResource("DeleteLogSession");
        cn.ExecuteNonQuery(sql, dateParam);
        cn.Transaction.Commit();
        cn.Close();
        
        Stop();

    }

    /// <summary>
    /// Trims STATUS so it matches the constants, and raises TOTALROWS to GENERATEDROWS when the
    /// status is DONE or more rows were generated than the total; null counts are taken as 0. DONE
    /// with 80 of 100 sets TOTALROWS to 80, and ACTIVE with 120 of 100 sets it to 120.
    /// </summary>
    private static void CorrectRow(DataRow row)
    {
        row["STATUS"] = row["STATUS"].ToString().Trim();
        int generatedRows = 0;
        int totalRows = 0;
		
		if(row["GENERATEDROWS"] is System.DBNull == false)
            generatedRows = Convert.ToInt32(row["GENERATEDROWS"]);
        if(row["TOTALROWS"] is System.DBNull == false)
            totalRows = Convert.ToInt32(row["TOTALROWS"]);
            
			
        if (row["STATUS"].ToString() == STATUS_DONE || generatedRows  > totalRows)
            row["TOTALROWS"] = generatedRows;
    }

    /// <summary>
    /// Negative when end precedes start.
    /// </summary>
    protected static TimeSpan GetElapsedTime(DateTime start, DateTime end)
    {
        return (end-start);
    }

    /// <summary>
    /// Unknown or untrimmed codes get icon 2, the same icon as FAILED.
    /// </summary>
    public static int GetStatusIcon(string statusCode)
    {
        int index = Array.IndexOf(m_StatusCode, statusCode);
        if (index < 0)
            return 2;
        return m_StatusIcoOrder[index];
    }

    /// <summary>
    /// Codes not found in m_StatusCode give "Unknown".
    /// </summary>
    public static string GetStatusText(string statusCode)
    {
        int index = Array.IndexOf(m_StatusCode, statusCode);
        if (index < 0)
            return "Unknown";
        return m_StatusText[index];
    }

    /// <summary>
    /// For server type ORACLE9 the value is read as text, and anything other than "N" counts as
    /// true; for other servers it must already be a boxed bool, or the cast throws.
    /// </summary>
    private bool GetboolValue(object value)
    {
        if (GetService() == "ORACLE9")
        {
            return !(value.ToString() == "N");
        }
        else
            return (bool)value;
    }
    
    public void Stop()
    {
    }

}
}
