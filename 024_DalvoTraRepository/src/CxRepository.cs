using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using DalvoTra.Utils;

namespace DalvoTra.Repository
{
	/// <summary>
	/// The repository: the metadata of the applications, classes, properties and actions read
	/// through a repository reader, the applications, and every object loaded from or added to
	/// the repository database.
	/// </summary>
	/// <remarks>
	/// Load reads the metadata and creates the applications. Objects are loaded lazily, per
	/// application (CxRepositoryApplication.Load) and per object (CxRepositoryObject.LoadChildren).
	/// Save writes every changed object in one transaction of the reader.
	/// </remarks>
	public partial class CxRepository : IEnumerable, IxValidatable
	{
		#region Fields

		protected string m_ConsoleCd;
		protected CxAbstractRepositoryReader m_Reader;
		protected CxRepositoryApplicationCollection m_Applications = new CxRepositoryApplicationCollection();
		protected CxRepositoryActionCollection m_Actions = new CxRepositoryActionCollection();
		/// <summary>
		/// Every object in memory, keyed by its id.
		/// </summary>
		protected Hashtable m_ObjectList = new Hashtable();
		protected CxRepositoryObjectCollection m_NonApplicationObjects = new CxRepositoryObjectCollection();
		/// <summary>
		/// Objects in the Inserted, Modified or Deleted state, as keys.
		/// </summary>
		protected Hashtable m_ChangedObjects = new Hashtable();
		protected ArrayList m_ValidateResult = new ArrayList();
		protected PrileRexProgressIndicator m_ProgressIndicator;
		protected bool m_IsLoaded;
		protected bool m_IsDisposed;
		protected bool m_IgnoreClassNames;
		protected bool m_IgnoreApplicationAssemblyFolder;
		protected bool m_IsNonEncryptedImportExportDataUsed;
		protected bool m_ReceiveExternalChangeNotification;
		protected string m_CallerName = "";
		protected bool m_SaveValidStateToDatabase = true;

		// Metadata, as read by Load.
		protected DataTable m_ClassesTable;
		protected DataTable m_ClassInheritanceTable;
		protected DataTable m_PropertiesTable;
		protected DataTable m_LookupLocationTable;
		protected DataTable m_ClassActionsTable;
		protected DataTable m_ConsoleAttrValuesTable;
		protected CxRepositoryDomainCache m_DomainCache = new CxRepositoryDomainCache();
		/// <summary>
		/// Class code to CxClassDescCacheItem, filled on first use of a class.
		/// </summary>
		protected Hashtable m_ClassCache = new Hashtable();
		/// <summary>
		/// Class code to CxClassDesc, filled on first use of a class.
		/// </summary>
		protected Hashtable m_ClassDescs = new Hashtable();
		/// <summary>
		/// Class code to the list of its ancestor codes, nearest first.
		/// </summary>
		protected Hashtable m_Ancestors = new Hashtable();

		#endregion

		#region Constructor, Load, Save, Dispose

		/// <summary>
		/// Creates a repository reading through the given reader; consoleCd selects the console
		/// attributes (e.g. "WinGuiConsole"). Nothing is read before Load.
		/// </summary>
		public CxRepository(string consoleCd, CxAbstractRepositoryReader reader)
		{
			m_ConsoleCd = consoleCd;
			m_Reader = reader;
			m_ProgressIndicator = new PrileRexProgressIndicator(this, "", null, false);
		}

		/// <summary>
		/// Reads the metadata tables and creates one application per application row. A second
		/// call does nothing.
		/// </summary>
		public void Load()
		{
			if (m_IsLoaded) return;
			m_ClassesTable = m_Reader.ReadClassesTable();
			m_ClassInheritanceTable = m_Reader.ReadClassInheritanceTable();
			m_PropertiesTable = m_Reader.ReadPropertiesTable();
			m_LookupLocationTable = m_Reader.ReadLookupLocationTable();
			m_ClassActionsTable = m_Reader.ReadClassActionsTable();
			m_ConsoleAttrValuesTable = m_Reader.ReadConsoleAttrValuesTable(m_ConsoleCd);
			m_DomainCache.FillFromDataTable(m_Reader.ReadDomainsTable());

			foreach (DataRow row in m_Reader.ReadActionsTable().Rows)
			{
				new CxRepositoryAction(this, m_Actions, row);
			}
			DataTable appActions = m_Reader.ReadApplicationActionsTable();
			foreach (DataRow appRow in m_Reader.ReadApplicationsTable().Rows)
			{
				DataRow[] actionRows = SelectRows(appActions, "Application_Cd", CxRepositoryApplication.GetCode(appRow));
				CxRepositoryApplication.Create(new CxRepositoryApplicationDesc(this, appRow, actionRows));
			}
			m_IsLoaded = true;
		}

		/// <summary>
		/// Writes every changed object of the loaded applications.
		/// </summary>
		public void Save()
		{
			SaveObjectList(GetChangedObjects(null, null));
		}

		/// <summary>
		/// Disposes the applications with their objects (releasing exclusive locks), then closes the
		/// reader.
		/// </summary>
		public void Dispose()
		{
			if (m_IsDisposed) return;
			CxRepositoryApplication[] apps = new CxRepositoryApplication[m_Applications.Count];
			m_Applications.CopyTo(apps, 0);
			foreach (CxRepositoryApplication app in apps)
			{
				app.Dispose();
			}
			m_NonApplicationObjects.Dispose();
			m_DomainCache.Dispose();
			m_Reader.Dispose();
			m_IsDisposed = true;
		}

		/// <summary>
		/// True when every loaded application agrees to close.
		/// </summary>
		public bool CanClose()
		{
			foreach (CxRepositoryApplication app in m_Applications)
			{
				if (!app.CanClose()) return false;
			}
			return true;
		}

		/// <summary>
		/// Asks every loaded application whether the repository may be saved; they throw if not.
		/// </summary>
		public void CheckSavePermission()
		{
			foreach (CxRepositoryApplication app in m_Applications)
			{
				if (app.IsLoaded) app.CheckSavePermission();
			}
		}

		#endregion

		#region Properties

		public CxAbstractRepositoryReader Reader { get { return m_Reader; } }
		public CxRepositoryApplicationCollection Applications { get { return m_Applications; } }
		/// <summary>
		/// Every action of the repository, keyed by code.
		/// </summary>
		public CxRepositoryActionCollection Actions { get { return m_Actions; } }
		public Hashtable ObjectList { get { return m_ObjectList; } }
		/// <summary>
		/// Objects of classes that belong to no application; they are never saved.
		/// </summary>
		public CxRepositoryObjectCollection NonApplicationObjects { get { return m_NonApplicationObjects; } }
		public bool IsDisposed { get { return m_IsDisposed; } }

		/// <summary>
		/// True when some object has changes to save.
		/// </summary>
		public bool IsModified
		{
			get
			{
				foreach (CxRepositoryObject obj in m_ChangedObjects.Keys)
				{
					if (obj.IsModified) return true;
				}
				return false;
			}
		}

		/// <summary>
		/// When true, applications and objects are created as the base classes of this assembly
		/// instead of the classes named in the repository.
		/// </summary>
		public bool IgnoreClassNames
		{
			get { return m_IgnoreClassNames; }
			set { m_IgnoreClassNames = value; }
		}

		/// <summary>
		/// When true, the assemblies of applications and objects are looked up without the
		/// application folder.
		/// </summary>
		public bool IgnoreApplicationAssemblyFolder
		{
			get { return m_IgnoreApplicationAssemblyFolder; }
			set { m_IgnoreApplicationAssemblyFolder = value; }
		}

		/// <summary>
		/// When true, export data is plain XML text; otherwise it is encrypted.
		/// </summary>
		public bool IsNonEncryptedImportExportDataUsed
		{
			get { return m_IsNonEncryptedImportExportDataUsed; }
			set { m_IsNonEncryptedImportExportDataUsed = value; }
		}

		public bool ReceiveExternalChangeNotification
		{
			get { return m_ReceiveExternalChangeNotification; }
			set { m_ReceiveExternalChangeNotification = value; }
		}

		public string CallerName
		{
			get { return m_CallerName; }
			set { m_CallerName = value; }
		}

		/// <summary>
		/// Whether predefined objects may be edited. Never here: editing them would also lift the
		/// licence-based visibility filter of the applications.
		/// </summary>
		public bool EditPredefinedItems
		{
			get { return false; }
		}

		/// <summary>
		/// When true, the valid state of objects is stored with them (Invalid_State).
		/// </summary>
		public bool SaveValidStateToDatabase
		{
			get { return m_SaveValidStateToDatabase; }
			set { m_SaveValidStateToDatabase = value; }
		}

		/// <summary>
		/// The active progress indicator; an inactive one when no process has set its own.
		/// </summary>
		public PrileRexProgressIndicator ProgressIndicator
		{
			get { return m_ProgressIndicator; }
			set { m_ProgressIndicator = value; }
		}

		#endregion

		#region IEnumerable, IxValidatable

		/// <summary>
		/// Walks the loaded objects of the loaded applications.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return new CxRepositoryObjectEnumerator(this);
		}

		public IList ValidateResult { get { return m_ValidateResult; } }

		/// <summary>
		/// Validates the loaded root objects of every loaded application.
		/// </summary>
		public bool Validate()
		{
			return ValidateObjects(GetRootObjects());
		}

		public bool ValidateBeforeSave()
		{
			return ValidateObjectsBeforeSave(GetRootObjects());
		}

		/// <summary>
		/// Validates each active object of the list with its children; ValidateResult gets all
		/// their messages.
		/// </summary>
		public bool ValidateObjects(IList objs)
		{
			return ValidateObjects(objs, false);
		}

		public bool ValidateObjectsBeforeSave(IList objs)
		{
			return ValidateObjects(objs, true);
		}

		protected bool ValidateObjects(IList objs, bool beforeSave)
		{
			bool result = true;
			m_ValidateResult.Clear();
			foreach (CxRepositoryObject obj in objs)
			{
				if (obj.IsActive)
				{
					if (!(beforeSave ? obj.ValidateBeforeSave() : obj.Validate())) result = false;
					m_ValidateResult.AddRange(obj.ValidateResult);
				}
			}
			return result;
		}

		protected IList GetRootObjects()
		{
			ArrayList result = new ArrayList();
			foreach (CxRepositoryApplication app in m_Applications)
			{
				if (app.IsLoaded) result.AddRange(app.Objects);
			}
			return result;
		}

		#endregion

		#region Metadata

		/// <summary>
		/// The rows of the table whose column holds the value, in table order.
		/// </summary>
		protected static DataRow[] SelectRows(DataTable table, string column, string value)
		{
			ArrayList result = new ArrayList();
			foreach (DataRow row in table.Rows)
			{
				if (row[column].ToString() == value) result.Add(row);
			}
			return (DataRow[])result.ToArray(typeof(DataRow));
		}

		/// <summary>
		/// The ancestors of the class, nearest first (Class_Inheritance holds one row per class and
		/// ancestor, Ancestor_Sqk 1 being the nearest).
		/// </summary>
		protected ArrayList GetAncestors(string classCd)
		{
			ArrayList result = (ArrayList)m_Ancestors[classCd];
			if (result == null)
			{
				result = new ArrayList();
				DataRow[] rows = SelectRows(m_ClassInheritanceTable, "Class_Cd", classCd);
				int[] keys = new int[rows.Length];
				for (int i = 0; i < rows.Length; i++)
				{
					keys[i] = Convert.ToInt32(rows[i]["Ancestor_Sqk"]);
				}
				Array.Sort(keys, rows);
				foreach (DataRow row in rows)
				{
					result.Add(row["Ancestor_Class_Cd"].ToString());
				}
				m_Ancestors[classCd] = result;
			}
			return result;
		}

		/// <summary>
		/// The class itself, then its ancestors, nearest first.
		/// </summary>
		protected ArrayList GetClassChain(string classCd)
		{
			ArrayList result = new ArrayList();
			result.Add(classCd);
			result.AddRange(GetAncestors(classCd));
			return result;
		}

		/// <summary>
		/// Rows of the table for the class and its ancestors; a row of a nearer class hides the rows
		/// of farther ones with the same key.
		/// </summary>
		protected DataRow[] GetInheritedRows(DataTable table, string classCd, string keyColumn)
		{
			ArrayList result = new ArrayList();
			Hashtable keys = new Hashtable();
			foreach (string cd in GetClassChain(classCd))
			{
				foreach (DataRow row in SelectRows(table, "Class_Cd", cd))
				{
					string key = row[keyColumn].ToString();
					if (!keys.ContainsKey(key))
					{
						keys[key] = true;
						result.Add(row);
					}
				}
			}
			return (DataRow[])result.ToArray(typeof(DataRow));
		}

		protected CxClassDescCacheItem GetClassCacheItem(string classCd)
		{
			CxClassDescCacheItem item = (CxClassDescCacheItem)m_ClassCache[classCd];
			if (item == null)
			{
				DataRow[] rows = SelectRows(m_ClassesTable, "Class_Cd", classCd);
				if (rows.Length == 0)
					throw new ExRepositoryException("Class \"" + classCd + "\" is not described in the repository.");
				item = new CxClassDescCacheItem();
				item.ClassRow = rows[0];
				item.PropertyRows = GetInheritedRows(m_PropertiesTable, classCd, "Property_Cd");
				item.ActionRows = GetInheritedRows(m_ClassActionsTable, classCd, "Action_Cd");
				item.CanBeReferenced = NxBoolEx.Unknown;
				m_ClassCache[classCd] = item;
			}
			return item;
		}

		/// <summary>
		/// The description of the class, built once.
		/// </summary>
		protected internal CxClassDesc GetClassDesc(string classCd)
		{
			CxClassDesc desc = (CxClassDesc)m_ClassDescs[classCd];
			if (desc == null)
			{
				desc = new CxClassDesc(this);
				desc.Init(GetClassDescRow(classCd));
				m_ClassDescs[classCd] = desc;
			}
			return desc;
		}

		public DataRow GetClassDescRow(string classCd)
		{
			return GetClassCacheItem(classCd).ClassRow;
		}

		/// <summary>
		/// The property rows of the class, its ancestors' included.
		/// </summary>
		public DataRow[] GetPropertyDescRows(string classCd)
		{
			return GetClassCacheItem(classCd).PropertyRows;
		}

		/// <summary>
		/// The action rows of the class, its ancestors' included.
		/// </summary>
		public DataRow[] GetClassActionDescRows(string classCd)
		{
			return GetClassCacheItem(classCd).ActionRows;
		}

		/// <summary>
		/// A field of the row describing the property, or "" when the class has no such property.
		/// </summary>
		public string GetPropertyDescField(string classCd, string propCd, string fieldName)
		{
			foreach (DataRow row in GetPropertyDescRows(classCd))
			{
				if (row["Property_Cd"].ToString() == propCd) return row[fieldName].ToString();
			}
			return "";
		}

		public string GetClassCaption(string classCd)
		{
			return GetClassDescRow(classCd)["Class_Caption"].ToString();
		}

		/// <summary>
		/// The application the class belongs to, or null.
		/// </summary>
		public CxRepositoryApplication GetApplication(string classCd)
		{
			return m_Applications.Find(GetClassDescRow(classCd)["Application_Cd"].ToString());
		}

		/// <summary>
		/// True when classCd is ancestorCd or inherits from it.
		/// </summary>
		public bool IsInheritedFrom(string classCd, string ancestorCd)
		{
			return classCd == ancestorCd || GetAncestors(classCd).Contains(ancestorCd);
		}

		/// <summary>
		/// True when some object reference property may refer to objects of the class.
		/// </summary>
		public bool CanBeReferenced(string classCd)
		{
			CxClassDescCacheItem item = GetClassCacheItem(classCd);
			if (item.CanBeReferenced == NxBoolEx.Unknown)
			{
				item.CanBeReferenced = NxBoolEx.False;
				foreach (DataRow row in m_PropertiesTable.Rows)
				{
					string refClassCd = row["Ref_Class_Cd"].ToString();
					if (row["Is_Object_Ref"].ToString() == "Y" && CxUtils.NotEmpty(refClassCd) && IsInheritedFrom(classCd, refClassCd))
					{
						item.CanBeReferenced = NxBoolEx.True;
						break;
					}
				}
			}
			return item.CanBeReferenced == NxBoolEx.True;
		}

		/// <summary>
		/// The lookup locations of an object reference property (Lookup_Locations rows of the
		/// class and property in Lookup_Location_Sqk order); an empty array when it has none.
		/// </summary>
		public CxLookupLocation[] GetLookupLocationArray(string classCd, string propCd)
		{
			CxPropertyDescCacheItem item = GetClassCacheItem(classCd).GetCachedPropertyDesc(propCd);
			if (item.LookupLocations == null)
			{
				ArrayList rows = new ArrayList();
				foreach (DataRow row in SelectRows(m_LookupLocationTable, "Class_Cd", classCd))
				{
					if (row["Property_Cd"].ToString() == propCd) rows.Add(row);
				}
				DataRow[] sorted = (DataRow[])rows.ToArray(typeof(DataRow));
				int[] keys = new int[sorted.Length];
				for (int i = 0; i < sorted.Length; i++)
				{
					keys[i] = Convert.ToInt32(sorted[i]["Lookup_Location_Sqk"]);
				}
				Array.Sort(keys, sorted);
				item.LookupLocations = new CxLookupLocation[sorted.Length];
				for (int i = 0; i < sorted.Length; i++)
				{
					DataRow row = sorted[i];
					item.LookupLocations[i] = new CxLookupLocation(row["Scope_Class_Cd"].ToString(), row["Location_Path"].ToString(),
						row["Scope_Property_Cd"].ToString(), CxUtils.ParseInt(row["Scope_Depth"], 0));
				}
			}
			return item.LookupLocations;
		}

		/// <summary>
		/// The values of a domain, code to name; null for an unknown domain.
		/// </summary>
		public NameValueCollection GetDomainValues(string domainCd)
		{
			return m_DomainCache.GetDomainValues(domainCd);
		}

		#endregion

		#region Console attributes

		/// <summary>
		/// Adds to the list the console attributes (Gui_Console_Attr_Values of this console) of the
		/// given kind whose key columns match; a null key matches anything, "" matches only an
		/// empty column. Attributes already in the list are kept.
		/// </summary>
		protected void AddConsoleAttrs(NameValueCollection list, NxConsoleAttrType type, string appCd, string classCd,
			string actionCd, string propClassCd, string propCd)
		{
			string[] columns = { "Application_Cd", "Class_Cd", "Action_Cd", "Property_Class_Cd", "Property_Cd" };
			string[] values = { appCd, classCd, actionCd, propClassCd, propCd };
			foreach (DataRow row in SelectRows(m_ConsoleAttrValuesTable, "Attr_Type_Cd", type.ToString()))
			{
				bool match = true;
				for (int i = 0; i < columns.Length && match; i++)
				{
					match = values[i] == null || row[columns[i]].ToString() == values[i];
				}
				string attrCd = row["Gui_Console_Attr_Cd"].ToString();
				if (match && list[attrCd] == null) list[attrCd] = row["Attr_Value"].ToString();
			}
		}

		/// <summary>
		/// Class attributes of the class and its ancestors, the nearest winning, then the console's
		/// defaults (rows of no application and no class).
		/// </summary>
		public NameValueCollection GetClassConsoleAttrList(string classCd)
		{
			CxClassDescCacheItem item = GetClassCacheItem(classCd);
			if (item.ConsoleAttrs == null)
			{
				item.ConsoleAttrs = new NameValueCollection();
				foreach (string cd in GetClassChain(classCd))
				{
					AddConsoleAttrs(item.ConsoleAttrs, NxConsoleAttrType.Class, null, cd, null, null, null);
				}
				AddConsoleAttrs(item.ConsoleAttrs, NxConsoleAttrType.Class, "", "", null, null, null);
			}
			return item.ConsoleAttrs;
		}

		/// <summary>
		/// Application attributes: class attributes with the application code and no class, then the
		/// console's defaults.
		/// </summary>
		public NameValueCollection GetApplicationConsoleAttrList(string appCd)
		{
			NameValueCollection result = new NameValueCollection();
			AddConsoleAttrs(result, NxConsoleAttrType.Class, appCd, "", null, null, null);
			AddConsoleAttrs(result, NxConsoleAttrType.Class, "", "", null, null, null);
			return result;
		}

		/// <summary>
		/// Attributes of the property of the class, then those of its property class.
		/// </summary>
		public NameValueCollection GetPropertyConsoleAttrList(string propertyClassCd, string classCd, string propCd)
		{
			CxPropertyDescCacheItem item = GetClassCacheItem(classCd).GetCachedPropertyDesc(propCd);
			if (item.ConsoleAttrs == null)
			{
				item.ConsoleAttrs = new NameValueCollection();
				AddConsoleAttrs(item.ConsoleAttrs, NxConsoleAttrType.Property, null, classCd, null, null, propCd);
				AddConsoleAttrs(item.ConsoleAttrs, NxConsoleAttrType.Property, null, "", null, propertyClassCd, "");
			}
			return item.ConsoleAttrs;
		}

		/// <summary>
		/// Attributes of the action for the class and its ancestors, then those of the action alone,
		/// then the defaults of every action.
		/// </summary>
		public NameValueCollection GetClassActionConsoleAttrList(string classCd, string actionCd)
		{
			CxActionDescCacheItem item = GetClassCacheItem(classCd).GetCachedActionDesc(actionCd);
			if (item.ConsoleAttrs == null)
			{
				item.ConsoleAttrs = new NameValueCollection();
				foreach (string cd in GetClassChain(classCd))
				{
					AddConsoleAttrs(item.ConsoleAttrs, NxConsoleAttrType.Action, null, cd, actionCd, null, null);
				}
				AddConsoleAttrs(item.ConsoleAttrs, NxConsoleAttrType.Action, "", "", actionCd, null, null);
				AddConsoleAttrs(item.ConsoleAttrs, NxConsoleAttrType.Action, "", "", "", null, null);
			}
			return item.ConsoleAttrs;
		}

		/// <summary>
		/// Attributes of the action for the application, then those of the action alone, then the
		/// defaults of every action.
		/// </summary>
		public NameValueCollection GetAppActionConsoleAttrList(string appCd, string actionCd)
		{
			NameValueCollection result = new NameValueCollection();
			AddConsoleAttrs(result, NxConsoleAttrType.Action, CxUtils.Nvl(appCd), "", actionCd, null, null);
			AddConsoleAttrs(result, NxConsoleAttrType.Action, "", "", actionCd, null, null);
			AddConsoleAttrs(result, NxConsoleAttrType.Action, "", "", "", null, null);
			return result;
		}

		#endregion
	}
}
