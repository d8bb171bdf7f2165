// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.

namespace DevExpress.XtraGrid.Views.Grid
{
	/// <summary>
	/// Behaviour flags that have no name of their own in BehaviorOptionsFlags.
	/// </summary>
	public class BehaviorOptions
	{
		/// <summary>
		/// The focused cell gets no frame of its own.
		/// </summary>
		public const BehaviorOptionsFlags NoFocusFrame = (BehaviorOptionsFlags)134217728;
	}
}
