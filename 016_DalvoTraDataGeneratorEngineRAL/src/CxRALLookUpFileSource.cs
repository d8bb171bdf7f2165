using DalvoTra.DataGenerator.Entity;

namespace DalvoTra.DataGenerator.Engine.RAL
{
    /// <summary>
    /// lookup source pointing to a file containing data to use
    /// </summary>
    public class CxRALLookUpFileSource : CxRALAbstractLookUpSource
    {
        #region AbstractLookUpSource implementation

        /// <summary>
        /// Built from a stored source definition; all setup is left to the base class.
        /// </summary>
        public CxRALLookUpFileSource(CxLookUpBaseSource source, CxRALRepository repository) : base(source, repository) { }

        /// <summary>
        /// Built from lookup fields instead; this class adds no state of its own.
        /// </summary>
        public CxRALLookUpFileSource(CxRALLookUpSourceField[] fields, CxRALRepository repository) : base(fields, repository) { }

        #endregion
    }
}
