/*
 * Describes a CHECK constraint whose text is its stored check clause, set through CheckClause,
 * instead of the name and column list the base class builds.
 */
namespace DalvoTra.Data.DbSchemaDescription {
  public class CxDbCheckConstraintDescription : CxDbConstraintDescription {
    private string m_CheckClause;

    public CxDbCheckConstraintDescription(string name, string catalog, string schema, CxDbObjectDescription parent)
      : base(name, catalog, schema, "CHECK", parent) {
    }

    public override string GetText() {
      return CheckClause;
    }

    public string CheckClause {
      get {
        return m_CheckClause;
      }
      set {
        m_CheckClause = value;
      }
    }
  }
}
