/*
 * Repository application type that only passes its description to the base constructor.
 */
using System.Windows.Forms;
using System.Resources;
using DalvoTra.Repository;
using DalvoTra.Utils;

namespace DalvoTra.BaseEntityClasses.Entity
{
	public class PrileRexApplication : CxRepositoryApplication
	{
		#region Constructors and Destructor
		public PrileRexApplication(CxRepositoryApplicationDesc appDesc) : base(appDesc) {}
		#endregion
	}
}
