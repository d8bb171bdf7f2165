/*
 * Defines a repository folder that, after its base class creates its predefined children, adds one
 * static text connection child and gives it a fixed name.
 */
using DalvoTra.Repository;

namespace DalvoTra.DataGenerator.Entity
{
    public class CxDGConnectionsFolder : CxDGFolder
    {
        public CxDGConnectionsFolder(CxRepositoryObjectDesc objDesc)
            : base(objDesc)
        {
        }

        override public void CreatePredefinedChildren()
        {
            base.CreatePredefinedChildren();

            CxTextConnection textConnection = (CxTextConnection)AddStaticChild("DGTextConnection");
            textConnection.Name = "DefaulTextConnection";
        }
    }
}
