// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Persistent;

namespace DevExpress.XtraEditors
{
	/// <summary>
	/// Button editor whose drop-down button lists Properties.Items.
	/// </summary>
	public class ComboBox : ButtonEdit
	{
		/// <summary>
		/// Raised when the value changes, by choice from the list or by typing.
		/// </summary>
		public event EventHandler ValueChanged;

		public ComboBox() : this( new PersistentComboBox() )
		{
		}

		internal ComboBox( PersistentComboBox properties ) : base( properties )
		{
		}

		public new PersistentComboBox Properties
		{
			get { return (PersistentComboBox)BaseProperties; }
		}

		/// <summary>
		/// Position in the list of the item shown, or -1.
		/// </summary>
		public int SelectedIndex
		{
			get { return EditValue == null ? -1 : Properties.Items.IndexOf( EditValue ); }
			set { EditValue = value >= 0 && value < Properties.Items.Count ? Properties.Items[value].Value : null; }
		}

		public object SelectedItem
		{
			get { int i = SelectedIndex; return i >= 0 ? Properties.Items[i] : null; }
			set { SelectedIndex = Properties.Items.IndexOf( value is ComboBoxItem ? ((ComboBoxItem)value).Value : value ); }
		}

		internal override void PerformButtonClick( EditorButton button )
		{
			if ( button.Kind == ButtonPredefines.Combo && button.Enabled && ! Properties.ReadOnly )
				ShowList( Properties.Items, delegate( int index ) { SetEditValue( Properties.Items[index].Value ); } );
			base.PerformButtonClick( button );
		}

		protected override void OnClick( EventArgs e )
		{
			base.OnClick( e );
			if ( Properties.TextEditStyle == TextEditStyles.DisableTextEditor && ! Properties.ReadOnly )
				ShowList( Properties.Items, delegate( int index ) { SetEditValue( Properties.Items[index].Value ); } );
		}

		internal override void OnEditValueChanged()
		{
			base.OnEditValueChanged();
			if ( ValueChanged != null )
				ValueChanged( this, EventArgs.Empty );
		}
	}
}
