/*
 * Connects the console to a repository through the stored list of connection definitions. Define
 * runs the connection manager to add a new default definition and then logs in. Login shows the
 * login dialog when it is required or the default definition does not validate, and it keeps that
 * definition's full connection string. GetReader builds a reader from that string, so it relies on
 * a successful Login first.
 */
using System.Data.OleDb;
using System.Windows.Forms;

using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
  public class CxOleDbRepositoryConnection : CxRepositoryConnection
  {
    #region Fields
    protected OleDbConnection m_Connection;
    protected string          m_FullConnectionString;
    #endregion Fields

    public CxOleDbRepositoryConnection ()
      {
      }

    #region Overrides
    public override CxAbstractRepositoryReader GetReader()
      {
      // The reader type is picked from the connection string kept from Login; the reader opens
      // the repository through the provider plug-ins (Mono has no OLE DB).
      CxAbstractRepositoryReader lReader = CxAbstractRepositoryReader.Create(
        m_FullConnectionString );

      // Only OLE DB readers receive the full connection string kept from Login.
      if( lReader is CxOleDbRepositoryReader )
        lReader.FullConnectionString = m_FullConnectionString;

      return lReader;
      }

    public override void Read()
      {
      }

    public override bool Define()
      {
      bool                          lOk          = false;
      CxRepositoryConnectionDefinition lDefinition = CxConnectionManagerDialog.CreateConnection();
      lOk = ( lDefinition != null );

      if( lOk )
        {
        // The new definition is marked as default and saved before Login, so it stays saved even
        // if Login then fails.
        lDefinition.Default = "Yes";
        CxRepositoryConnectionDefinitionList.Add( lDefinition );
        CxRepositoryConnectionDefinitionList.Save();
        lOk = Login();
        }

      return lOk;
      }

    public override bool Login()
      {
      bool lbRet = true;
      CxRepositoryConnectionDefinition lDefinition = CxRepositoryConnectionDefinitionList.Default;

      if( CxLoginDialog.IsLoginFormRequired( lDefinition ) ||
          !CxLoginDialog.ValidateConnection( lDefinition ) )
        {
        CxLoginDialog lLogin = new CxLoginDialog();

        // After OK, the default definition is read again from the list instead of reusing the
        // earlier reference.
        if ( lLogin.ShowDialog() == DialogResult.OK )
          lDefinition = CxRepositoryConnectionDefinitionList.Default;
        else
          lbRet = false;
        }

      if( lbRet )
        try
          {
          m_FullConnectionString = lDefinition.FullConnectionString;
          }
        catch
          {
          lbRet = false;
          }

      return lbRet;
      }

    public override bool IsDefined()
      {
      // A connection counts as defined whenever the list has a default definition.
      return CxRepositoryConnectionDefinitionList.Default != null;
      }
    #endregion Overrides
  }

}
