/*
 * Session record that adds affected-row, total-row and debug-mode values to CxSessionData.
 * FillDbClassInfo registers how its members map onto the columns of the __SESSION storage, with
 * SessionId as the primary key. The mapping is stored in the shared CxDbSupport map under the
 * type's full name.
 */
using DalvoTra.Utils;
using System;
using DalvoTra.Data;

namespace DalvoTra.DataGenerator.Engine
{
    [Serializable]
    public class CxDGSessionData : CxSessionData
    {
        private int m_AffectedRows;
        private int m_TotalRows;
        private bool m_DebugMode;

        public static void FillDbClassInfo()
        {
            // Returns early when the type is already registered, so repeated calls do not add the
            // mapping a second time.
            if ( DalvoTra.DataGenerator.Engine.Common.CxDbSupport.DbClassInfoMap.Contains(typeof(CxDGSessionData).ToString()) )
                return;
            DalvoTra.DataGenerator.Engine.Common.CxClassDbInfo dbInfo = new DalvoTra.DataGenerator.Engine.Common.CxClassDbInfo("__SESSION");
            dbInfo.PropertyColMap.Add("SessionId", "SESSIONID");
            // Keys name private fields such as m_Status and m_AffectedRows as well as properties.
            // The column names match the __SESSION columns that CxLogDbSupport creates, so a
            // rename must be made in both places.
            dbInfo.PropertyColMap.Add("m_Status", "STATUS");
            dbInfo.PropertyColMap.Add("StartTime", "STARTTIME");
            dbInfo.PropertyColMap.Add("StopTime", "STOPTIME");
            dbInfo.PropertyColMap.Add("ProjectId", "PROJECTID");
            dbInfo.PropertyColMap.Add("Name", "SESSIONNAME");
            dbInfo.PropertyColMap.Add("m_AffectedRows", "AFFECTEDROWS");
            dbInfo.PropertyColMap.Add("m_TotalRows", "TOTALROWS");
            dbInfo.PropertyColMap.Add("m_DebugMode", "DEBUGMODE");
            dbInfo.PkPropertyColMap.Add("SessionId", "SESSIONID");
            DalvoTra.DataGenerator.Engine.Common.CxDbSupport.DbClassInfoMap.Add(typeof(CxDGSessionData).ToString(), dbInfo);
        }

        public int AffectedRows { get { return m_AffectedRows; } set { m_AffectedRows = value; } }

        public int TotalRows { get { return m_TotalRows; } set { m_TotalRows = value; } }

        public bool DebugMode { get { return m_DebugMode; } set { m_DebugMode = value; } }

        public CxDGSessionData(CxSession realSession) : base(realSession)
        {
        }
    }
}
