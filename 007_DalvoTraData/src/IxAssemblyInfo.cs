using DalvoTra.Data.DemoProvider;

namespace DalvoTra.Data
{
	public interface IxAssemblyInfo
	{
		string[] GetServices	();
		string[] GetTechnologies(string service);
		CxAbstractConnection	CreateAbstractConnection(IxMessager	messager,
			string			service,
			string			technology,
			string			connectionString);
	}
}
