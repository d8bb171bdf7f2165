/*
 * Describes a table constraint in the schema tree as a constraint type plus a list of column
 * paths. AddColumn records columns as path arrays. Those paths are matched by Contains, listed by
 * name, rendered by GetText, or resolved into column descriptions through the schema root's
 * SearchObject. A constraint has no child objects.
 */
using System;
using System.Collections;
using DalvoTra.Utils;

namespace DalvoTra.Data.DbSchemaDescription {
  public class CxDbConstraintDescription : CxDbObjectDescription {
    public const string DB_CONSTRAINT_TYPE_NAME_UNIQUE = "UNIQUE";
    public const string DB_CONSTRAINT_TYPE_NAME_PRIMARY_KEY = "PRIMARY KEY";
    public const string DB_CONSTRAINT_TYPE_NAME_FOREIGN_KEY = "FOREIGN KEY";
    public const string DB_CONSTRAINT_TYPE_NAME_CHECK = "CHECK";

    private string m_ConstraintType;

    protected string m_Catalog;
    protected string m_Schema;
    /// <summary>
    /// Each entry is a six-slot path: catalog, schema, table, a null fourth slot, the column name
    /// and the literal "COLUMN". Code here reads slot 4 as the column name.
    /// </summary>
    protected ArrayList m_ColumnsPaths = new ArrayList();

    public CxDbConstraintDescription(string name, string catalog, string schema,
      string constraintType, CxDbObjectDescription parent)
      : base(name, null, NxDbSchemaObjectType.DBConstraint, parent) {
      m_ConstraintType = constraintType;
      m_Catalog = catalog;
      m_Schema = schema;
    }

    /// <summary>
    /// After the base check, the template's second entry must be null or "CONSTRAINT" in any case.
    /// Its third entry is compared to ConstraintType with compareMethod. Example: {name,
    /// "constraint", "CHECK"} passes for a CHECK constraint when the base check and compareMethod
    /// both accept it.
    /// </summary>
    public override bool IsValid(string[] template, DxDbSchemaStringCompareMethod compareMethod) {
      bool result = base.IsValid(template, compareMethod);
      if ((result) && (template.Length > 1)) {
        result = (template[1] == null) ||
          (template[1].ToUpper() == "CONSTRAINT");
      }
      if ((result) && (template.Length > 2)) {
        result = compareMethod(template[2], this.ConstraintType);
      }
      return result;
    }

    public virtual string GetText() {
      return Name + "(" + GetFieldsListAsString() + ")";
    }

    protected override ArrayList LoadChilds() {
      return null;
    }

    public void AddColumn(string tableCatalog, string tableSchema, string tableName, string columnName) {
      ColumnsPaths.Add(new string[] {tableCatalog, tableSchema, tableName, null, columnName, "COLUMN"});
    }

    /// <summary>
    /// Uses ordinal == on catalog, schema, table and column names, so matching is case-sensitive
    /// and a null part matches only null. A null description gives false.
    /// </summary>
    public bool Contains(CxDbColumnDescription columnDescription) {
      bool result = false;
      if (columnDescription != null) {
        string catalogName = columnDescription.GetParentNameByType(NxDbSchemaObjectType.DBCatalog);
        string schemaName = columnDescription.GetParentNameByType(NxDbSchemaObjectType.DBUserSchema);
        string tableName = columnDescription.Parent.Name;
        string columnName = columnDescription.Name;

        foreach (string[] columnPath in ColumnsPaths) {
          if ((columnPath[0] == catalogName) && (columnPath[1] == schemaName)
            && (columnPath[2] == tableName) && (columnPath[4] == columnName)) {
            result = true;
            break;
          }
        }
      }
      return result;
    }

    public string Text {
      get {
        return GetText();
      }
    }

    public override string ToString() {
      return base.ToString() + ", ConstraintType = " + ConstraintType.ToString();
    }

    public string GetFieldsListAsString() {
      string result = "";

      string[] names = new string[ColumnsPaths.Count];
      int index = 0;
      foreach (string[] columnPath in ColumnsPaths) {
        names[index++] = columnPath[4];
      }
      result = CxUtils.EncodeComposedName(names, '\'', ',');
      return result;
    }

    public IList GetColumnNames() {
      ArrayList results = new ArrayList();
      foreach (string[] columnPath in m_ColumnsPaths) {
        string columnName = columnPath[4];
        results.Add(columnName);
      }
      return results;
    }

    /// <summary>
    /// Resolves each path through the schema root and skips paths that find nothing, so the result
    /// can be shorter than ColumnsPaths. Columns repeats this search on every access.
    /// </summary>
    public IList GetColumns() {
      IList results = new ArrayList(0);
      foreach (string[] columnPath in ColumnsPaths) {
        CxDbObjectDescription column = SchemaDescription.SearchObject(columnPath);
        if (column != null) {
          results.Add(column);
        }
      }
      return results;
    }

    public string ConstraintType {
      get {
        return m_ConstraintType;
      }
    }

    public string Catalog {
      get {
        return m_Catalog;
      }
    }

    public string Schema {
      get {
        return m_Schema;
      }
    }

    public IList ColumnsPaths {
      get {
        return m_ColumnsPaths;
      }
    }

    public IList Columns {
      get {
        return GetColumns();
      }
    }
  }
}
