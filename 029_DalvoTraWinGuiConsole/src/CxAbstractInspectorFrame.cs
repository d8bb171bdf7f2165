using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;

using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Base of the object, children and property inspectors of the console. An inspector shows one
	/// displayable (a repository object or an application); its class is named by the displayable's
	/// console attributes, see Create. The inspector answers the action controller for the focused
	/// object, supplies custom editors to its grid editor and keeps a state that the host hands to the
	/// next inspector of the same kind.
	/// </summary>
	public class CxAbstractInspectorFrame : PrileRexFrame, IxActionControllerOwner, IxGridEditorOwner, IxBarItemProvider
	{
		/// <summary>
		/// The displayable shown by the inspector.
		/// </summary>
		protected IxDisplayable m_Displayable;
		/// <summary>
		/// The displayable as a repository object; null when an application is shown.
		/// </summary>
		protected CxRepositoryObject m_Object;
		/// <summary>
		/// The object whose children grid hosts this inspector (set by paged and divided parents).
		/// </summary>
		protected CxRepositoryObject m_GridParent;
		protected bool m_ReadOnly = false;
		/// <summary>
		/// Nesting count of BeginUpdateData/EndUpdateData.
		/// </summary>
		protected int m_UpdateDataCount = 0;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CxAbstractInspectorFrame()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public CxAbstractInspectorFrame(IxDisplayable obj) : this()
		{
			m_Displayable = obj;
			m_Object = obj as CxRepositoryObject;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Creation
		/// <summary>
		/// Creates the inspector of the given kind for the displayable: the class, assembly and folder
		/// come from its console attributes (e.g. ObjectInspectorClassName, ObjectInspectorAssemblyName,
		/// ObjectInspectorAssemblyFolder); the class needs a constructor taking one IxDisplayable. The
		/// state objects are handed to SetStateObject.
		/// </summary>
		public static CxAbstractInspectorFrame Create(IxDisplayable obj, NxInspectorType inspectorType, object[] stateObjects)
		{
			string className = FindConsoleAttr(obj, GetClassNameAttrName(inspectorType));
			string assemblyName = FindConsoleAttr(obj, GetAttrName(inspectorType, "AssemblyName"));
			string folderName = FindConsoleAttr(obj, GetAttrName(inspectorType, "AssemblyFolder"));
			if (CxUtils.IsEmpty(className))
			{
				className = GetDefaultClassName(inspectorType);
			}

			Type type = GetConsoleType(folderName, assemblyName, className);
			CxAbstractInspectorFrame frame = (CxAbstractInspectorFrame) CxUtils.CreateInstance(
				type, new Type[] { typeof(IxDisplayable) }, new object[] { obj });
			frame.SetStateObject(stateObjects);
			return frame;
		}

		/// <summary>
		/// The console attribute's value, or null when the displayable has no such attribute.
		/// </summary>
		public static string FindConsoleAttr(IxDisplayable obj, string attrName)
		{
			return obj != null && obj.HasConsoleAttr(attrName) ? obj.GetConsoleAttr(attrName) : null;
		}

		/// <summary>
		/// The class named by a folder, assembly and class name of console attributes. Classes of the
		/// console itself (no assembly, or this assembly's name) are taken from this assembly, wherever
		/// it was started from.
		/// </summary>
		public static Type GetConsoleType(string folderName, string assemblyName, string className)
		{
			Assembly ownAssembly = typeof(CxAbstractInspectorFrame).Assembly;
			Type type;
			if (CxUtils.IsEmpty(assemblyName) ||
				String.Compare(System.IO.Path.GetFileNameWithoutExtension(assemblyName), ownAssembly.GetName().Name, true) == 0)
			{
				type = ownAssembly.GetType(className);
			}
			else
			{
				type = CxUtils.GetType(folderName, assemblyName, className);
			}
			if (type == null)
			{
				throw new ExException("Class \"" + className + "\" not found.");
			}
			return type;
		}

		/// <summary>
		/// Name of the console attribute holding the inspector class of the given kind.
		/// </summary>
		public static string GetClassNameAttrName(NxInspectorType inspectorType)
		{
			return GetAttrName(inspectorType, "ClassName");
		}

		/// <summary>
		/// Console attribute name: the kind's prefix followed by ClassName, AssemblyName or
		/// AssemblyFolder (see CxConsoleAttr).
		/// </summary>
		protected static string GetAttrName(NxInspectorType inspectorType, string suffix)
		{
			switch (inspectorType)
			{
				case NxInspectorType.Object:
					return "ObjectInspector" + suffix;
				case NxInspectorType.Children:
					return "ChildrenInspector" + suffix;
				case NxInspectorType.Property:
					return "PropertyInspector" + suffix;
			}
			throw new ExException("CxAbstractInspectorFrame: unknown inspector type " + inspectorType.ToString() + ".");
		}

		/// <summary>
		/// Class used when the displayable names no inspector class of that kind.
		/// </summary>
		protected static string GetDefaultClassName(NxInspectorType inspectorType)
		{
			switch (inspectorType)
			{
				case NxInspectorType.Children:
					return typeof(CxDefaultChildrenInspectorFrame).FullName;
				case NxInspectorType.Property:
					return typeof(CxPropertyInspectorFrame).FullName;
			}
			return typeof(CxDefaultObjectInspectorFrame).FullName;
		}

		/// <summary>
		/// Returns the inspector holding the grid, or null.
		/// </summary>
		public static CxAbstractInspectorFrame FindInspector(GridControl grid)
		{
			Control control = grid;
			while (control != null && !(control is Form))
			{
				if (control is CxAbstractInspectorFrame)
				{
					return (CxAbstractInspectorFrame) control;
				}
				control = control.Parent;
			}
			return null;
		}
		#endregion

		#region State
		/// <summary>
		/// Returns the objects describing the state of the inspector (selected page, selected group...);
		/// subclasses append theirs to the base list. Never null.
		/// </summary>
		public virtual object[] GetStateObject()
		{
			return new object[0];
		}

		/// <summary>
		/// Takes the state objects of a former inspector; each subclass picks the objects of its own
		/// types with FindObjectsByType. The list may be null.
		/// </summary>
		public virtual void SetStateObject(object[] stateObjects)
		{
		}

		/// <summary>
		/// Returns the members of the collection that are instances of the type, in their order.
		/// </summary>
		protected object[] FindObjectsByType(ICollection collection, Type type)
		{
			ArrayList list = new ArrayList();
			if (collection != null)
			{
				foreach (object obj in collection)
				{
					if (type.IsInstanceOfType(obj))
					{
						list.Add(obj);
					}
				}
			}
			return list.ToArray();
		}
		#endregion

		#region Data update
		/// <summary>
		/// Starts a bulk change of the shown data; calls nest and must be paired with EndUpdateData.
		/// </summary>
		public virtual void BeginUpdateData()
		{
			m_UpdateDataCount++;
		}

		public virtual void EndUpdateData()
		{
			if (m_UpdateDataCount > 0)
			{
				m_UpdateDataCount--;
			}
		}

		public bool IsDataUpdating
		{
			get { return m_UpdateDataCount > 0; }
		}
		#endregion

		#region Actions
		/// <summary>
		/// Object the action applies to while the inspector has the focus: the shown object.
		/// </summary>
		public virtual IxRepositoryActionOwner GetActiveObject(string actionCode)
		{
			return Object;
		}

		/// <summary>
		/// Object a clipboard action started in the inspector applies to. Null leaves the action to the
		/// focused control (e.g. copying a grid cell).
		/// </summary>
		public virtual IxRepositoryActionOwner GetObjectForClipboardAction(IxRepositoryActionOwner activeObject, string actionCode)
		{
			return null;
		}

		/// <summary>
		/// Whether an object created while this inspector has the focus takes the tree selection.
		/// </summary>
		public virtual bool NewObjectShouldBeSelectedInTree(CxRepositoryObject obj)
		{
			return false;
		}

		/// <summary>
		/// Brings the action states of the hosting form up to date.
		/// </summary>
		public virtual void SynchronizeActions()
		{
			CxConsoleMainForm form = FindForm() as CxConsoleMainForm;
			if (form != null)
			{
				form.SynchronizeActions();
			}
		}
		#endregion

		#region IxGridEditorOwner
		public virtual RepositoryItem CreateCustomEditor(CxGridEditor sender, CxAbstractProperty prop)
		{
			return null;
		}

		public virtual RepositoryItem CreateObjectCustomEditor(CxGridEditor sender, CxRepositoryObject obj, CxAbstractProperty prop)
		{
			return null;
		}

		public virtual void DoAfterCreateEditor(CxGridEditor sender, CxRepositoryObject obj, CxAbstractProperty prop, RepositoryItem editor)
		{
		}

		public virtual NxGridEditorOwnerType GetOwnerType()
		{
			return NxGridEditorOwnerType.Custom;
		}

		/// <summary>
		/// A read-only inspector shows its data without letting it be changed.
		/// </summary>
		public virtual bool ReadOnly
		{
			get { return m_ReadOnly; }
			set { m_ReadOnly = value; }
		}
		#endregion

		#region IxBarItemProvider
		/// <summary>
		/// Bar items the inspector adds to the hosting form's bars; none by default.
		/// </summary>
		public virtual IList GetProvidedBarItems()
		{
			return null;
		}

		public virtual bool GetProvidedItemBeginGroup(BarItem item)
		{
			return false;
		}

		public virtual string GetProvidedSubItemName()
		{
			return null;
		}

		public virtual ItemClickEventHandler GetBarItemClickEventHandler()
		{
			return null;
		}

		public virtual ImageList GetProvidedBarItemsImageList()
		{
			return null;
		}

		public virtual string GetProvidedBarItemsImageListName()
		{
			return null;
		}

		public virtual void DoProvidedItemInit(BarManager barManager, BarItem createdItem, BarItem providerItem)
		{
		}

		public virtual void DoProvidedItemUpdate(BarManager barManager, BarItem createdItem, BarItem providerItem)
		{
		}

		public virtual void DoProvidedItemRemove(BarManager barManager, BarItem createdItem, BarItem providerItem)
		{
		}
		#endregion

		/// <summary>
		/// The shown repository object, or null when the displayable is not one.
		/// </summary>
		public CxRepositoryObject Object
		{
			get { return GetObject(); }
		}

		protected virtual CxRepositoryObject GetObject()
		{
			return m_Object;
		}

		/// <summary>
		/// The object whose children grid hosts this inspector, if any.
		/// </summary>
		public CxRepositoryObject GridParent
		{
			get { return m_GridParent; }
			set { m_GridParent = value; }
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "CxAbstractInspectorFrame";
		}
		#endregion
	}
}
