/*
 * Adapts the SQL-92 server to FoxPro. Physical names are the decoded name parts joined with
 * nothing between them, and column names are left unwrapped. CREATE TABLE statements map each
 * column's native type name to a FoxPro type code through a shared static table. The first
 * instance constructed fills that table while it is still empty.
 */
using System;
using System.Collections;
using DalvoTra.Data;
using DalvoTra.Utils;

namespace DalvoTra.Data.Servers {
  public class CxFoxProServer : CxSQL92Server {
    static private Hashtable TypeNamesConvert = new Hashtable();

    public override string ServerType {
      get {
        return ("FOXPRO");
      }
    }

    public CxFoxProServer(CxAbstractConnection connection) : base(connection) {
      m_NodeName = ServerType;
      if (TypeNamesConvert.Count == 0) {
        TypeNamesConvert.Add("Char", "C");
        TypeNamesConvert.Add("DBDate", "D");
        TypeNamesConvert.Add("DBTimeStamp", "T");
        TypeNamesConvert.Add("Numeric", "N");
        TypeNamesConvert.Add("Float", "F");
        TypeNamesConvert.Add("Integer", "I");
        TypeNamesConvert.Add("Double", "B");
        TypeNamesConvert.Add("Currency", "Y");
        TypeNamesConvert.Add("Boolean", "L");
        TypeNamesConvert.Add("Binary", "M NOCPTRANS");
        TypeNamesConvert.Add("General", "G");
      }
    }

    public override string EncodedToPhysicalName(string encodedName) {
      // Example: parts "a" and "b" become "ab".
      string[] decodedName = CxUtils.DecodeComposedName(encodedName);
      string resultName = "";
      foreach (string nameComponent in decodedName) {
        resultName += nameComponent;
      }
      return resultName;
    }

    public override string WrapColumnName(string columnName) {
      return columnName;
    }

    public override string BuildCreateStorage(string storageName, ICollection columns) {
      string columnList = "";
      foreach (CxColumn column in columns) {
        if (columnList != "") {
          columnList += ", ";
        }
        CxColumn nativeColumn = ConvertToNativeColumn(column);
        // The name comes from the original column, while the type and length come from the
        // converted one.
        columnList += (WrapColumnName(column.Name) + " ");
        // Char becomes C with its length when below 255, and M from 255 up. Other mapped types use
        // their code, and unmapped types pass through unchanged. Example: a Char column NAME of
        // length 40 yields "NAME C (40)" followed by the allow-null text.
        if (TypeNamesConvert.ContainsKey(nativeColumn.NativeDataType)) {
          if (nativeColumn.NativeDataType == "Char") {
            if (nativeColumn.Length < 255) {
              columnList = columnList + "C (" + nativeColumn.Length + ")";
            } else {
              columnList += "M";
            }
          } else {
            columnList += TypeNamesConvert[nativeColumn.NativeDataType];
          }
        } else {
          columnList += nativeColumn.NativeDataType;
        }
        columnList += (" " + BuildAllowNullStatement(column));
      }
      return "CREATE TABLE " + WrapStorageName(storageName) + " ( " + columnList + " )";
    }

    /// <summary>
    /// Pairs columns with servers by position, so servers needs an entry for each column. A null
    /// entry falls back to this server's own conversion.
    /// </summary>
    public override string BuildCreateStorage(string storageName, ICollection columns, System.Collections.ICollection servers) {
      System.Collections.IEnumerator enumServer = servers.GetEnumerator();

      string columnList = "";
      foreach (CxColumn column in columns) {
        if (columnList != "") {
          columnList += ", ";
        }
        enumServer.MoveNext();
        IxServer server = (IxServer)enumServer.Current;
        CxColumn nativeColumn = null;
        if (server != null) {
          nativeColumn = ConvertToNativeColumn(column, server);
        } else {
          nativeColumn = ConvertToNativeColumn(column);
        }

        columnList += (WrapColumnName(column.Name) + " ");
        if (TypeNamesConvert.ContainsKey(nativeColumn.NativeDataType)) {
          if (nativeColumn.NativeDataType == "Char") {
            if (nativeColumn.Length < 255) {
              columnList = columnList + "C (" + nativeColumn.Length + ")";
            } else {
              columnList += "M";
            }
          } else {
            columnList += TypeNamesConvert[nativeColumn.NativeDataType];
          }
        } else {
          columnList += nativeColumn.NativeDataType;
        }
        columnList += (" " + BuildAllowNullStatement(column));
      }
      return "CREATE TABLE " + WrapStorageName(storageName) + " ( " + columnList + " )";
    }
  }
}
