/*
 * Raises one callback for a DevExpress editor on either a real double click or a single click soon
 * after the editor gained focus. The constructor subscribes to the editor's Enter, Click and
 * DoubleClick events and Dispose removes them. Enter records a timestamp that Click compares
 * against ClickInterval. Both paths go through HandleDoubleClick, which passes the sender to
 * OnDoubleClick only when it is a BaseEdit.
 */
using System;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Persistent;

namespace DalvoTra.WinUtils
{
	public delegate void DxGridEditorDoubleClickHandler(BaseEdit sender);

	public class CxGridEditorDoubleClickHandler : IDisposable
	{
		protected PersistentBaseEdit m_Editor;
		/// <summary>
		/// Starts at construction time, so a click within the interval before any Enter also fires.
		/// </summary>
		protected DateTime m_LastEnterTime = DateTime.Now;
		/// <summary>
		/// Milliseconds after Enter during which a single click still fires the callback.
		/// </summary>
		protected int m_ClickInterval = 350;
		public DxGridEditorDoubleClickHandler OnDoubleClick;

		public CxGridEditorDoubleClickHandler(PersistentBaseEdit editor, DxGridEditorDoubleClickHandler onDoubleClick)
		{
			m_Editor = editor;
			OnDoubleClick += onDoubleClick;
			if (m_Editor != null) {
				m_Editor.Enter += new EventHandler(EditorEnter);
				m_Editor.Click += new EventHandler(EditorClick);
				m_Editor.DoubleClick += new EventHandler(EditorDoubleClick);
			}
		}

		public void Dispose()
		{
			if (m_Editor != null) {
				// Removal with new delegate instances works because delegates compare equal by
				// target and method.
				m_Editor.Enter -= new EventHandler(EditorEnter);
				m_Editor.Click -= new EventHandler(EditorClick);
				m_Editor.DoubleClick -= new EventHandler(EditorDoubleClick);
			}
		}

		protected void EditorEnter(object sender, EventArgs e)
		{
			m_LastEnterTime = DateTime.Now;
		}
		
		protected void EditorClick(object sender, EventArgs e)
		{
			// With Enter at time t and the default 350 ms, a click at t+300 fires (t+350 is not
			// earlier than now) and a click at t+400 does not.
			DateTime prevEnterTime = m_LastEnterTime.AddMilliseconds(ClickInterval);
			DateTime now = DateTime.Now;
			if (prevEnterTime.CompareTo(now) >= 0)
				HandleDoubleClick(sender);
		}

		protected void EditorDoubleClick(object sender, EventArgs e)
		{
			HandleDoubleClick(sender);
		}

		protected void HandleDoubleClick(object sender)
		{
			// A sender that is not a BaseEdit, or a missing callback, is ignored silently.
			if (sender is BaseEdit && OnDoubleClick != null)
				OnDoubleClick((BaseEdit)sender);
		}

		public int ClickInterval {
			get {return m_ClickInterval;}
			set {m_ClickInterval = value;}
		}
	}
}
