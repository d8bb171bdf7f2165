using System.Windows.Forms;

namespace DalvoTra.ScriptInstaller
{
}
