namespace DalvoTra.Data.CoreLabOracle
{
	public class CxCoreLabOracleAssemblyInfo : CxAbstractAssemblyInfo
	{
		#region Methods

		public CxCoreLabOracleAssemblyInfo()
		{
			m_ImplMap = new string[,]{{"ORACLE8", "CoraLab"},
									  {"ORACLE8", "CoraLab with bulk"},
									  {"ORACLE9", "CoraLab"},
									  {"ORACLE9", "CoraLab with bulk"}};
		}

		public override CxAbstractConnection CreateAbstractConnection(IxMessager messager, string service, string technology, string connectionString)
		{
			if(CheckService(service, technology))
				return new CxCoreLabOracleConnection(messager, service, connectionString, technology == "CoraLab with bulk");
			return null;
		}
		#endregion Methods
	}
}
