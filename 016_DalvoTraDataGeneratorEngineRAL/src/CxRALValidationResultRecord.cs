/*
 * Creates a validation result record from either an object or an explicit id and name, forwarding
 * both to the engine record.
 */
using DalvoTra.DataGenerator.Entity;


namespace DalvoTra.DataGenerator.Engine.RAL
{
	#region Class CxRALValidationResultRecord

	public class CxRALValidationResultRecord : CxEngineValidationResultRecord
	{
		/// <summary>
		/// Reads ObjectId and Name from obj, so obj must not be null.
		/// </summary>
		public CxRALValidationResultRecord( CxRALObject obj ) : base( obj.ObjectId, obj.Name ) {}
		
		public CxRALValidationResultRecord( string objectId, string name ) : base( objectId, name ) {}
	}

	#endregion	// Class CxRALValidationResultRecord
}
