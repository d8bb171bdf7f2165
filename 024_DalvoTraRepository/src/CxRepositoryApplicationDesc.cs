/*
 * Bundles a repository with one application's description row and its action rows, held in public
 * fields set by the constructor.
 */
using System.Data;

namespace DalvoTra.Repository
{
  public class CxRepositoryApplicationDesc 
  {
    public CxRepository Repository;
    public DataRow ApplicationDescRow;
    public DataRow[] ActionDescRows;
    public CxRepositoryApplicationDesc(CxRepository repository, DataRow appDescRow, DataRow[] actionDescRows)
    {
      this.Repository = repository;
      this.ApplicationDescRow = appDescRow;
      this.ActionDescRows = actionDescRows;
    }
  }

}
