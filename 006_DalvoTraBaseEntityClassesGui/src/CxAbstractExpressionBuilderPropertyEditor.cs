/*
 * Adds an F6 glyph button to button-edit controls for properties that a subclass marks as
 * expression-builder properties, and keeps that button's enabled state in step with the property's
 * read-only state. InitControl creates the button, and UpdateReadOnlyState later finds it again by
 * its Glyph kind. A click on a Glyph button reaches ShowExpressionBuilder through
 * DoOnEditorButtonClick. Here the three virtual hooks do nothing or return false, so a subclass
 * must override them before any button appears or acts.
 */
using System.Collections;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DalvoTra.Repository;
using DalvoTra.WinGuiConsole;
using System.Drawing;

namespace DalvoTra.BaseEntityClasses.Gui {
  public class CxAbstractExpressionBuilderPropertyEditor : CxPropertyEditor {

    /// <summary>
    /// Static, so it is shared by every editor instance, and keyed by the concrete subclass's full
    /// type name so each subclass loads its image at most once when loading succeeds.
    /// </summary>
    protected static Hashtable m_ButtonImageTable = new Hashtable();

    public CxAbstractExpressionBuilderPropertyEditor() {
    }

    public override void InitControl(CxAbstractProperty prop, object control, object form) {
      base.InitControl(prop, control, form);
      // The base hook returns false, so without an override no button is added.
      if (IsExpressionBuilderProperty(prop)) {
        EditorButton btn = null;
        // Only these two control kinds get the button; for any other control btn stays null and
        // nothing is enabled or disabled.
        if (control is RepositoryItemButtonEdit) {
          btn = AddExpressionBuilderButton(((RepositoryItemButtonEdit)control).Properties);
        }
        else if (control is ButtonEdit) {
          btn = AddExpressionBuilderButton(((ButtonEdit)control).Properties);
        }
        if (btn != null) {
          btn.Enabled = !IsPropReadOnly(prop, form);
        }
      }
    }

    public override void UpdateReadOnlyState(CxAbstractProperty prop, object control, object form) {
      base.UpdateReadOnlyState(prop, control, form);
      if (IsExpressionBuilderProperty(prop)) {
        EditorButton btn = null;
        if (control is RepositoryItemButtonEdit) {
          btn = FindExpressionBuilderButton(((RepositoryItemButtonEdit)control).Properties);
        }
        else if (control is ButtonEdit) {
          btn = FindExpressionBuilderButton(((ButtonEdit)control).Properties);
        }
        if (btn != null) {
          btn.Enabled = !IsPropReadOnly(prop, form);
        }
      }
    }

    /// <summary>
    /// Passes the Glyph kind to the base EditorButtonClick along with the click.
    /// </summary>
    protected void ExpressionBuilderButtonClick(object sender, ButtonClickEventArgs e) {
      EditorButtonClick(sender, e, ButtonPredefines.Glyph);
    }

    public override void DoOnEditorButtonClick(object sender, CxAbstractProperty prop, ButtonEdit edit, EditorButton button) {
      // Any Glyph button on the edit opens the builder; other kinds, or a null edit or button,
      // fall back to the base handler.
      if (button != null && edit != null && button.Kind == ButtonPredefines.Glyph) {
        ShowExpressionBuilder(sender, prop, edit, button);
      }
      else {
        base.DoOnEditorButtonClick(sender, prop, edit, button);
      }
    }

    public EditorButton AddExpressionBuilderButton(DevExpress.XtraEditors.Persistent.PersistentButtonEdit edit) {
      EditorButton btn = AddEditorButton(edit, ButtonPredefines.Glyph);
      if (btn != null && edit != null) {
        // A null image is not stored, so LoadButtonImage is called again the next time a button is
        // added.
        Image img = (Image)m_ButtonImageTable[this.GetType().FullName];
        if (img == null) {
          img = LoadButtonImage();
          if (img != null) {
            m_ButtonImageTable[this.GetType().FullName] = img;
          }
        }
        btn.Image = img;
        btn.Shortcut = new KeyShortcut(System.Windows.Forms.Keys.F6);
        edit.ButtonClick += ExpressionBuilderButtonClick;
      }
      return btn;
    }

    public EditorButton FindExpressionBuilderButton(DevExpress.XtraEditors.Persistent.PersistentButtonEdit edit) {
      return FindEditorButton(edit, ButtonPredefines.Glyph);
    }

    protected virtual bool IsExpressionBuilderProperty(CxAbstractProperty p) {
      return false;
    }

    protected virtual Image LoadButtonImage() {
      return null;
    }

    protected virtual void ShowExpressionBuilder(object sender, CxAbstractProperty prop, ButtonEdit edit, EditorButton button) {
    }

  }
}
