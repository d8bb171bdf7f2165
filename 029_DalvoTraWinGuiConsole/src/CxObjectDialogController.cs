/*
 * Configures a dialog's title, icon, labels and property-bound controls from one repository object
 * and an optional action. The constructor stores both, builds a property editor for the object and
 * fills a two-slot placeholder table. InitControls rewrites labels first, then hands each control
 * named after a visible property to the editor. The same table serves every label, and its
 * property-caption slot is rewritten per property, so the last value written stays in it.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

using DalvoTra.Repository;
using DalvoTra.Utils;
using DalvoTra.WinUtils;

namespace DalvoTra.WinGuiConsole {
  ////
  // Dialog controller that reads from the repository.
  //
  public class CxObjectDialogController: CxAbstractDialogController {
    /// <summary>
    /// Placeholders that can appear in label text; each is paired by position with a value in
    /// m_ReplaceWith.
    /// </summary>
    public const string PARAM_CLASS_CAPTION = "%class_caption%";
    public const string PARAM_PROPERTY_CAPTION = "%property_caption%";

    protected DalvoTra.Repository.CxRepositoryObject m_Object;
    protected DalvoTra.Repository.CxRepositoryAction m_Action;
    protected CxPropertyEditor m_PropertyEditor;
    protected string[] m_ReplaceWhat;
    protected string[] m_ReplaceWith;

    public CxObjectDialogController(CxAbstractDialog dialog, DalvoTra.Repository.CxRepositoryObject obj, DalvoTra.Repository.CxRepositoryAction action):
      base(dialog)
    {
      m_Object = obj;
	    m_Action = action;
      // The editor may be null, so every use of it below checks for null first.
      m_PropertyEditor = CxPropertyEditor.Create(m_Object);
      InitReplacementList();
    }
    public override void Dispose() {
      if (m_PropertyEditor != null) {
        m_PropertyEditor.Dispose();
        // Cleared so a second Dispose call does not dispose the editor again.
        m_PropertyEditor = null;
      }
	    base.Dispose();
    }
    public override void InitControls() {
	    base.InitControls();

      // Labels are rewritten before the editors run, so the editors see the final captions.
      ChangeControlLabels();

      foreach(string propname in Object.VisibleProperties) {
        DalvoTra.Repository.CxAbstractProperty p = Object.GetProperty(propname);
        Control control = Dialog.FindControl(propname);
		    if (control != null && m_PropertyEditor != null) {
          m_PropertyEditor.InitControl(p, control, this);
		    }
	    }
	  }
    public override void InitControl(Control control) {
	    base.InitControl(control);
	    if (control != null) {
	      // The trimmed name is matched against property names, and a control with no matching
	      // property is left alone.
	      string ControlName = CxWinUtils.TrimPrefix(control.Name);

        DalvoTra.Repository.CxAbstractProperty p = Object.FindProperty(ControlName);
        if (p != null && m_PropertyEditor != null) {
          m_PropertyEditor.InitControl(p, control, this);
	      }
      }
    }
    public override string GetFormTitle(string currentTitle) {
      if (Action != null) {
        // With action "Edit" and class caption "Customer", this returns "Edit Customer", but "Edit
        // Customer" as the action name comes back unchanged; an empty class caption always
        // matches, because IndexOf of an empty string is 0.
        if (Action.IsNameContainsClassCaption || Action.Name.IndexOf(Object.ClassCaption) >= 0) {
          return Action.Name;
        } else {
          return Action.Name + " " + Object.ClassCaption;
        }
      }
      return currentTitle;
    }
    public override bool IsMandatory(string fieldName) {
      DalvoTra.Repository.CxAbstractProperty prop = Object.FindProperty(fieldName);
      return prop != null && prop.IsMandatory;
    }
    public override string GetControlCaption(Control control, string fieldName, string currentCaption) {
	    // The caption is only replaced while it still equals the raw field name, so captions set
	    // by hand are kept.
	    if (currentCaption == fieldName) {
	      DalvoTra.Repository.CxAbstractProperty prop = Object.FindProperty(fieldName);
	      if (prop != null) {
	        return prop.Caption;
	      }
	    }
	    return currentCaption;
    }
    ////
    // Initializes the parameters, preceded and ending with %, and the values that replace them.
    //
    protected void InitReplacementList() {
      m_ReplaceWhat = new string[]{PARAM_CLASS_CAPTION, PARAM_PROPERTY_CAPTION};
      string v0 = Object.ClassCaption;
      // The property caption slot stays empty until RefreshReplacementList fills it for a given
      // property.
      m_ReplaceWith = new string[]{v0, ""};
    }
    protected void UpdateReplacementListValue(string paramName, string paramValue) {
      // Names not in the table are ignored.
      int i = Array.IndexOf<string>(m_ReplaceWhat, paramName);
      if (i >= 0) {
        m_ReplaceWith[i] = paramValue;
      }
    }
    protected virtual void RefreshReplacementList(DalvoTra.Repository.CxAbstractProperty prop) {
	    if (prop != null) {
	      UpdateReplacementListValue(PARAM_PROPERTY_CAPTION, prop.Caption);
      }
    }
    protected virtual string ReplaceLabelParams(string labelText) {
      return CxUtils.Replace(labelText, m_ReplaceWhat, m_ReplaceWith);
    }
    protected virtual void ChangeControlLabels() {
      foreach (string propname in Object.VisibleProperties) {
        Label lb = Dialog.FindLabel(propname);
        // Labels that have a Tag are skipped here.
        if (lb != null && lb.Tag == null) {
	        DalvoTra.Repository.CxAbstractProperty prop = Object.GetProperty(propname);
	        RefreshReplacementList(prop);
          string txt = lb.Text;
          string txt1 = ReplaceLabelParams(txt);
          // A label with no placeholder gets the property caption: the label "Name" for property
          // "Name" with caption "Full name" shows "Full name".
          if (txt != txt1) {
            txt = txt1;
          } else {
            txt = prop.Caption;
          }
          lb.Text = txt;
        }
      }
      // replace params in all labels
      foreach (Control c in Dialog.AllControls) {
        if (c is Label) {        
          (c as Label).Text = ReplaceLabelParams((c as Label).Text);
        }
      }
    }
    public override Image GetFormIcon() {
      if (m_Object != null) {
      int i = CxTreeNodeTag.GetImageIndex(m_Object);
      // A negative image index falls back to the first image.
      if (i < 0) {
        i = 0;
      }
      ImageList c = null;
      if (CxTreeNodeTag.GetImageController() != null) {
        c = CxTreeNodeTag.GetImageController().ImageList;
      }
      // Returns null when there is no image list or the index is past its end.
      if (i >= 0 && c != null && i < c.Images.Count) {
        return c.Images[i];
      }
      }
      return null;
    }
    public DalvoTra.Repository.CxRepositoryObject Object {
      get {
	      return m_Object;
      }
    }
    public DalvoTra.Repository.CxRepositoryAction Action {
      get {
	      return m_Action;
      }
    }
  }
}
