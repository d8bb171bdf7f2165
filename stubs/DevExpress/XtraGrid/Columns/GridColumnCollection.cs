// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Collections;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Columns
{
	/// <summary>
	/// The columns of a view, in the order they were added.
	/// </summary>
	public class GridColumnCollection : CollectionBase
	{
		private ColumnView m_View;

		internal GridColumnCollection( ColumnView view )
		{
			m_View = view;
		}

		public GridColumn this[int index]
		{
			get { return (GridColumn)List[index]; }
		}

		public void AddRange( GridColumn[] columns )
		{
			foreach ( GridColumn column in columns )
				List.Add( column );
		}

		internal int IndexOf( GridColumn column )
		{
			return List.IndexOf( column );
		}

		/// <summary>
		/// The column showing the field, or null.
		/// </summary>
		public GridColumn ColumnByFieldName( string fieldName )
		{
			foreach ( GridColumn column in List )
				if ( column.FieldName == fieldName )
					return column;
			return null;
		}

		protected override void OnInsertComplete( int index, object value )
		{
			((GridColumn)value).SetView( m_View );
			m_View.OnColumnAdded( (GridColumn)value );
		}

		protected override void OnRemoveComplete( int index, object value )
		{
			((GridColumn)value).SetView( null );
			m_View.OnColumnRemoved( (GridColumn)value );
		}
	}
}
