namespace DalvoTra.DataGenerator.Engine.Common
{
    public enum NxItemType { Rule, Flow }

    public enum NxAttributeType { MRS, CRS }

    public enum NxRSFormula { Top, Rand, All };

    public enum NxPrimaryRecAction { Max, Min };

    public enum NxTargetAction { Append, Truncate, Delete, Recreate };

    public enum NxConnectionType { MSSQL, ORACLE, ACCESS, TEXT, OLEDB, CSHARP };

    /// <summary>
    /// Values are distinct bits so formats can be combined with bitwise OR.
    /// </summary>
    public enum NxExportFormat { MRS = 1, CRS = 2, ORS = 4 };
}
