// Stand-in for the DevExpress WinForms control suite, over System.Windows.Forms.
using System;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Persistent
{
	/// <summary>
	/// Settings of an editor. A standalone editor owns its settings; a repository item keeps
	/// them for every editor it creates, and they are put on the editor it created last.
	/// </summary>
	public class PersistentBaseEdit
	{
		private BaseEdit m_Owner;
		private bool m_AllowFocused = true;
		private bool m_AutoHeight = true;
		private bool m_Enabled = true;
		private bool m_ReadOnly;
		private BorderStyles m_BorderStyle = BorderStyles.Default;
		private ViewStyle m_Style = new ViewStyle();

		/// <summary>
		/// Raised when the editor gets focus, is clicked or is double-clicked; the sender is the editor.
		/// </summary>
		public event EventHandler Enter;
		public event EventHandler Click;
		public event EventHandler DoubleClick;

		public bool AllowFocused
		{
			get { return m_AllowFocused; }
			set { m_AllowFocused = value; }
		}

		public bool AutoHeight
		{
			get { return m_AutoHeight; }
			set { m_AutoHeight = value; }
		}

		public BorderStyles BorderStyle
		{
			get { return m_BorderStyle; }
			set { m_BorderStyle = value; if ( m_Owner != null ) ApplyBorder( m_Owner ); }
		}

		public bool Enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; if ( m_Owner != null ) m_Owner.Enabled = value; }
		}

		public bool ReadOnly
		{
			get { return m_ReadOnly; }
			set { m_ReadOnly = value; if ( m_Owner != null ) ApplyReadOnly( m_Owner ); }
		}

		public ViewStyle Style
		{
			get { return m_Style; }
			set { m_Style = value; if ( m_Owner != null && value != null ) value.ApplyTo( m_Owner.TextBox ); }
		}

		/// <summary>
		/// The editor the settings are on, or null.
		/// </summary>
		internal BaseEdit Owner
		{
			get { return m_Owner; }
		}

		/// <summary>
		/// Puts every setting on the editor and passes its events on.
		/// </summary>
		internal virtual void Attach( BaseEdit owner )
		{
			m_Owner = owner;
			owner.Enter += delegate( object sender, EventArgs e ) { if ( Enter != null ) Enter( sender, e ); };
			owner.Click += delegate( object sender, EventArgs e ) { if ( Click != null ) Click( sender, e ); };
			owner.DoubleClick += delegate( object sender, EventArgs e ) { if ( DoubleClick != null ) DoubleClick( sender, e ); };
			owner.Enabled = m_Enabled;
			ApplyBorder( owner );
			ApplyReadOnly( owner );
			if ( m_Style != null )
				m_Style.ApplyTo( owner.TextBox );
		}

		internal virtual void ApplyReadOnly( BaseEdit owner )
		{
			owner.ReadOnly = m_ReadOnly;
		}

		private void ApplyBorder( BaseEdit owner )
		{
			owner.BorderStyle = m_BorderStyle == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None
				: m_BorderStyle == BorderStyles.Default || m_BorderStyle == BorderStyles.Style3D ? System.Windows.Forms.BorderStyle.Fixed3D
				: System.Windows.Forms.BorderStyle.FixedSingle;
		}
	}
}
