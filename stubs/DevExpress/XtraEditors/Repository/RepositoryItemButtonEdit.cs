// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Persistent;

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>
	/// Settings of the button editors a grid opens in its cells.
	/// </summary>
	public class RepositoryItemButtonEdit : RepositoryItemTextEdit
	{
		public RepositoryItemButtonEdit() : this( new PersistentButtonEdit() )
		{
		}

		internal RepositoryItemButtonEdit( PersistentButtonEdit properties ) : base( properties )
		{
		}

		public new PersistentButtonEdit Properties
		{
			get { return (PersistentButtonEdit)base.Properties; }
		}

		public event ButtonClickEventHandler ButtonClick
		{
			add { Properties.ButtonClick += value; }
			remove { Properties.ButtonClick -= value; }
		}

		public event ButtonPressedEventHandler ButtonPressed
		{
			add { Properties.ButtonPressed += value; }
			remove { Properties.ButtonPressed -= value; }
		}

		internal override BaseEdit CreateEditor()
		{
			return new ButtonEdit( Properties );
		}
	}
}
