// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.Utils.Editors
{
	/// <summary>
	/// Designer editor of flag properties, named by a property's Editor attribute.
	/// </summary>
	public class AttributesEditor
	{
	}
}
