// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using System.Collections;

namespace DevExpress.XtraEditors.Controls
{
	/// <summary>
	/// The list of a combo box; values added are wrapped in ComboBoxItems.
	/// </summary>
	public class ComboBoxItemCollection : CollectionBase
	{
		public ComboBoxItem this[int index]
		{
			get { return (ComboBoxItem)List[index]; }
		}

		public int Add( object value )
		{
			return List.Add( value as ComboBoxItem ?? new ComboBoxItem(value) );
		}

		public void AddRange( ICollection values )
		{
			foreach ( object value in values )
				Add( value );
		}

		/// <summary>
		/// Position of the first item holding the value or an item of the same text, or -1.
		/// </summary>
		public int IndexOf( object value )
		{
			for ( int i = 0; i < Count; i++ )
				if ( this[i] == value || Equals(this[i].Value, value) || (value != null && this[i].ToString() == value.ToString()) )
					return i;
			return -1;
		}

		public void Remove( ComboBoxItem item )
		{
			List.Remove( item );
		}

		public void RemoveRange( int index, int count )
		{
			InnerList.RemoveRange( index, count );
		}
	}
}
