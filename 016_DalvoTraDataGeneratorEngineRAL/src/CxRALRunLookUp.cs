/*
 * Builds a lookup for running by passing its lookup and repository to the base with false as the
 * third argument.
 */
using System.Collections;
using System.Collections.Generic;
using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Utils;


namespace DalvoTra.DataGenerator.Engine.RAL
{
	#region Class CxRALRunLookUp

	public class CxRALRunLookUp : CxRALLookUp
	{
		public CxRALRunLookUp( CxLookUp lookUp, CxRALRepository repository ) : base( lookUp, repository, false ) {}

		/// <summary>
		/// Always returns null, so callers must handle a null conditions collection.
		/// </summary>
		public ICollection Conditions
		{
			get
			{
				return null;
			}
		}
	}

	#endregion	// Class CxRALRunLookUp
}
