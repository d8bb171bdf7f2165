/*
 * Gives a Windows Forms TextBoxBase and a DevExpress TextEdit one shared surface. That surface
 * covers mouse-down subscription, selection start and length, text and select all. The constructor
 * accepts only those two kinds of control. Every member tests the stored object with is,
 * TextBoxBase first, and casts before forwarding the call. CxSelectionHandler relies on this to
 * handle both kinds of editor with a single code path.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DalvoTra.WinUtils
{
    public class CxTextEditor
    {
        private object m_Edit;

        public CxTextEditor(object edit)
        {
            // Null is neither type, so it also throws here.
            if ((edit is TextBoxBase) == false && (edit is TextEdit) == false)
                throw new Exception("Unsupported editor type.");
            m_Edit = edit;
        }

        public void AddMouseDownHandler(MouseEventHandler mouseHandler)
        {
            if (m_Edit is TextBoxBase)
                ((TextBoxBase)m_Edit).MouseDown += mouseHandler;
            else if (m_Edit is TextEdit)
                ((TextEdit)m_Edit).MouseDown += mouseHandler;
        }

        public void RemoveMouseDownHandler(MouseEventHandler mouseHandler)
        {
            if (m_Edit is TextBoxBase)
                ((TextBoxBase)m_Edit).MouseDown -= mouseHandler;
            else if (m_Edit is TextEdit)
                ((TextEdit)m_Edit).MouseDown -= mouseHandler;
        }

        public int SelectionStart {
            get {
                if (m_Edit is TextBoxBase)
                    return ((TextBoxBase)m_Edit).SelectionStart;
                else if (m_Edit is TextEdit)
                    return ((TextEdit)m_Edit).SelectionStart;
                return 0;
            }
            set {
                if (m_Edit is TextBoxBase)
                    ((TextBoxBase)m_Edit).SelectionStart = value;
                else if (m_Edit is TextEdit)
                    ((TextEdit)m_Edit).SelectionStart = value;
            }
    }

        /// <summary>
        /// Write-only; callers set a length after setting SelectionStart.
        /// </summary>
        public int SelectionLength {
            set {
                if (m_Edit is TextBoxBase)
                    ((TextBoxBase)m_Edit).SelectionLength = value;
                else if (m_Edit is TextEdit)
                    ((TextEdit)m_Edit).SelectionLength = value;
            }
        }

        /// <summary>
        /// Read-only; the wrapper never changes the editor's text.
        /// </summary>
        public string Text {
            get {
                if (m_Edit is TextBoxBase)
                    return ((TextBoxBase)m_Edit).Text;
                else if (m_Edit is TextEdit)
                    return ((TextEdit)m_Edit).Text;
                return "";
            }
        }

        public void SelectAll()
        {
            if (m_Edit is TextBoxBase)
                ((TextBoxBase)m_Edit).SelectAll();
            else if (m_Edit is TextEdit)
                ((TextEdit)m_Edit).SelectAll();
        }
    }
}
