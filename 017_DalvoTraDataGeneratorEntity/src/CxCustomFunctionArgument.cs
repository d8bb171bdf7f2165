/*
 * Repository entity type with no behaviour of its own; its constructor only hands the object
 * descriptor to CxDGRepositoryObject.
 */
using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity
{
    public class CxCustomFunctionArgument : CxDGRepositoryObject
    {
        // Constructors --------------------------------------------------------
        public CxCustomFunctionArgument(CxRepositoryObjectDesc objDesc) : base(objDesc)
        {
        }
    }
}
