// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Controls
{
	/// <summary>
	/// Push button with a border style and a horizontal text alignment.
	/// </summary>
	public class XtraButton : Button
	{
		/// <summary>
		/// NoBorder and the flat styles give a flat button.
		/// </summary>
		public BorderStyles Border
		{
			set { FlatStyle = value == BorderStyles.Default || value == BorderStyles.Style3D ? FlatStyle.Standard : FlatStyle.Flat; FlatAppearance.BorderSize = value == BorderStyles.NoBorder ? 0 : 1; }
		}

		public new HorizontalAlignment TextAlign
		{
			set
			{
				base.TextAlign = value == HorizontalAlignment.Left ? ContentAlignment.MiddleLeft
					: value == HorizontalAlignment.Right ? ContentAlignment.MiddleRight : ContentAlignment.MiddleCenter;
				ImageAlign = base.TextAlign;
				TextImageRelation = TextImageRelation.ImageBeforeText;
			}
		}
	}
}
