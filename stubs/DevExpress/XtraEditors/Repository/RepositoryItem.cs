// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.ComponentModel;

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>
	/// Editor settings held apart from any control: a grid column or a bar item
	/// names one, and the editor it creates takes the settings from it.
	/// </summary>
	public class RepositoryItem : Component, ISupportInitialize
	{
		private string m_Name;

		/// <summary>
		/// Name of the item in its repository.
		/// </summary>
		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>
		/// A new editor with this item's settings, or null for an item a grid cell handles itself.
		/// </summary>
		internal virtual BaseEdit CreateEditor()
		{
			return null;
		}
	}
}
