// Stand-in for CoreLab's Oracle data provider (CoreLab.Oracle).
using System.Data.Common;

namespace CoreLab.Oracle
{
	/// <summary>
	/// A transaction on an Oracle server. Only a server begins one, so none is made here.
	/// </summary>
	public abstract class OracleTransaction : DbTransaction
	{
	}
}
