// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Collections;

namespace DevExpress.Utils
{
	/// <summary>
	/// Named styles of a grid: "Row", "FocusedRow", "SelectedRow", "HeaderPanel" and so on.
	/// </summary>
	public class ViewStyles
	{
		private Hashtable m_Styles = new Hashtable();

		public void Add( string name, ViewStyle style )
		{
			m_Styles.Add( name, style );
		}

		/// <summary>
		/// Adds the style, or replaces the one of the same name.
		/// </summary>
		public void AddReplace( string name, ViewStyle style )
		{
			m_Styles[name] = style;
		}

		public void Remove( string name )
		{
			m_Styles.Remove( name );
		}

		public ICollection Keys
		{
			get { return new ArrayList( m_Styles.Keys ); }
		}

		/// <summary>
		/// The style of the name; a part whose style was never set has an empty one, kept from
		/// then on under its name.
		/// </summary>
		public ViewStyle this[string name]
		{
			get
			{
				if ( ! m_Styles.Contains(name) )
					m_Styles[name] = new ViewStyle( name );
				return (ViewStyle)m_Styles[name];
			}
		}

		/// <summary>
		/// The style set under the name, or null.
		/// </summary>
		internal ViewStyle Find( string name )
		{
			return (ViewStyle)m_Styles[name];
		}
	}
}
