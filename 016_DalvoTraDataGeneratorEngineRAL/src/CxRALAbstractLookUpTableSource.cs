/*
 * Declares an abstract lookup source that adds a read-only Table name for subclasses to supply;
 * both constructors pass their arguments unchanged to the base lookup source.
 */
using DalvoTra.DataGenerator.Entity;
using DalvoTra.DataGenerator.Utils;


namespace DalvoTra.DataGenerator.Engine.RAL
{
    #region Class CxRALAbstractLookUpTableSource

    public abstract class CxRALAbstractLookUpTableSource : CxRALAbstractLookUpSource
	{
		/// <summary>
		/// Each concrete subclass decides which table name this returns.
		/// </summary>
		public abstract string Table { get; }

		public CxRALAbstractLookUpTableSource( CxLookUpBaseSource source, CxRALRepository repository ) :
			base( source, repository ) {}

		public CxRALAbstractLookUpTableSource( CxRALLookUpSourceField[] fields, CxRALRepository repository ) :
			base( fields, repository ) {}
	}

	#endregion	// Class CxRALAbstractLookUpTableSource
}
