// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;

namespace DevExpress.Utils.Serializing
{
	/// <summary>
	/// Marks a property whose value is saved with a layout.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class XtraSerializablePropertyAttribute : Attribute
	{
	}
}
