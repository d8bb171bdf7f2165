// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
	/// <summary>
	/// Appearance of a part of a grid or editor: colours, font and text layout.
	/// </summary>
	public class ViewStyle
	{
		private Color m_BackColor = Color.Empty;
		private Color m_ForeColor = Color.Empty;
		private Font m_Font;
		private bool m_DrawEndEllipsis;
		private bool m_DrawFocusRect;
		private bool m_WordWrap;
		private HorzAlignment m_HAlignment;
		private VertAlignment m_VAlignment;
		private StyleOptions m_Options;
		private string m_ParentStyleName = "";

		public ViewStyle()
		{
		}

		/// <summary>
		/// The name is not kept in this stub, unlike DevExpress, where a style keeps its name.
		/// </summary>
		public ViewStyle( string name )
		{
		}

		public ViewStyle( string name, string ownerName, Font font, string parentStyleName, StyleOptions options,
			bool drawEndEllipsis, bool drawFocusRect, bool wordWrap, HorzAlignment hAlignment, VertAlignment vAlignment,
			Image image, Color backColor, Color foreColor )
		{
			m_Font = font;
			m_ParentStyleName = parentStyleName;
			m_Options = options;
			m_DrawEndEllipsis = drawEndEllipsis;
			m_DrawFocusRect = drawFocusRect;
			m_WordWrap = wordWrap;
			m_HAlignment = hAlignment;
			m_VAlignment = vAlignment;
			m_BackColor = backColor;
			m_ForeColor = foreColor;
		}

		public Color BackColor { get { return m_BackColor; } set { m_BackColor = value; } }
		public Color ForeColor { get { return m_ForeColor; } set { m_ForeColor = value; } }
		public Font Font { get { return m_Font; } set { m_Font = value; } }
		public bool DrawEndEllipsis { get { return m_DrawEndEllipsis; } set { m_DrawEndEllipsis = value; } }
		public bool DrawFocusRect { get { return m_DrawFocusRect; } set { m_DrawFocusRect = value; } }
		public bool WordWrap { get { return m_WordWrap; } set { m_WordWrap = value; } }
		public HorzAlignment HAlignment { get { return m_HAlignment; } set { m_HAlignment = value; } }
		public VertAlignment VAlignment { get { return m_VAlignment; } set { m_VAlignment = value; } }
		public StyleOptions Options { get { return m_Options; } set { m_Options = value; } }
		public string ParentStyleName { get { return m_ParentStyleName; } set { m_ParentStyleName = value; } }

		/// <summary>
		/// Copies every setting of this style into the given one.
		/// </summary>
		public void AssignTo( ViewStyle style )
		{
			style.m_BackColor = m_BackColor;
			style.m_ForeColor = m_ForeColor;
			style.m_Font = m_Font;
			style.m_DrawEndEllipsis = m_DrawEndEllipsis;
			style.m_DrawFocusRect = m_DrawFocusRect;
			style.m_WordWrap = m_WordWrap;
			style.m_HAlignment = m_HAlignment;
			style.m_VAlignment = m_VAlignment;
			style.m_Options = m_Options;
			style.m_ParentStyleName = m_ParentStyleName;
		}

		/// <summary>
		/// Puts the colours, font and alignment that are set into a grid cell style.
		/// </summary>
		internal void ApplyTo( DataGridViewCellStyle cellStyle, bool selected )
		{
			if ( selected )
			{
				if ( ! m_BackColor.IsEmpty ) cellStyle.SelectionBackColor = m_BackColor;
				if ( ! m_ForeColor.IsEmpty ) cellStyle.SelectionForeColor = m_ForeColor;
			}
			else
			{
				if ( ! m_BackColor.IsEmpty ) cellStyle.BackColor = m_BackColor;
				if ( ! m_ForeColor.IsEmpty ) cellStyle.ForeColor = m_ForeColor;
			}
			if ( m_Font != null )
				cellStyle.Font = m_Font;
			if ( m_HAlignment != HorzAlignment.Default )
			{
				bool near = m_HAlignment == HorzAlignment.Near;
				cellStyle.Alignment = near ? DataGridViewContentAlignment.MiddleLeft
					: m_HAlignment == HorzAlignment.Center ? DataGridViewContentAlignment.MiddleCenter
					: DataGridViewContentAlignment.MiddleRight;
			}
			if ( m_WordWrap )
				cellStyle.WrapMode = DataGridViewTriState.True;
		}

		/// <summary>
		/// Puts the colours and font that are set onto an editor control.
		/// </summary>
		internal void ApplyTo( Control control )
		{
			if ( ! m_BackColor.IsEmpty ) control.BackColor = m_BackColor;
			if ( ! m_ForeColor.IsEmpty ) control.ForeColor = m_ForeColor;
			if ( m_Font != null ) control.Font = m_Font;
		}
	}
}
