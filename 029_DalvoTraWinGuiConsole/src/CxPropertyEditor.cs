using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Persistent;
using DevExpress.XtraEditors.Repository;

using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Binds the editors of repository properties, dialog controls as well as grid repository items,
	/// to the properties: keeps their read-only state and opens the property's edit dialog (named by
	/// the PropertyEditDialog* attributes; a lookup browser for references, a memo editor for long
	/// texts) from their buttons. The class used for an object is named by its ObjectPropertyEditor*
	/// console attributes, so an application can add buttons of its own (see
	/// CxAbstractExpressionBuilderPropertyEditor). The form argument is the owner of the editor: the
	/// dialog controller or the grid editor.
	/// </summary>
	public class CxPropertyEditor : IDisposable
	{
		/// <summary>
		/// Property of each initialized control, repository item and its button edit properties.
		/// </summary>
		protected Hashtable m_ControlProperties = new Hashtable();
		/// <summary>
		/// Owner (form argument) of each initialized control.
		/// </summary>
		protected Hashtable m_ControlOwners = new Hashtable();

		public CxPropertyEditor()
		{
		}

		/// <summary>
		/// Creates the property editor named by the object's ObjectPropertyEditorClassName,
		/// ObjectPropertyEditorAssemblyName and ObjectPropertyEditorAssemblyFolder console attributes;
		/// a CxPropertyEditor when the object names none.
		/// </summary>
		public static CxPropertyEditor Create(CxRepositoryObject obj)
		{
			string className = CxAbstractInspectorFrame.FindConsoleAttr(obj, "ObjectPropertyEditorClassName");
			if (CxUtils.IsEmpty(className))
			{
				return new CxPropertyEditor();
			}
			Type type = CxAbstractInspectorFrame.GetConsoleType(
				CxAbstractInspectorFrame.FindConsoleAttr(obj, "ObjectPropertyEditorAssemblyFolder"),
				CxAbstractInspectorFrame.FindConsoleAttr(obj, "ObjectPropertyEditorAssemblyName"),
				className);
			return (CxPropertyEditor) CxUtils.CreateInstance(type);
		}

		public virtual void Dispose()
		{
			m_ControlProperties.Clear();
			m_ControlOwners.Clear();
		}

		/// <summary>
		/// Binds the control (a dialog control or a grid repository item) to the property: remembers
		/// it, lets its buttons open the property's edit dialog and sets its read-only state.
		/// </summary>
		public virtual void InitControl(CxAbstractProperty prop, object control, object form)
		{
			if (prop == null || control == null)
			{
				return;
			}
			m_ControlProperties[control] = prop;
			m_ControlOwners[control] = form;
			PersistentButtonEdit buttonEdit = GetButtonEditProperties(control);
			if (buttonEdit != null)
			{
				m_ControlProperties[buttonEdit] = prop;
				m_ControlOwners[buttonEdit] = form;
				buttonEdit.ButtonClick += new ButtonClickEventHandler(DialogButtonClick);
			}
			UpdateReadOnlyState(prop, control, form);
		}

		/// <summary>
		/// Makes the control read-only (or disabled) when the property may not be changed.
		/// </summary>
		public virtual void UpdateReadOnlyState(CxAbstractProperty prop, object control, object form)
		{
			bool readOnly = IsPropReadOnly(prop, form);
			if (control is RepositoryItemTextEdit)
			{
				((RepositoryItemTextEdit) control).Properties.ReadOnly = readOnly;
			}
			else if (control is RepositoryItemButtonEdit)
			{
				((RepositoryItemButtonEdit) control).Properties.ReadOnly = readOnly;
			}
			else if (control is TextBoxBase)
			{
				((TextBoxBase) control).ReadOnly = readOnly;
			}
			else if (control is ButtonEdit)
			{
				((ButtonEdit) control).Properties.ReadOnly = readOnly;
			}
			else if (control is Control && !(control is Label))
			{
				((Control) control).Enabled = !readOnly;
			}
		}

		/// <summary>
		/// Whether the property is read-only for the editor's owner.
		/// </summary>
		protected virtual bool IsPropReadOnly(CxAbstractProperty prop, object form)
		{
			return IsPropertyReadOnly(form, prop);
		}

		/// <summary>
		/// A property is read-only when it is read-only or calculated itself, when its object is
		/// read-only (its own setting, or a lock another user holds on it or an ancestor), or when the
		/// sender (a grid editor owner, a grid editor, or a control inside a read-only owner) is
		/// read-only.
		/// </summary>
		public static bool IsPropertyReadOnly(object sender, CxAbstractProperty prop)
		{
			if (prop == null || prop.IsReadOnly || prop.IsCalculated || prop.Owner.IsReadOnly)
			{
				return true;
			}
			if (sender is CxGridEditor)
			{
				sender = ((CxGridEditor) sender).Owner;
			}
			if (sender is IxGridEditorOwner)
			{
				return ((IxGridEditorOwner) sender).ReadOnly;
			}
			for (Control control = sender as Control; control != null; control = control.Parent)
			{
				if (control is IxGridEditorOwner)
				{
					return ((IxGridEditorOwner) control).ReadOnly;
				}
			}
			return false;
		}

		#region Buttons
		/// <summary>
		/// Adds a button of the kind to the editor; returns it.
		/// </summary>
		protected EditorButton AddEditorButton(PersistentButtonEdit edit, ButtonPredefines kind)
		{
			if (edit == null)
			{
				return null;
			}
			EditorButton button = new EditorButton(kind);
			edit.Buttons.Add(button);
			return button;
		}

		/// <summary>
		/// The editor's first button of the kind, or null.
		/// </summary>
		protected EditorButton FindEditorButton(PersistentButtonEdit edit, ButtonPredefines kind)
		{
			if (edit != null && edit.Buttons != null)
			{
				foreach (EditorButton button in edit.Buttons)
				{
					if (button.Kind == kind)
					{
						return button;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Handles a click on a button of the kind: finds the property of the clicked editor and calls
		/// DoOnEditorButtonClick.
		/// </summary>
		protected void EditorButtonClick(object sender, ButtonClickEventArgs e, ButtonPredefines kind)
		{
			if (e.Button == null || e.Button.Kind != kind)
			{
				return;
			}
			CxAbstractProperty prop = FindSenderProperty(sender);
			if (prop != null)
			{
				DoOnEditorButtonClick(FindSenderOwner(sender), prop, sender as ButtonEdit, e.Button);
			}
		}

		/// <summary>
		/// Opens the property's edit dialog and puts the value chosen into the property and the editor.
		/// The sender is the editor's owner.
		/// </summary>
		public virtual void DoOnEditorButtonClick(object sender, CxAbstractProperty prop, ButtonEdit edit, EditorButton button)
		{
			IxPropertyEditDialog dialog = CreateEditDialog(prop);
			if (dialog == null)
			{
				return;
			}
			try
			{
				object value = edit != null ? edit.EditValue : prop.Value;
				if (dialog.Edit(sender, prop, value) && !IsPropertyReadOnly(sender, prop))
				{
					prop.Value = dialog.EditValue;
					if (edit != null)
					{
						edit.EditValue = dialog.EditValue;
					}
				}
			}
			finally
			{
				if (dialog is IDisposable)
				{
					((IDisposable) dialog).Dispose();
				}
			}
		}

		/// <summary>
		/// Buttons other than the glyph buttons of derived editors open the edit dialog.
		/// </summary>
		private void DialogButtonClick(object sender, ButtonClickEventArgs e)
		{
			if (e.Button != null && e.Button.Kind != ButtonPredefines.Glyph)
			{
				EditorButtonClick(sender, e, e.Button.Kind);
			}
		}

		protected CxAbstractProperty FindSenderProperty(object sender)
		{
			object key = FindSenderKey(sender);
			return key != null ? (CxAbstractProperty) m_ControlProperties[key] : null;
		}

		protected object FindSenderOwner(object sender)
		{
			object key = FindSenderKey(sender);
			return key != null ? m_ControlOwners[key] : sender;
		}

		/// <summary>
		/// The sender itself or, for a grid's in-place editor, the properties it shares with its
		/// repository item.
		/// </summary>
		private object FindSenderKey(object sender)
		{
			if (sender != null && m_ControlProperties.ContainsKey(sender))
			{
				return sender;
			}
			PersistentButtonEdit buttonEdit = GetButtonEditProperties(sender);
			if (buttonEdit != null && m_ControlProperties.ContainsKey(buttonEdit))
			{
				return buttonEdit;
			}
			return null;
		}

		protected static PersistentButtonEdit GetButtonEditProperties(object control)
		{
			if (control is RepositoryItemButtonEdit)
			{
				return ((RepositoryItemButtonEdit) control).Properties;
			}
			if (control is ButtonEdit)
			{
				return ((ButtonEdit) control).Properties;
			}
			return null;
		}
		#endregion

		#region Edit dialogs
		/// <summary>
		/// Class of the dialog editing the property: the PropertyEditDialogClassName attribute's, else
		/// the lookup browser for object references and the memo editor for long texts; null for the
		/// other properties.
		/// </summary>
		public static Type GetEditDialogType(CxAbstractProperty prop)
		{
			if (prop == null)
			{
				return null;
			}
			string className = prop.FindAttr("PropertyEditDialogClassName");
			if (CxUtils.NotEmpty(className))
			{
				return CxAbstractInspectorFrame.GetConsoleType(
					prop.FindAttr("PropertyEditDialogAssemblyFolder"), prop.FindAttr("PropertyEditDialogAssemblyName"), className);
			}
			if (prop is CxObjectReferenceProperty)
			{
				return typeof(CxLookupBrowseDialog);
			}
			if (prop.IsLongText)
			{
				return typeof(CxMemoEditDialog);
			}
			return null;
		}

		public static IxPropertyEditDialog CreateEditDialog(CxAbstractProperty prop)
		{
			Type type = GetEditDialogType(prop);
			return type != null ? (IxPropertyEditDialog) CxUtils.CreateInstance(type) : null;
		}

		/// <summary>
		/// Whether the dialog button of a read-only property stays usable: the dialog class says so
		/// through a static IsButtonVisibleWhenReadOnly method.
		/// </summary>
		public static bool IsEditDialogShownWhenReadOnly(CxAbstractProperty prop)
		{
			Type type = GetEditDialogType(prop);
			MethodInfo method = type != null ?
				type.GetMethod("IsButtonVisibleWhenReadOnly", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null) : null;
			return method != null && (bool) method.Invoke(null, null);
		}
		#endregion
	}
}
