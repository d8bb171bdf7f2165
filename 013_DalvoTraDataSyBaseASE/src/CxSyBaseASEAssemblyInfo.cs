using DalvoTra.Data;
using DalvoTra.Data.NetProvider;

namespace DalvoTra.Data.SyBaseASE
{
	public class CxSyBaseASEAssemblyInfo: CxAbstractAssemblyInfo
	{
		public CxSyBaseASEAssemblyInfo()
		{
			m_ImplMap = new string[,]
				{
					{"SYBASEASE", "Native"}
				};
 		}
 
		public override CxAbstractConnection CreateAbstractConnection(IxMessager messager, string service, string technology, string connectionString)
		{
			if (CheckService(service, technology))
				return new CxSyBaseASEConnection(messager, service, connectionString, false);
			else return null;
		}
	}
}
