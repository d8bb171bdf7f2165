using System.Data.Common;
using System.Data.OleDb;


namespace DalvoTra.Data.DB2
{
	public class CxDB2AssemblyInfo : CxAbstractAssemblyInfo
	{
		public CxDB2AssemblyInfo()
		{
			m_ImplMap = new string [1, 2] {  
                {"DB2_UDB", "Native" } };
         
		}

        public override CxAbstractConnection CreateAbstractConnection(IxMessager messager, string service, string technology, string connectionString)
        {
            if (CheckService(service, technology))
                return new CxIBMConnection(messager, service, connectionString, false);

            return null;
        }

	}
}
