namespace DalvoTra.Data.MSSQL
{
	/// <summary>
	/// Summary description for CxMSSQLAssemblyInfo.
	/// </summary>
	public class CxMSSQLAssemblyInfo : CxAbstractAssemblyInfo
	{
		public CxMSSQLAssemblyInfo() : base()
		{								
			m_ImplMap = new string[,]
			{
				{ "MSSQL", "Native"},
				{ "MSSQL", "Native with bulk"},
				{ "MSSQL2005", "Native"},
				{ "MSSQL2005", "Native with bulk"}					
			};
		}

		public override CxAbstractConnection CreateAbstractConnection(IxMessager messager, string service, string technology, string connectionString)
		{
			if(CheckService(service, technology))
			{
				return new CxMSQLConnection(messager,service,connectionString, technology == "Native with bulk");	
			}

			return null;
		}
	}
}
