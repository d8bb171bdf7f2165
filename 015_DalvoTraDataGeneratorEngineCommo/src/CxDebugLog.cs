/*
 * Appends statements as lines to log files, keeping one open StreamWriter per file name in a
 * static table and flushing after every line; the default file is DBLOG.txt. A file is opened with
 * OpenOrCreate, so an existing file is written from its start.
 */
using System;
using System.Collections;
using System.IO;

namespace DalvoTra.DataGenerator.Engine.Common
{
    public class CxDebugLog
    {
        private static Hashtable m_Writers = new Hashtable();
        public static void LogStmt(String stmt)
        {
            LogStmt(stmt, "DBLOG.txt");
        }

        public static void LogStmt(String stmt, String file)
        {
            StreamWriter writer = (StreamWriter)m_Writers[file];
            if (writer == null)
            {
                FileStream fs = new FileStream(file, FileMode.OpenOrCreate,
                    FileAccess.Write, FileShare.Read);
                writer = new StreamWriter(fs);
                m_Writers[file] = writer;
            }
            writer.WriteLine(stmt);
            writer.Flush();
        }
    }
}
