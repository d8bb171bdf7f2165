/*
 * Holds a project's batches and adds one default batch when it is created. Whenever its children
 * are reordered, it renumbers the active batches from 1 and clears forerunner entries that no
 * longer come earlier in the sequence. Synchronize resets the run schema descriptions of all
 * project batches, but only when this folder is the object being validated at the root.
 */
namespace DalvoTra.DataGenerator.Entity 
{
	/// <summary>
	/// Description of CxBatchesFolder.
	/// </summary>
	public class CxBatchesFolder : CxDGFolder, IxSynchronizeable
	{
		public CxBatchesFolder(DalvoTra.Repository.CxRepositoryObjectDesc objDesc) : base (objDesc)
		{
		}
		public override void CreatePredefinedChildren()
		{
			base.CreatePredefinedChildren();
			CxBatch batch = (CxBatch)this.AddChild();
			batch.Name = "Batch 1";
			batch.Comments = "Default batch";
		}
		
		public void UpdateBatchesOrder()
		{
			int i = 1;
			foreach(DalvoTra.Repository.CxRepositoryObject obj in this.ActiveObjects)
			{
				if (obj is CxBatch)
				{
					((CxBatch)obj).SequenceNumber = i;
					i ++;
				}
			}
			
			foreach(DalvoTra.Repository.CxRepositoryObject obj in this.ActiveObjects)
			{
				if (obj is CxBatch)
				{
					CxBatch batch = (CxBatch)obj;
					CxBatch[] forerunners = batch.Forerunners;
					// Example: with batches A, B, C numbered 1 to 3, a forerunner C of batch B has
					// 3 >= 2, so its entry is set to null; the array keeps its length and is
					// written back.
					for(int j = 0; j != forerunners.Length; j++)
					{
						if (forerunners[j].SequenceNumber >= batch.SequenceNumber)
						{
							forerunners[j] = null;
						}
					}
					
					batch.Forerunners = forerunners;
				}
			}
		}
		
		protected override void DoOnChildrenOrderChanged(DalvoTra.Repository.CxRepositoryObject sender, bool refreshChildrenTable)
		{
			base.DoOnChildrenOrderChanged(sender, refreshChildrenTable);
			UpdateBatchesOrder();
		}
		
		public bool Synchronize(System.Collections.IList validationResult)
		{
		   // Any other validation root returns true without resetting anything.
		   if (this != DalvoTra.Repository.CxRepositoryObject.RootValidatedObject)
    		        return true;
		   
		   CxProject project = CxProject.FindProject(this);
           foreach(CxBatch batch in project.Batches)
           {
               batch.ResetRunsSchemaDescription();
           }		   
		   return true;
		}
		
		public bool Synchronize()
		{
    		return CxDGRepositoryObject.Synchronize(this);
    	}
	}
}
