namespace DalvoTra.DataGenerator.Engine.Common
{
    public enum NxItemType { Rule, Flow }

    public enum NxAttributeType { MRS, CRS }

    public enum NxRSFormula { Top, Rand, All };

    public enum NxPrimaryRecAction { Max, Min };

    public enum NxTargetAction { Append, Truncate, Delete, Recreate };

    /// <summary>
    /// SQL_SERVER and ACCESS_MDB are the RAL's names of MSSQL and ACCESS.
    /// </summary>
    public enum NxConnectionType { MSSQL, ORACLE, ACCESS, TEXT, OLEDB, CSHARP, ODBC, UNKNOWN, SQL_SERVER = MSSQL, ACCESS_MDB = ACCESS };

    /// <summary>
    /// Values are distinct bits so formats can be combined with bitwise OR.
    /// </summary>
    public enum NxExportFormat { MRS = 1, CRS = 2, ORS = 4 };
}
