/*
 * Folder of lookups that takes part in synchronization. The parameterless Synchronize hands this
 * folder to the shared repository synchronization helper.
 */
using System.Collections;
using DalvoTra.Repository;
namespace DalvoTra.DataGenerator.Entity {
public class CxLookUpsFolder : CxDGFolder,IxSynchronizeable {
	public CxLookUpsFolder( CxRepositoryObjectDesc objDesc ):base(objDesc){ }
	public bool Synchronize( IList validationResult ) {
		bool result = true;
		return result;
	}
	public bool Synchronize() {
		return CxDGRepositoryObject.Synchronize(this);
	}
}}
