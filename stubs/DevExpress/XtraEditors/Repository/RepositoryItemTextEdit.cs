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
			return new TextEdit( m_Properties );
		}

		/// <summary>
		/// Runs the Validating handlers for an editor made from the item.
		/// </summary>
		internal void RaiseValidating( BaseEdit editor, CancelEventArgs e )
		{
			if ( Validating != null )
				Validating( editor, e );
		}
	}
}
