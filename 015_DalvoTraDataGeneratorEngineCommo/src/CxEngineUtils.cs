/*
 * Static helpers for the engine: reserved column names, name cleaning, line arithmetic on text,
 * thread-state checks, naming of the result tables built around a match id, and conversion between
 * the engine's and the utility library's connection-type enums. The table-name methods all go
 * through MatchClassName and CleanName, so after their fixed prefix they contain only letters,
 * digits and underscores.
 */
using System;
using System.Threading;

namespace DalvoTra.DataGenerator.Engine.Common
{
    public  class CxEngineUtils
    {
        /// <summary>
        /// Both prefixes share the value used at the start of every reserved column name below.
        /// </summary>
        public const String WIZARD_PRECALC_COLUMN_PREFIX = "SM__";
        public  const String WIZARD_PR_REC_COLUMN_PREFIX = "SM__";
        public const String RS_AUTO_GROUP_COLUMN_NAME = "SM__GROUP_ID";
        public const String RS_AUTO_PRIMARY_COLUMN_NAME = "SM__IS_PRIMARY";

        public const String RS_MANUAL_GROUP_COLUMN_NAME = "SM__USER_GROUP_ID";
        public const String RS_MANUAL_PRIMARY_COLUMN_NAME = "SM__USER_IS_PRIMARY";

        /// <summary>
        /// Prefixes 's', swaps dashes for underscores and removes spaces, e.g. 'ab-12 cd' becomes
        /// 'sab_12cd'.
        /// </summary>
        public static String MakeNameFromGuid(String guid)
        {
            String s = "s" + guid.Replace("-", "_");
            s = s.Replace(" ", "");
            return s;
        }
        /// <summary>
        /// For lnNum of 1 or more, returns the index of the first character after the lnNum-th
        /// newline, or -1 when the string has fewer newlines. For example, with 'ab', a newline,
        /// then 'cd' and lnNum 1, the newline at index 2 gives 3, the index of 'c'. If that newline
        /// is the last character, the result equals the string length.
        /// </summary>
        public static Int32 LineIndex(String str, Int32 lnNum)
        {
            Int32 lnCnt = 0;
            Int32 pos = 0;
            for (Int32 i = 0; i < str.Length; i++)
            {
                Char c = str[i];
                if (c == '\n')
                    lnCnt++;
                if (lnCnt == lnNum)
                    return pos+1;
                pos++;
            }
            return -1;
        }
        /// <summary>
        /// Counts newlines plus one, so an empty string has one line and a trailing newline adds an
        /// empty last line.
        /// </summary>
        public static Int32 LineCount(String str)
        {
            Int32 cnt = 1;
            foreach (Char c in str)
            {
                if (c == '\n')
                    cnt++;
            }
            return cnt;
        }

        /// <summary>
        /// Keeps letters, digits, underscores and spaces and drops everything else, e.g. 'a-b c!'
        /// becomes 'ab c'. The buffer is sized to the input because the result can only shrink.
        /// </summary>
        public static String CleanObjectName(String val)
        {
            Char[] c = new Char[val.Length];
            Int32 cnter = 0;
            Int32 i;
            for (i = 0; i != val.Length; i++)
            {
                Char ch = val[i];
                if (Char.IsDigit(ch) || Char.IsLetter(ch) || ch == '_' || ch == ' ')
                {
                    c[cnter] = ch;
                    cnter++;
                }
            }
            String res = new String(c, 0, cnter);
            return res;
        }
        /// <summary>
        /// True only when the name already consists of allowed characters, since any removal makes
        /// the cleaned string differ.
        /// </summary>
        public static Boolean CheckObjectName(String val)
        {
            String cln = CleanObjectName(val);
            if (cln == val)
                return true;
            else
                return false;
        }

        public static Boolean CanSuspend(Thread thread)
        {
            ThreadState state = thread.ThreadState;
            Boolean r1 = true;
            Boolean r2 = (ThreadState.WaitSleepJoin & state) == ThreadState.WaitSleepJoin;
            return r1 || r2;
        }
        /// <summary>
        /// True when the thread is suspended or a suspension has been requested, tested as bit
        /// flags of ThreadState.
        /// </summary>
        public static Boolean CanResume(Thread thread)
        {
            Boolean r1 = (ThreadState.Suspended & thread.ThreadState) == ThreadState.Suspended;
            Boolean r2 = (ThreadState.SuspendRequested & thread.ThreadState) == ThreadState.SuspendRequested;
            return r1 || r2;
        }
        public static Boolean CanAbort(Thread thread)
        {
            ThreadState state = thread.ThreadState;
            Boolean r1 = true;
            Boolean r2 = (ThreadState.WaitSleepJoin & state) == ThreadState.WaitSleepJoin;
            return r1 || r2;
        }
        /// <summary>
        /// True while the thread is blocked in a wait, sleep or join.
        /// </summary>
        public static Boolean IsSleeping(Thread thread)
        {
            Boolean r2 = (ThreadState.WaitSleepJoin & thread.ThreadState) == ThreadState.WaitSleepJoin;
            return r2;
        }

        /// <summary>
        /// Trims, then replaces every character other than a letter or digit with '_', including
        /// underscores and inner spaces, keeping the length, e.g. ' a-b c ' becomes 'a_b_c'.
        /// </summary>
        public static String CleanName(String val)
        {
            val = val.Trim();
            Char[] c = new Char[val.Length];
            Int32 cnter = 0;
            Int32 i;
            for (i = 0; i != val.Length; i++)
            {
                Char ch = val[i];
                if (Char.IsDigit(ch) || Char.IsLetter(ch))
                {
                    c[cnter] = ch;
                    cnter++;
                    continue;
                }
                c[cnter] = '_';
                cnter++;
            }
            String res = new String(c, 0, cnter);
            return res;
        }

        /// <summary>
        /// The result is 's' followed by CleanName(matchObjId), e.g. 'x1-2' gives 'sx1_2'.
        /// </summary>
        public static String MatchClassName(String projectObjId, String projectName,
                                                        String matchObjId, String matchName)
        {
            String res = "s";
            const Int32 MAX_CLASS_NAME_LEN = 86; 
            if (res.Length > MAX_CLASS_NAME_LEN)
                res = res.Substring(0, MAX_CLASS_NAME_LEN);
            res += CleanName(matchObjId);
            return res;

        }
        /// <summary>
        /// Each table-name method below prepends its own prefix to MatchClassName, e.g. matchObjId
        /// 'x1-2' gives 'MRS_sx1_2' here and 'TMP_ORS_sx1_2' from TmpORSTableName.
        /// </summary>
        public static String MRSTableName(String projectObjId, String projectName,
                                                String matchObjId, String matchName)
        {
            String res = "MRS_" + CxEngineUtils.MatchClassName(projectObjId,
                                projectName, matchObjId, matchName);
            return res;
        }

        public static String CRSTableName(String projectObjId, String projectName,
                                                String matchObjId, String matchName)
        {
            String res = "CRS_" + CxEngineUtils.MatchClassName(projectObjId,
                                projectName, matchObjId, matchName);
            return res;
        }
        public static String ORSTableName(String projectObjId, String projectName,
                                                String matchObjId, String matchName)
        {
            String res = "ORS_" + CxEngineUtils.MatchClassName(projectObjId,
                                projectName, matchObjId, matchName);
            return res;
        }
        public static String SmpMRSTableName(String projectObjId, String projectName,
                                                String matchObjId, String matchName)
        {
            String res = "SMP_MRS_" + CxEngineUtils.MatchClassName(projectObjId,
                                                        projectName, matchObjId, matchName);
            return res;
        }
        public static String SmpCRSTableName(String projectObjId, String projectName,
                                                String matchObjId, String matchName)
        {
            String res = "SMP_CRS_" + CxEngineUtils.MatchClassName(projectObjId,
                                                        projectName, matchObjId, matchName); 
            return res;
        }
        public static String SmpORSTableName(String projectObjId, String projectName,
                                                String matchObjId, String matchName)
        {
            String res = "SMP_ORS_" + CxEngineUtils.MatchClassName(projectObjId,
                                                        projectName, matchObjId, matchName);
            return res;
        }

        public static String TmpMRSTableName(String projectObjId, String projectName,
                                                String matchObjId, String matchName)
        {
            String res = "TMP_MRS_" + CxEngineUtils.MatchClassName(projectObjId,
                                                            projectName, matchObjId, matchName);
            return res;
        }
        public static String TmpCRSTableName(String projectObjId, String projectName,
                                                String matchObjId, String matchName)
        {
            String res = "TMP_CRS_" + CxEngineUtils.MatchClassName(projectObjId,
                                                            projectName, matchObjId, matchName);
            return res;
        }
        public static String TmpORSTableName(String projectObjId, String projectName,
                                                String matchObjId, String matchName)
        {
            String res = "TMP_ORS_" + CxEngineUtils.MatchClassName(projectObjId,
                                                            projectName, matchObjId, matchName);
            return res;
        }
        /// <summary>
        /// Cleans projectObjId, cuts it to 122 characters and prefixes 'SMP_', so the result is at
        /// most 126 characters long.
        /// </summary>
        public static String SmpTableName(String projectObjId, String projectName)
        {
            const Int32 MAX_NAME_LEN = 122;

            String res = "SMP_";
            String name = CleanName(projectObjId);
            if (name.Length > MAX_NAME_LEN)
                name = name.Substring(0, MAX_NAME_LEN);
            res += name;
            return res;
        }

        /// <summary>
        /// Both Access versions map to ACCESS, and any utility type not tested here becomes OLEDB.
        /// </summary>
        public static NxConnectionType UtlConnTypeToEngineConnType(DalvoTra.Utils.NxConnectionType utConnectionType)
        {
            if (utConnectionType == DalvoTra.Utils.NxConnectionType.MSSQL)
                return NxConnectionType.MSSQL;
            if (utConnectionType == DalvoTra.Utils.NxConnectionType.ORACLE)
                return NxConnectionType.ORACLE;
            if (utConnectionType == DalvoTra.Utils.NxConnectionType.TEXT)
                return NxConnectionType.TEXT;
            if (utConnectionType == DalvoTra.Utils.NxConnectionType.MSACCESS2000)
                return NxConnectionType.ACCESS;
            if (utConnectionType == DalvoTra.Utils.NxConnectionType.MSACCESS97)
                return NxConnectionType.ACCESS;
            return NxConnectionType.OLEDB;
        }
        /// <summary>
        /// ACCESS maps to MSACCESS2000, so an MSACCESS97 value converted to the engine type and
        /// back comes out as MSACCESS2000. OLEDB, ODBC, CSHARP and UNKNOWN all become OLEDB, while
        /// SQL_SERVER and ACCESS_MDB share values with MSSQL and ACCESS and take those branches.
        /// </summary>
        public static DalvoTra.Utils.NxConnectionType EngineConnTypeToUtlConnType(NxConnectionType enConnectionType)
        {
            if (enConnectionType == NxConnectionType.MSSQL)
                return DalvoTra.Utils.NxConnectionType.MSSQL;
            if (enConnectionType == NxConnectionType.ORACLE)
                return DalvoTra.Utils.NxConnectionType.ORACLE;
            if (enConnectionType == NxConnectionType.TEXT)
                return DalvoTra.Utils.NxConnectionType.TEXT;
            if (enConnectionType == NxConnectionType.ACCESS)
                return DalvoTra.Utils.NxConnectionType.MSACCESS2000;
            return DalvoTra.Utils.NxConnectionType.OLEDB;
        }
    }
}
