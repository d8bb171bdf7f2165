// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Collections;

namespace DevExpress.XtraEditors.Controls
{
	/// <summary>
	/// The values an image combo shows.
	/// </summary>
	public class PickImageItems : CollectionBase
	{
		public PickImageItem this[int index]
		{
			get { return (PickImageItem)List[index]; }
		}

		public int Add( PickImageItem item )
		{
			return List.Add( item );
		}

		public void AddRange( object[] items )
		{
			foreach ( PickImageItem item in items )
				List.Add( item );
		}

		/// <summary>
		/// The item holding the value, or null.
		/// </summary>
		public PickImageItem FindByValue( object value )
		{
			foreach ( PickImageItem item in List )
				if ( Equals(item.Value, value) || (item.Value != null && value != null && item.Value.ToString() == value.ToString()) )
					return item;
			return null;
		}
	}
}
