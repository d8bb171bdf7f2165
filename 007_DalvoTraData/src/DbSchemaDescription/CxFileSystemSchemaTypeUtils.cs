using DalvoTra.Utils;

namespace DalvoTra.Data.DbSchemaDescription
{
    /// <summary>
    /// Has only a private constructor, so it cannot be created.
    /// </summary>
    public class CxFileSystemSchemaTypeUtils
    {
        private CxFileSystemSchemaTypeUtils()
        {
        }


    }
}
