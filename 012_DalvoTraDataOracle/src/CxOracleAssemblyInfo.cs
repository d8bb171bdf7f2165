using DalvoTra.Data;
using DalvoTra.Data.Servers;

namespace DalvoTra.Data.Oracle
{
	/// <summary>
	/// Oracle implementation of CxAbstractAssemblyInfo
	/// </summary>
	public class CxOracleAssemblyInfo: CxAbstractAssemblyInfo
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public CxOracleAssemblyInfo()
		{
			m_ImplMap = new string[2, 2] {{"ORACLE8", "Native"}, 
			                            {"ORACLE9", "Native"}};
		}

		public override CxAbstractConnection CreateAbstractConnection(IxMessager messager, string service, string technology, string connectionString)
		{
			if (CheckService(service, technology))
				return new CxOracleConnection(messager, service, connectionString);

			return null;
		}		
	}
}
