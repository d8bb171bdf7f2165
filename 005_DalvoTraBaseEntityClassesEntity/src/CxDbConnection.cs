/*
 * Parses a connection string into provider, database, data source, connection type, user ID and
 * password, and exposes them as calculated properties. The fields are refilled after loading and
 * again whenever the ConnectionString property changes, so the calculated values follow the stored
 * string.
 */
using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.BaseEntityClasses.Entity
{
	public class CxDbConnection : CxRepositoryObject
	{
		/// <summary>
		/// Default used until the first parse replaces it with the type read from the connection
		/// string.
		/// </summary>
		private NxConnectionType m_ConnectionType = NxConnectionType.OleDb;
		private string m_Provider;
		private string m_Database;
		private string m_DataSource;
		private string m_UserID;
		private string m_Password;

		public string UserID { get { return m_UserID; } }
		public string Password { get { return m_Password; } }

		public CxDbConnection(CxRepositoryObjectDesc objDesc) : base(objDesc) {}
		
		protected override void Loaded()
		{
			base.Loaded();
			RefreshConnectionParams();
		}
		
		protected override void DoOnPropertyChanged(CxAbstractProperty property, object oldValue, object newValue)
		{
			// A null new value is parsed as an empty string. The fields are refreshed before the
			// base handler runs, so whatever that call triggers already sees the new values.
			if (property.Name == "ConnectionString")
				RefreshConnectionParams(CxUtils.Nvl(newValue,"").ToString());
			base.DoOnPropertyChanged (property, oldValue, newValue);
		}
		
		protected override object GetPropertyCalculatedValue(CxAbstractProperty property)
		{
			if (property.Name == "ConnectionType") return m_ConnectionType.ToString();
			if (property.Name == "Provider") return m_Provider;
			if (property.Name == "DataSource") return m_DataSource;
			if (property.Name == "Database") return m_Database;
			if (property.Name == "UserID") return m_UserID;
			if (property.Name == "Password") return m_Password;
			// Returns null for any property name not listed here.
			return null;
		}
		
		protected void RefreshConnectionParams(string connectionString)
		{
			CxUtils.ExtractConnectionParams(connectionString, out m_Provider, out m_Database, out m_DataSource, out m_ConnectionType);
			CxUtils.ExtractConnectionSecurityInfo(connectionString, out m_UserID, out m_Password);
		}
		
		protected void RefreshConnectionParams()
		{
			RefreshConnectionParams(ConnectionString);
		}
		
		public string ConnectionString { get { return (CxUtils.Nvl(this["ConnectionString"],"")).ToString();} }
	}
}
