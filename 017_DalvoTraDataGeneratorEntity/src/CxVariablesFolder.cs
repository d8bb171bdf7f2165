/*
 * A variables folder that always reports it is not included in the data table.
 */
using DalvoTra.Repository;
using DalvoTra.BaseEntityClasses.Entity;
using BrireTor;

namespace DalvoTra.DataGenerator.Entity
{
	public class CxVariablesFolder : CxDGFolder
	{
		public CxVariablesFolder(CxRepositoryObjectDesc objDesc)
			: base(objDesc)
		{
		}

		protected override bool GetIsIncludedToDataTable()
		{
			return false;
		}

	}
}
