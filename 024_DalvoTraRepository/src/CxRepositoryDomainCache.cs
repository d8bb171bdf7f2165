/*
 * Caches lookup lists by grouping the rows of a data table by domain code. Each domain gets one
 * NameValueCollection mapping value code to value name, and these are kept in a Hashtable that
 * FillFromDataTable rebuilds and GetDomainValues reads.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using DalvoTra.Data;
using DalvoTra.Utils;

namespace DalvoTra.Repository {
  public class CxRepositoryDomainCache {
    protected const string DOMAIN_CD_COLUMN = "Domain_Cd";
    protected const string DOMAIN_VALUE_CD_COLUMN = "Domain_Value_Cd";
    protected const string DOMAIN_VALUE_NAME_COLUMN = "Domain_Value_Name";
    protected Hashtable m_Domains = new Hashtable();

    public CxRepositoryDomainCache() {
    }

    public virtual void Dispose() {
    }

    /// <summary>
    /// Rows must arrive grouped by Domain_Cd, because a group closes whenever the code changes. A
    /// code that reappears after another code makes Hashtable.Add throw on the duplicate key. An
    /// empty table leaves the cache empty.
    /// </summary>
    public void FillFromDataTable(DataTable dt) {
      Clear();

      if (dt.Rows.Count > 0) {
        string prevDomainCd = dt.Rows[0][DOMAIN_CD_COLUMN].ToString();
        string domainCd = "";
        NameValueCollection values = new NameValueCollection();

        for (int i = 0; i < dt.Rows.Count; i++) {
          domainCd = dt.Rows[i][DOMAIN_CD_COLUMN].ToString();
          if (domainCd != prevDomainCd) {
            m_Domains.Add(prevDomainCd, values);
            values = new NameValueCollection();
            prevDomainCd = domainCd;
          }
          // A value code repeated within one domain does not replace the earlier entry;
          // NameValueCollection keeps both names under that key.
          values.Add(dt.Rows[i][DOMAIN_VALUE_CD_COLUMN].ToString(),
            dt.Rows[i][DOMAIN_VALUE_NAME_COLUMN].ToString());
        }

        // Stores the last group, which the loop never closes because no later code change follows
        // it.
        m_Domains.Add(prevDomainCd, values);
      }
    }

    public void Clear() {
      m_Domains.Clear();
    }

    /// <summary>
    /// Returns null for a domain code that was not loaded.
    /// </summary>
    public NameValueCollection GetDomainValues(string domainCd) {
      return (NameValueCollection)m_Domains[domainCd];
    }
  }
}
