/*
 * Folder of sequences. It validates the names of active sequences, stopping at the first invalid
 * one through the thrown exception. When the folder itself is stored, it reloads its stored active
 * sequences from the repository.
 */
using System.Collections;
using DalvoTra.Repository;
namespace DalvoTra.DataGenerator.Entity {
public class CxSequencesFolder : CxDGFolder {
   public CxSequencesFolder( CxRepositoryObjectDesc objDesc ):base(objDesc){ }
	public bool ValidateSequencesNames() {
		foreach (CxSequence seq in Objects) {
			if (seq.IsActive || seq.IsActiveInEditMode)
				seq.ValidateName();
		}
		return true;
	}
	public void RefreshSequences() {
		if( UpdateState == NxRepositoryObjectUpdateState.Stored ) {
			IList seqs = ActiveObjects;
			foreach( CxRepositoryObject seq in seqs ) {
				if( seq.UpdateState == NxRepositoryObjectUpdateState.Stored ) {
					// A failing refresh is ignored so the remaining sequences still refresh.
					try { seq.Refresh(); } catch{;}
				}
			}
		}
	}
}}
