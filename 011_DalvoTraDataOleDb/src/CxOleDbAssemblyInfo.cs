namespace DalvoTra.Data.OleDb
{
	/// <summary>
	/// Summary description for CxOleDbAssemblyInfo.
	/// </summary>
	public class CxOleDbAssemblyInfo : CxAbstractAssemblyInfo
	{
		public CxOleDbAssemblyInfo()
		{
			m_ImplMap = new string[5, 2]
				{
					{"INFORMIX", "OleDb"}
					, {"ACCESS", "OleDb"}
					, {"SYBASE", "OleDb"}
					, {"FOXPRO", "OleDb"}
					, {"ACCESS2007", "OleDb"}
				};
		}

		public override CxAbstractConnection CreateAbstractConnection(IxMessager messager, string service, string technology, string connectionString)
		{
			if (CheckService(service, technology))
			{
				if (service == "INFORMIX")
				{
					return new DalvoTra.Data.OleDb.Informix.CxOleDbInformixConnection(messager, connectionString);
				}

				if (service == "FOXPRO")
				{
					return new DalvoTra.Data.OleDb.FoxPro.CxOleDbFoxProConnection(messager, connectionString);
				}

				return new CxOleDbConnection(messager, connectionString);
			}

			return null;
		}
	}
}
