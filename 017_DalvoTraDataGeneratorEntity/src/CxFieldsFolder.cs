/*
 * Folder of run fields that renumbers them after its children are reordered.
 */
using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity 
{
	/// <summary>
	/// Description of CxFieldsFolder.
	/// </summary>
	public class CxFieldsFolder : CxDGFolder
	{
		public CxFieldsFolder(DalvoTra.Repository.CxRepositoryObjectDesc objDesc) : base (objDesc)
		{
		}

		protected override void  DoOnChildrenOrderChanged(DalvoTra.Repository.CxRepositoryObject sender, bool refreshChildrenTable)
		{
			base.DoOnChildrenOrderChanged(sender, refreshChildrenTable);
			UpdateFieldsOrder();
		}
		
		public void UpdateFieldsOrder()
		{
		  int i = 1;
		  // Every child is cast to CxRunField; active ones get 1, 2, 3 in folder order, inactive
		  // ones keep their number.
		  foreach(CxRunField field in this.Objects)
		  {
		     if (field.IsActive)
		     {
		        field.OrdinalNumber = i;
		        i ++;
		     }
		  }
		}

	}
}
