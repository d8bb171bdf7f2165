/*
 * Data generator folder for session logs whose object menu name is fixed to "Session", with all
 * other behaviour inherited from CxDGFolder.
 */
using DalvoTra.Repository;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Entity
{
    public class CxSessionsLogFolder:CxDGFolder
    {
        public CxSessionsLogFolder(CxRepositoryObjectDesc objDesc)
            : base(objDesc)
        {
        
        }
        
        public override string GetObjectMenuName()
        {
            return "Session";
        }

    }
}
