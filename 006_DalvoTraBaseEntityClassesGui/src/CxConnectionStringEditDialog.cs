/*
 * Edits a connection string with the ADO prompt from CxWinUtils and, when the prompt is accepted,
 * writes the result into the sending control and into the property.
 */
using DevExpress.XtraEditors;
using System.Windows.Forms;
using DalvoTra.Repository;
using DalvoTra.WinUtils;
using DalvoTra.WinGuiConsole;
using DalvoTra.Utils;

namespace DalvoTra.BaseEntityClasses.Gui {
  public class CxConnectionStringEditDialog : IxPropertyEditDialog {

    protected string m_ConnectionString = "";

    public CxConnectionStringEditDialog() {
    }

    public bool Edit(object sender, CxAbstractProperty prop, object initialValue) {

      // CxUtils.Nvl is given an empty-string default before ToString.
      m_ConnectionString = CxUtils.Nvl(initialValue, "").ToString();

      string ss = m_ConnectionString;
      // The prompt works on a copy passed by ref, so a cancel leaves m_ConnectionString at the
      // initial text, which EditValue then returns.
      if (CxWinUtils.PromptADOConnectionEx(ref ss)) {
        m_ConnectionString = ss;
        // BaseEdit derives from Control, so it is tested first to set EditValue rather than Text
        // on DevExpress editors.
        if (sender is BaseEdit) {
          ((BaseEdit)sender).EditValue = m_ConnectionString;
        }
        else if (sender is Control) {
          ((Control)sender).Text = m_ConnectionString;
        }
        if (prop != null) {
          prop.Value = m_ConnectionString;
        }
        return true;
      }
      return false;

    }

    public object EditValue {
      get {
        return m_ConnectionString;
      }
    }

    public static bool IsButtonVisibleWhenReadOnly() {
      return true;
    }

  }
}
