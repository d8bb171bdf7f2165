/*
 * Adds click selection to a text editor wrapped in CxTextEditor, which throws for unsupported
 * editor types. Each mouse press goes to OnTripleClick. That method counts presses that land close
 * in time and place. The second press selects the text around the caret position taken at the
 * first press, using CxUtils.GetSelectedText. The third press selects all and resets the count.
 */
using System;
using System.Windows.Forms;
using DalvoTra.Utils;

namespace DalvoTra.WinUtils
{
    public class CxSelectionHandler : IDisposable
    {
        private int m_PrevX;
        private int m_PrevY;
        private int m_ClickCount;
        private int m_StartSelection;
        /// <summary>
        /// Initialised to construction time, so even the first press is measured against it.
        /// </summary>
        private DateTime m_PrevClickTime = DateTime.Now;
        private CxTextEditor m_Edit;

        public CxSelectionHandler(object edit)
        {
            m_Edit = new CxTextEditor(edit);
            m_Edit.AddMouseDownHandler(new MouseEventHandler(DoOnMouseDown));
        }

        public void Dispose()
        {
            m_Edit.RemoveMouseDownHandler(new MouseEventHandler(DoOnMouseDown));
        }

        private void DoOnMouseDown(object sender, MouseEventArgs e)
        {
            OnTripleClick(m_Edit, e);
        }

        public void OnTripleClick(CxTextEditor edit, MouseEventArgs e)
        {
            int tripMilliseconds = 500;
            DateTime prevClickPlus = m_PrevClickTime.AddMilliseconds(tripMilliseconds);
            DateTime now = DateTime.Now;
            // The sequence restarts when more than 500 ms passed since the last press or the
            // pointer moved more than 5 pixels on either axis. Presses at 0, 300 and 600 ms on one
            // spot give counts 0, 1 and 2.
            if (prevClickPlus.CompareTo(now) < 0 ||
                Math.Abs(m_PrevX - e.X) > 5 ||
                Math.Abs(m_PrevY - e.Y) > 5) {
                m_ClickCount = 0;
                // The caret position is captured at the first press, before later presses can
                // change the selection.
                m_StartSelection = edit.SelectionStart;
            } else {
                m_ClickCount++;
            }

            m_PrevX = e.X;
            m_PrevY = e.Y;
            if (m_ClickCount == 1)
                SelectCurrent(edit, m_StartSelection);
            if (m_ClickCount == 2) {
                edit.SelectAll();
                // After select all the count is 0, so a further quick press reaches 1 and selects
                // the current segment again from the saved start.
                m_ClickCount = 0;
            }

            m_PrevClickTime = DateTime.Now;
        }

        private void SelectCurrent(CxTextEditor edit, int start)
        {
            string delimiters = "";
            CxTextPosition pos = CxUtils.GetSelectedText(edit.Text, start, out delimiters);
            edit.SelectionStart = pos.Start;
            // End is inclusive: Start 4 and End 8 select 5 characters.
            edit.SelectionLength = pos.End - pos.Start + 1;
        }
    }
}
