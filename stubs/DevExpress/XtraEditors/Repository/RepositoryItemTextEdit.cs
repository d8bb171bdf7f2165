// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.ComponentModel;
using DevExpress.XtraEditors.Persistent;

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>
	/// Settings of the text editors a grid opens in its cells.
	/// </summary>
	public class RepositoryItemTextEdit : RepositoryItem
	{
		private PersistentTextEdit m_Properties;

		/// <summary>
		/// Raised by each editor made from the item when its value is to be accepted.
		/// </summary>
		public event CancelEventHandler Validating;

		public RepositoryItemTextEdit() : this( new PersistentTextEdit() )
		{
		}

		internal RepositoryItemTextEdit( PersistentTextEdit properties )
		{
			m_Properties = properties;
		}

		public PersistentTextEdit Properties
		{
			get { return m_Properties; }
		}

		internal override BaseEdit CreateEditor()
		{
			return Hook( new TextEdit(m_Properties) );
		}

		internal BaseEdit Hook( BaseEdit edit )
		{
			edit.Validating += delegate( object sender, CancelEventArgs e ) { if ( Validating != null ) Validating( sender, e ); };
			return edit;
		}
	}
}
