/*
 * Writes statements to DBLOG.txt in the working directory. The file is opened on the first call,
 * and each line is flushed so other readers sharing the file see it.
 */
using System;
using System.IO;

namespace DalvoTra.Remoting
{
  // Summary:
  //   Debug control and statement echo.
  public class CxDebugLog
  {
    static private FileStream msOStream;
    static private StreamWriter msWriter;

    static public void LogStmt(String stmt)
    {
      if (msOStream == null)
      {
        msOStream = new FileStream("DBLOG.txt", FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
        msWriter = new StreamWriter(msOStream);
      }
      msWriter.WriteLine(stmt);
      msWriter.Flush();
    }
  }
}
