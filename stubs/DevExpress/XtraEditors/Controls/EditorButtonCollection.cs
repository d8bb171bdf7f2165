// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using System.Collections;

namespace DevExpress.XtraEditors.Controls
{
	/// <summary>
	/// The buttons of a button editor, in order from left to right.
	/// </summary>
	public class EditorButtonCollection : CollectionBase
	{
		/// <summary>
		/// Raised when a button is added, removed or changed.
		/// </summary>
		internal event EventHandler Changed;

		public EditorButton this[int index]
		{
			get { return (EditorButton)List[index]; }
		}

		public int Add( EditorButton button )
		{
			return List.Add( button );
		}

		public void AddRange( EditorButton[] buttons )
		{
			foreach ( EditorButton button in buttons )
				List.Add( button );
		}

		public int IndexOf( EditorButton button )
		{
			return List.IndexOf( button );
		}

		public void RemoveRange( int index, int count )
		{
			InnerList.RemoveRange( index, count );
			OnChanged();
		}

		protected override void OnInsertComplete( int index, object value )
		{
			((EditorButton)value).m_Collection = this;
			OnChanged();
		}

		protected override void OnRemoveComplete( int index, object value )
		{
			((EditorButton)value).m_Collection = null;
			OnChanged();
		}

		protected override void OnClearComplete()
		{
			OnChanged();
		}

		internal void OnChanged()
		{
			if ( Changed != null )
				Changed( this, EventArgs.Empty );
		}
	}
}
