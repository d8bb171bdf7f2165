using System;
using System.Collections;
using System.Collections.Specialized;

using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Gives each property cell of a grid the repository editor fitting the property: a check box for
	/// boolean values, a list of the domain's codes, a button opening the property's edit dialog (lookup
	/// browser, memo editor or the dialog its attributes name) and a text editor otherwise. The owner
	/// may supply its own editor for a property and adjust each editor created; the object's property
	/// editor (see CxPropertyEditor) is bound to every editor. Editors are created once per property and
	/// kept in the grid's repository until the grid editor is disposed.
	/// </summary>
	public class CxGridEditor : IDisposable
	{
		protected IxGridEditorOwner m_Owner;
		protected PersistentRepository m_Repository;
		protected RepositoryItemTextEdit m_DefaultEditor;
		/// <summary>
		/// Editor created for each property (a CxAbstractProperty belongs to one object).
		/// </summary>
		protected Hashtable m_Editors = new Hashtable();
		/// <summary>
		/// Property editor of each object whose properties got an editor.
		/// </summary>
		protected Hashtable m_PropertyEditors = new Hashtable();
		/// <summary>
		/// Editors created here, disposed with the grid editor.
		/// </summary>
		protected ArrayList m_CreatedEditors = new ArrayList();

		public CxGridEditor(IxGridEditorOwner owner, PersistentRepository repository, RepositoryItemTextEdit defaultEditor)
		{
			m_Owner = owner;
			m_Repository = repository;
			m_DefaultEditor = defaultEditor;
		}

		public virtual void Dispose()
		{
			foreach (CxPropertyEditor propertyEditor in m_PropertyEditors.Values)
			{
				propertyEditor.Dispose();
			}
			m_PropertyEditors.Clear();
			foreach (RepositoryItem editor in m_CreatedEditors)
			{
				editor.Dispose();
			}
			m_CreatedEditors.Clear();
			m_Editors.Clear();
		}

		/// <summary>
		/// The editor of the object's property; the default editor when the object has no such property.
		/// </summary>
		public RepositoryItem GetEditor(object obj, string propertyName)
		{
			CxAbstractProperty prop = FindProperty(obj, propertyName);
			if (prop == null)
			{
				return m_DefaultEditor;
			}
			RepositoryItem editor = (RepositoryItem) m_Editors[prop];
			if (editor == null)
			{
				editor = CreateEditor(prop);
				m_Editors[prop] = editor;
			}
			else if (GetPropertyEditor(prop.Owner) != null)
			{
				// The property may have become editable since, e.g. its project was opened.
				GetPropertyEditor(prop.Owner).UpdateReadOnlyState(prop, editor, this);
			}
			return editor;
		}

		/// <summary>
		/// Whether the cell of the object's property may not be edited: the property is missing or
		/// read-only, unless its edit dialog may still be opened to view the value.
		/// </summary>
		public bool IsReadOnly(object obj, string propertyName)
		{
			CxAbstractProperty prop = FindProperty(obj, propertyName);
			if (prop == null)
			{
				return true;
			}
			return CxPropertyEditor.IsPropertyReadOnly(this, prop) && !CxPropertyEditor.IsEditDialogShownWhenReadOnly(prop);
		}

		protected virtual CxAbstractProperty FindProperty(object obj, string propertyName)
		{
			CxRepositoryObject repositoryObject = obj as CxRepositoryObject;
			return repositoryObject != null && CxUtils.NotEmpty(propertyName) ? repositoryObject.FindProperty(propertyName) : null;
		}

		/// <summary>
		/// Creates the property's editor: the owner's custom one, else the standard one; then binds the
		/// property editor and lets the owner adjust it.
		/// </summary>
		protected virtual RepositoryItem CreateEditor(CxAbstractProperty prop)
		{
			CxRepositoryObject obj = prop.Owner;
			RepositoryItem editor = m_Owner.CreateObjectCustomEditor(this, obj, prop);
			if (editor == null)
			{
				editor = m_Owner.CreateCustomEditor(this, prop);
			}
			if (editor == null)
			{
				editor = CreateStandardEditor(prop);
				m_CreatedEditors.Add(editor);
			}
			if (editor != m_DefaultEditor)
			{
				m_Repository.Items.AddRange(new RepositoryItem[] { editor });
			}
			CxPropertyEditor propertyEditor = GetPropertyEditor(obj);
			if (propertyEditor != null)
			{
				propertyEditor.InitControl(prop, editor, this);
			}
			m_Owner.DoAfterCreateEditor(this, obj, prop, editor);
			return editor;
		}

		protected virtual RepositoryItem CreateStandardEditor(CxAbstractProperty prop)
		{
			if (CxPropertyEditor.GetEditDialogType(prop) != null)
			{
				RepositoryItemButtonEdit buttonEdit = new RepositoryItemButtonEdit();
				buttonEdit.Properties.Buttons.Add(new EditorButton(ButtonPredefines.Combo));
				if (!prop.IsLongText)
				{
					buttonEdit.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
				}
				return buttonEdit;
			}
			if (prop is CxBoolProperty)
			{
				return new RepositoryItemCheckEdit();
			}
			if (prop is CxDomainProperty)
			{
				RepositoryItemComboBox comboBox = new RepositoryItemComboBox();
				NameValueCollection values = ((CxDomainProperty) prop).GetValues();
				if (values != null)
				{
					comboBox.Properties.Items.AddRange(values.AllKeys);
				}
				comboBox.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
				return comboBox;
			}
			// A button editor without buttons edits like a text editor and lets property editors add
			// their own buttons.
			RepositoryItemButtonEdit textEdit = new RepositoryItemButtonEdit();
			textEdit.Properties.Buttons.RemoveRange(0, textEdit.Properties.Buttons.Count);
			return textEdit;
		}

		protected CxPropertyEditor GetPropertyEditor(CxRepositoryObject obj)
		{
			CxPropertyEditor propertyEditor = (CxPropertyEditor) m_PropertyEditors[obj];
			if (propertyEditor == null)
			{
				propertyEditor = CxPropertyEditor.Create(obj);
				m_PropertyEditors[obj] = propertyEditor;
			}
			return propertyEditor;
		}

		public IxGridEditorOwner Owner
		{
			get { return m_Owner; }
		}
	}
}
