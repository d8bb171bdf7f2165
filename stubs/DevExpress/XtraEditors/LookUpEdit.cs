// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using System.Collections;
using System.Data;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Persistent;

namespace DevExpress.XtraEditors
{
	/// <summary>
	/// Editor of a key chosen from the rows of Properties.LookUpData; it shows the row's display field.
	/// </summary>
	public class LookUpEdit : ButtonEdit
	{
		public LookUpEdit() : base( new PersistentLookUpEdit() )
		{
		}

		public new PersistentLookUpEdit Properties
		{
			get { return (PersistentLookUpEdit)BaseProperties; }
		}

		private DataView Rows
		{
			get
			{
				object source = Properties.LookUpData.DataSource;
				return source is DataTable ? ((DataTable)source).DefaultView : source as DataView;
			}
		}

		/// <summary>
		/// The field shown: the first listed field, or the key.
		/// </summary>
		private string DisplayField
		{
			get
			{
				LookUpData data = Properties.LookUpData;
				return data.ListFields.Count > 0 ? data.ListFields[0].FieldName : data.KeyField;
			}
		}

		internal override string GetDisplayText( object value )
		{
			DataView rows = Rows;
			if ( rows != null && value != null && rows.Table.Columns.Contains(Properties.LookUpData.KeyField) && rows.Table.Columns.Contains(DisplayField) )
				foreach ( DataRowView row in rows )
					if ( Equals( row[Properties.LookUpData.KeyField], value ) )
						return "" + row[DisplayField];
			return base.GetDisplayText( value );
		}

		internal override void PerformButtonClick( EditorButton button )
		{
			if ( button.Kind == ButtonPredefines.Combo )
				DropDown();
			base.PerformButtonClick( button );
		}

		protected override void OnClick( EventArgs e )
		{
			base.OnClick( e );
			DropDown();
		}

		/// <summary>
		/// Lists the listed fields of every row; choosing one takes its key.
		/// </summary>
		private void DropDown()
		{
			DataView rows = Rows;
			if ( rows == null || Properties.ReadOnly || ! rows.Table.Columns.Contains(Properties.LookUpData.KeyField) )
				return;
			ArrayList entries = new ArrayList();
			foreach ( DataRowView row in rows )
			{
				ArrayList values = new ArrayList();
				foreach ( LookUpColumnInfo column in Properties.LookUpData.ListFields )
					values.Add( "" + row[column.FieldName] );
				entries.Add( values.Count > 0 ? String.Join( "  ", (string[])values.ToArray(typeof(string)) ) : "" + row[DisplayField] );
			}
			ShowList( entries, delegate( int index ) { SetEditValue( rows[index][Properties.LookUpData.KeyField] ); } );
		}
	}
}
