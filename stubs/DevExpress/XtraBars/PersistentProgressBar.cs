// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
namespace DevExpress.XtraEditors.Persistent
{
	/// <summary>
	/// Range and step of a progress bar editor.
	/// </summary>
	public class PersistentProgressBar : PersistentBaseEdit
	{
		public int Minimum { get; set; }

		public int Maximum { get; set; } = 100;

		public int Step { get; set; } = 10;

		/// <summary>
		/// Whether the value is told as a percentage.
		/// </summary>
		public bool PercentView { get; set; }

		public ProgressViewStyle ProgressViewStyle { get; set; }
	}
}
