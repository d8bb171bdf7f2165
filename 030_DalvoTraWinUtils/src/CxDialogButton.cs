/*
 * Describes one dialog button by its caption, the DialogResult it returns, its size and an
 * NxButtonOptions value, and sorts that result into accept or cancel. IsCancelButton calls
 * IsAcceptButton first, so a result is never both, and some results are neither.
 */
using System.Windows.Forms;

namespace DalvoTra.WinUtils
{
    public class CxDialogButton
    {
        /// <summary>
        /// The default size is 75 by 25 pixels, used by every constructor because only the setters
        /// change it.
        /// </summary>
        private const int   DEFAULT_BUTTON_WIDTH = 75;
        private const int   DEFAULT_BUTTON_HEIGHT = 25;
        private string      m_caption;
        private DialogResult  m_buttonResult;
        private int         m_width = DEFAULT_BUTTON_WIDTH;
        private int         m_height = DEFAULT_BUTTON_HEIGHT;
        private NxButtonOptions m_option;

        /// <summary>
        /// Leaves the caption null, the result DialogResult.None and the option NONE.
        /// </summary>
        public CxDialogButton() {}
        public CxDialogButton(string caption) : this(caption, DialogResult.None) {}
        public CxDialogButton(string caption, DialogResult dialogResult) : this(caption, dialogResult, NxButtonOptions.NONE) {}
        public CxDialogButton(string caption, DialogResult dialogResult, NxButtonOptions option)
        {
            m_caption = caption;
            m_buttonResult = dialogResult;
            m_option = option;
        }
        public string Caption {
            get {return m_caption;}
            set {m_caption = value;}
        }
        public DialogResult ButtonResult {
            get {return m_buttonResult;}
            set {m_buttonResult = value;}
        }
        public int Width {
            get {return m_width;}
            set {m_width = value;}
        }
        public int Height {
            get {return m_height;}
            set {m_height = value;}
        }
        public NxButtonOptions Option {
            get {return m_option;}
            set {m_option = value;}
        }
        /// <summary>
        /// OK, Yes, Abort, Ignore and Retry count as accepting, so an Abort button is an accept
        /// button here, not a cancel button.
        /// </summary>
        public bool IsAcceptButton {
            get {
                if (m_buttonResult == DialogResult.OK ||
                    m_buttonResult == DialogResult.Yes ||
                    m_buttonResult == DialogResult.Abort ||
                    m_buttonResult == DialogResult.Ignore ||
                    m_buttonResult == DialogResult.Retry)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Only Cancel and No return true; None, for example, is neither accept nor cancel.
        /// </summary>
        public bool IsCancelButton {
            get {
                if (IsAcceptButton == false) {
                    if (m_buttonResult == DialogResult.Cancel ||
                        m_buttonResult == DialogResult.No)
                    return true;
                }
                return false;
            }
        }
    }
}
