/*
 * Main console window: a tree of repository applications and their objects, three inspector panels
 * (object, children, property) rebuilt for whichever node is selected, and menus and toolbars
 * whose states come from an action controller. The static DoBeforeCreate opens the shared
 * connection before the form exists. FormLoad then loads the repository, builds the application
 * level of the tree and reads stored options. Repository events keep tree nodes in step with
 * object changes. Selection, focus and activation changes feed SynchronizeActions, often deferred
 * by posting private window messages that OnNotifyMessage dispatches. Closing confirms, offers to
 * save and releases exclusive locks; a nested wait-cursor class mirrors progress text in the
 * status bar.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DalvoTra.Repository;
using DalvoTra.Utils;
using DalvoTra.WinUtils;

namespace DalvoTra.WinGuiConsole 
{
	/// <summary>
	/// Console main form.
	/// </summary>
	public class CxConsoleMainForm : CxAbstractMainForm, IxActionControllerOwner
	{
		#region Protected Fields

		/// <summary>
		/// Repository connection
		/// </summary>
		protected static CxRepositoryConnection m_Connection;

		/// <summary>
		/// Repository instance
		/// </summary>
		protected CxRepository m_Repository;

		/// <summary>
		/// Status bar controller
		/// </summary>
		protected CxStatusBarController m_StatusBarController;
		
		/// <summary>
		/// Object images controller
		/// </summary>
		protected CxImageController m_ObjectImages = new CxImageController();

		/// <summary>
		/// Action images controller
		/// </summary>
		protected CxImageController m_ActionImages = new CxImageController();

		/// <summary>
		/// Action controller
		/// </summary>
		protected CxActionController m_ActionController = new CxActionController("MainForm");

		/// <summary>
		/// Options
		/// </summary>
		protected CxConsoleOptions m_Options = new CxConsoleOptions();

		/// <summary>
		/// Options object
		/// </summary>
		protected CxRepositoryObject m_OptionsObject;

		/// <summary>
		/// Current connection
		/// </summary>
		protected CxRepositoryConnectionDefinition m_CurrentConnectionDefinition = null;

		/// <summary>
		/// Select node event disable count
		/// </summary>
		protected int m_SelectNodeEventDisableCount = 0;

		/// <summary>
		/// Selected node
		/// </summary>
		protected TreeNode m_SelectedNode = null;

		/// <summary>
		/// Should be true within tvMain_AfterSelect event.
		/// </summary>
		protected bool m_IsInAfterSelect = false;

		/// <summary>
		/// Should be true when property inspector is visible
		/// </summary>
		protected bool m_IsPropertyInspectorVisible = true;

		/// <summary>
		/// Should not be empty when form is ready for execute.
		/// Used in InitCaption() method.
		/// </summary>
		protected string m_OriginalTitle = "";

		/// <summary>
		/// Last form width
		/// </summary>
		protected int m_LastWidth;

		/// <summary>
		/// Last form height
		/// </summary>
		protected int m_LastHeight;

		/// <summary>
		/// Last treeview menu position
		/// </summary>
		protected Point m_LastTreeViewMenuPosition = new Point(0, 0);

		/// <summary>
		/// For void RefreshChildNodes() method call.
		/// </summary>
		protected CxRepositoryObject m_ObjectToRefresh = null;

		/// <summary>
		/// To dispatch callback method invocation from another thread.
		/// </summary>
		protected DxFormCallBackMethod m_CallBackMethod = null;

		/// <summary>
		/// To dispatch callback method invocation from another thread.
		/// </summary>
		protected object[] m_CallBackParameters = null;

		/// <summary>
		/// Inspector states.
		/// </summary>
		protected object[][] m_InspectorStateObjects = null;

		/// <summary>
		/// OnShow event
		/// </summary>
		public EventHandler OnShow;

		#endregion

		#region Console Form Message Constants

		/// <summary>
		/// Synchronize actions message
		/// </summary>
		public const int WM_SYNCHRONIZE_ACTIONS = WM_USER + 100;

		/// <summary>
		/// Synchronize clipboard actions message
		/// </summary>
		public const int WM_SYNCHRONIZE_CLIPBOARD_ACTIONS = WM_USER + 101;

		/// <summary>
		/// Refresh child nodes message
		/// </summary>
		public const int WM_REFRESH_CHILD_NODES = WM_USER + 102;

		/// <summary>
		/// Synchronize status bar message
		/// </summary>
		public const int WM_SYNCHRONIZE_STATUS_BAR = WM_USER + 103;

		/// <summary>
		/// Message to invoke callbackmethod from another thread.
		/// </summary>
		public const int WM_DO_CALLBACK_METHOD = WM_USER + 104;
		#endregion

		#region Protected Controls

		protected System.Windows.Forms.Panel pnMain;
		protected System.Windows.Forms.TreeView tvMain;
		protected System.Windows.Forms.ImageList ilDefaultIcon;
		protected DevExpress.XtraBars.PopupMenu pmTreeView;
		protected DevExpress.XtraBars.BarManager bmTreeView;
		private DevExpress.XtraBars.BarDockControl barDockControl5;
		private DevExpress.XtraBars.BarDockControl barDockControl6;
		private DevExpress.XtraBars.BarDockControl barDockControl7;
		private DevExpress.XtraBars.BarDockControl barDockControl8;
		protected DevExpress.XtraEditors.Repository.PersistentRepository rpBarManagerTreeView;
		protected DevExpress.XtraBars.BarButtonItem miProjectNew;
		protected DevExpress.XtraBars.BarButtonItem miProjectOpenClose;
		protected DevExpress.XtraBars.BarButtonItem miProjectClose;
		protected DevExpress.XtraBars.BarSubItem miProjectSubItem;
		protected DevExpress.XtraBars.BarButtonItem miEdit;
		protected DevExpress.XtraBars.BarButtonItem miDelete;
		protected DevExpress.XtraBars.BarButtonItem miCut;
		protected DevExpress.XtraBars.BarButtonItem miCopy;
		protected DevExpress.XtraBars.BarButtonItem miPaste;
		protected DevExpress.XtraBars.BarButtonItem miMoveUp;
		protected DevExpress.XtraBars.BarButtonItem miMoveDown;
		protected DevExpress.XtraBars.BarSubItem miEditSubItem;
		protected DevExpress.XtraBars.BarSubItem miToolsSubItem;
		protected DevExpress.XtraBars.BarButtonItem miOptions;
		protected DevExpress.XtraBars.BarButtonItem miNewChild;
		protected DevExpress.XtraBars.BarButtonItem miRepositoryConnection;
		protected DevExpress.XtraBars.BarButtonItem miExit;
		protected DevExpress.XtraBars.BarButtonItem miSaveAll;
		protected DevExpress.XtraBars.BarButtonItem miProjectSave;
		protected DevExpress.XtraBars.BarButtonItem miValidate;
		protected DevExpress.XtraBars.BarSubItem miObjectSubItem;
		protected DevExpress.XtraBars.Bar tbObject;
		protected DevExpress.XtraBars.BarSubItem miHelpSubItem;
		protected DevExpress.XtraBars.BarButtonItem miAppRegistration;
		protected DevExpress.XtraBars.BarButtonItem miConsoleAbout;
		protected DevExpress.XtraBars.BarButtonItem miRefresh;
		protected DevExpress.XtraBars.BarButtonItem miImport;
		protected DevExpress.XtraBars.BarButtonItem miExport;
		protected DevExpress.XtraBars.BarStaticItem siFiller;
		/// <summary>
		/// Single-shot timer (AutoReset is false and SynchronizingObject is this form, so Elapsed
		/// runs on the UI thread) used to delay the tree popup menu until actions have been
		/// synchronized; started by bmMain_QueryShowPopupMenu and restarted by SynchronizeActions
		/// while it runs.
		/// </summary>
		protected System.Timers.Timer tmPopup;
		protected System.Windows.Forms.Panel pnMainBorder;
		protected System.Windows.Forms.Panel pnPropInspMain;
		protected System.Windows.Forms.Splitter spPropInsp;
		protected System.Windows.Forms.Panel pnPropInsp;
		protected System.Windows.Forms.Panel pnTreeViewMain;
		protected System.Windows.Forms.Panel pnTreeViewBorder;
		/// <summary>
		/// The three host panels pnObjInsp, pnChildInsp and pnPropInsp each hold at most the one
		/// inspector frame that GetHostedInspector looks for at Controls[0]; anything else placed
		/// first in them hides the inspector from every getter.
		/// </summary>
		protected System.Windows.Forms.Panel pnChildInsp;
		protected System.Windows.Forms.Panel pnObjInsp;
		protected System.Windows.Forms.Panel pnChildInspMain;
		protected System.Windows.Forms.Panel pnObjInspMain;
		protected System.Windows.Forms.Panel pnMainForm;
		protected System.Windows.Forms.Splitter spObjInsp;
		protected System.Windows.Forms.Splitter spChildInsp;
		protected DevExpress.XtraEditors.Controls.XtraButton btPropInspHide;
		protected DevExpress.XtraEditors.Controls.XtraButton btPropInspShow;
		private DevExpress.XtraBars.BarButtonItem miConsoleSubItem;
		private DevExpress.XtraBars.BarButtonItem miHelp;
		private DevExpress.XtraBars.BarButtonItem miProjectSaveAs;
		private DevExpress.XtraBars.BarButtonItem miRename;
		protected DevExpress.XtraBars.BarStaticItem siRepositoryName;
		private System.ComponentModel.IContainer components;

		#endregion 

		/// <summary>
		/// Construcor.
		/// </summary>
		public CxConsoleMainForm() : base()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// In the designer the repository, tree enhancer and status bar controller are not
			// created, so every member that reads m_Repository or m_StatusBarController assumes
			// the form runs outside the designer.
			if (!CxWinUtils.IsDesignerMode)
			{
				// Without this style OnNotifyMessage is not called, and every WM_USER + 100 to 104
				// message posted by the Post* methods would be dropped, leaving actions, status
				// bar, deferred refreshes and callbacks unprocessed.
				SetStyle(ControlStyles.EnableNotifyMessage, true);

				// Init repository instance
				InitRepository();

				// Allow CxTreeViewEnhancer to add some features to tvMain.
				m_ObjectsToDispose.Add(new CxTreeViewEnhancer(tvMain));

				// The controller writes into siFiller, the same item StatusMessage reads and sets,
				// so status bar synchronization and wait-cursor messages share one text slot.
				m_StatusBarController = new CxStatusBarController(bmMain, siFiller);
			}
		}

		/// <summary>
		/// Disposes objects
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Inspectors go first because DisposeActiveInspector posts their pending edits into
			// repository objects, which must still exist; the repository itself is released only
			// after the node tags and controllers that refer to it.
			if (disposing)
			{
				DisposeInspectors();
				// Node tags link tree nodes to repository objects; clearing them before
				// DisposeRepository drops those links while both sides are still alive.
				CxTreeNodeTag.ClearNodeTags(tvMain);

				// Dispose or set to null all components, then free memory
				if (m_ActionController != null)
				{
					m_ActionController.Dispose();
					m_ActionController = null;
				}
			
				if (m_ActionImages != null)
				{
					m_ActionImages.Dispose();
					m_ActionImages = null;
				}

				if (m_ObjectImages != null)
				{
					m_ObjectImages.Dispose();
					m_ObjectImages = null;
				}

				// Also detaches every repository event handler, so no handler of this form can run
				// against a form that is being torn down.
				DisposeRepository();		

				if (components != null) 
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// This method should be called before Main form creation.
		/// </summary>
		protected static bool DoBeforeCreate()
		{
			// The connection is static and created once, so a second call reuses it; base
			// pre-creation runs only after a successful InitialConnect, and false from either step
			// is passed back to the caller.
			InitRepositoryConnection();
			bool isConnected = InitialConnectToRepository();

			if (isConnected)
			{
				isConnected = CxAbstractMainForm.DoBeforeCreate();
			}
			return isConnected;
		}

		/// <summary>
		/// Read odjects
		/// </summary>
		public virtual void ReadOptions()
		{
			// All three must exist: the options object appears only after LoadRepository, so
			// calling this earlier does nothing. Values are read into a fresh collection under the
			// key from GetOptionsStorageKey(), that is "Options\Console".
			if (m_Repository != null && m_OptionsObject != null && SettingsStorage != null)
			{
				NameValueCollection p = new NameValueCollection();
				SettingsStorage.Read(GetOptionsStorageKey(), p);
				m_OptionsObject.LoadPropertiesFrom(p);
			}
		}

		/// <summary>
		/// Read levels
		/// </summary>
		protected virtual void ReadOptions(CxRepositoryApplication app)
		{
			// Application options are loaded only when the application has an options object;
			// LoadApplication calls this right after app.Load().
			if (app != null && SettingsStorage != null)
			{
				CxRepositoryObject o = app.Options;
				if (o != null)
				{
					NameValueCollection p = new NameValueCollection();
					// The key is built from o.Application rather than from app; for an application
					// whose code is "HR" the key is "Options\HR".
					SettingsStorage.Read(GetOptionsStorageKey(o.Application), p);
					o.LoadPropertiesFrom(p);
				}
			}
		}

		/// <summary>
		/// Write options
		/// </summary>
		public virtual void WriteOptions()
		{
			// Console options are written from the visible storable properties only, under the
			// same key ReadOptions uses, so a read after a write returns the same values.
			if (m_Repository != null)
			{
				if (m_OptionsObject != null)
				{
					SettingsStorage.Write(GetOptionsStorageKey(), m_OptionsObject.GetVisibleStorableProperties());
				}

				// Writes options for every application; WriteOptions skips one that was never
				// loaded, whose Options is null, so its stored options are kept.
				foreach (CxRepositoryApplication a in m_Repository.Applications)
				{
					WriteOptions(a);
				}
			}
		}

		/// <summary>
		/// Write levels
		/// </summary>
		public virtual void WriteOptions(CxRepositoryApplication app)
		{
			if (app != null && SettingsStorage != null)
			{
				CxRepositoryObject o = app.Options;
				if (o != null)
				{
					// Mirrors ReadOptions(app): same key, visible storable properties only.
					SettingsStorage.Write(GetOptionsStorageKey(o.Application), o.GetVisibleStorableProperties());
				}
			}
		}

		/// <summary>
		/// GetOptionsStorageKey - for objects
		/// </summary>
		public virtual string GetOptionsStorageKey()
		{
			// Passing null selects the console branch of the key builder, giving
			// "Options\Console".
			return GetOptionsStorageKey(null);
		}

		/// <summary>
		/// GetOptionsStorageKey - for levels
		/// </summary>
		public virtual string GetOptionsStorageKey(CxRepositoryApplication app)
		{
			// Application keys and the console key share the "Options\" prefix; an application
			// whose code were "Console" would share the console's storage slot.
			return @"Options\" + (app != null ? app.Code : "Console");
		}

		/// <summary>
		/// Form load event handler
		/// </summary>
		protected override void FormLoad()
		{
			// Text still holds the design-time caption here; RefreshFormTitle later builds
			// "caption - application name" from this saved value, so it must be captured before
			// anything changes Text.
			m_OriginalTitle = Text;
			RestoreLayout();
			// The window state restored from layout is kept and reapplied at the end, so the
			// loading steps below cannot leave the form in another state.
			FormWindowState ws = WindowState;
			m_LayoutRestored = true;

			// Base loading runs after the layout flag is set, so base code sees the layout as
			// already restored.
			base.FormLoad();

			// Image lists are set up before the tree is built, so nodes get valid image indexes;
			// InitActionImageList also wires the action controller to the repository created in
			// the constructor.
			InitObjectImageList();
			InitActionImageList();
			// Must precede BuildApplicationTreeLevel, which walks Applications, and ReadOptions,
			// which needs the options object LoadRepository creates.
			LoadRepository();

			BuildApplicationTreeLevel();
			ReadOptions();
			// On this first call m_CurrentConnectionDefinition is null, so it only copies the
			// default definition and shows its name; no reconnect happens.
			DoOnConnectionChanged();

			WindowState = ws;
		}

		/// <summary>
		/// Reconnect to repository
		/// </summary>
		/// <returns>true - yes, false - no</returns>
		protected bool RepositoryReconnect()
		{
			// Nothing is disposed if the connect fails: the current repository and tree stay as
			// they are and false is returned.
			if (InitialConnectToRepository())
				//Init and load repository
			{
				// Selection is moved to the application node of the current selection before the
				// old repository is disposed, so the selection no longer points at an object node
				// whose object is about to go away.
				SelectApplicationNode(GetSelectedApplication());
				// InitRepository disposes the old instance, so the controller must be repointed on
				// the next line before any action runs.
				InitRepository();
				m_ActionController.Repository = m_Repository;
				LoadRepository();
				BuildApplicationTreeLevel();
				ReadOptions();

				return true;
			}
			return false;
		}

		/// <summary>
		/// Initialize repository connection
		/// </summary>
		protected static void InitRepositoryConnection()
		{
			// Created lazily and only once per process; InitialConnectToRepository dereferences
			// it, so this must run first.
			if (m_Connection == null)
			{
				m_Connection = new CxOleDbRepositoryConnection();
			}
		}


		/// <summary>
		/// Initial connect to repository
		/// </summary>
		/// <returns></returns>
		protected static bool InitialConnectToRepository()
		{
			// Requires InitRepositoryConnection to have run, otherwise m_Connection is null.
			return m_Connection.InitialConnect();
		}
		
		/// <summary>
		/// Init repository instance
		/// </summary>
		protected virtual void InitRepository()
		{
			// Disposing first detaches the handlers of any previous instance, so repeated calls,
			// as in RepositoryReconnect, leave exactly one set of subscriptions.
			DisposeRepository();
			// Each new repository gets a reader from the shared static connection; a reconnect
			// changes what that connection returns, not this code.
			m_Repository = new CxRepository("WinGuiConsole", m_Connection.GetReader());
			m_Repository.ReceiveExternalChangeNotification = true;
			m_Repository.CallerName = "WinGuiConsole";

			// Every handler subscribed here is removed in DisposeRepository with the same delegate
			// types; adding an event here without removing it there would keep the old repository
			// calling into this form.
			m_Repository.ObjectAdding += new CxRepositoryObjectAddingHandler(DoOnObjectAdding);
			m_Repository.ObjectAdded += new CxRepositoryEventHandler(DoOnObjectAdded);
			m_Repository.ObjectPropertyChanging += new CxRepositoryObjectPropertyChangeHandler(DoOnObjectPropertyChanging);
			m_Repository.ObjectPropertyChanged += new CxRepositoryObjectPropertyChangeHandler(DoOnObjectPropertyChanged);
			m_Repository.ObjectChanging += new CxRepositoryEventHandler(DoOnObjectChanging);
			m_Repository.ObjectChanged += new CxRepositoryObjectChangeHandler(DoOnObjectChanged);
			m_Repository.ObjectDeleting += new CxRepositoryEventHandler(DoOnObjectDeleting);
			m_Repository.ObjectDeleted += new CxRepositoryEventHandler(DoOnObjectDeleted);
			m_Repository.ObjectParentChanging += new CxRepositoryObjectParentChangeHandler(DoOnObjectParentChanging);
			m_Repository.ObjectParentChanged += new CxRepositoryObjectParentChangeHandler(DoOnObjectParentChanged);
			m_Repository.ObjectChildrenOrderChanged += new CxRepositoryEventHandler(DoOnObjectChildrenOrderChanged);
			m_Repository.ObjectStateChanged += new CxRepositoryObjectStateChangeHandler(DoOnObjectStateChanged);
			m_Repository.ObjectExclusiveLockFailed += new CxExclusiveLockFailedHandler(DoOnExclusiveLockFailed);
		}

		/// <summary>
		/// Dispose repository instance
		/// </summary>
		protected virtual void DisposeRepository()
		{
			// The options object belongs to the repository being dropped, so it is cleared even
			// when there is no repository; ReadOptions and WriteOptions then skip it until
			// LoadRepository creates a new one.
			m_OptionsObject = null;
			if (m_Repository != null)
			{
				// Removing a newly created delegate works because delegates compare equal when
				// target and method match.
				m_Repository.ObjectAdding -= new CxRepositoryObjectAddingHandler(DoOnObjectAdding);
				m_Repository.ObjectAdded -= new CxRepositoryEventHandler(DoOnObjectAdded);
				m_Repository.ObjectPropertyChanging -= new CxRepositoryObjectPropertyChangeHandler(DoOnObjectPropertyChanging);
				m_Repository.ObjectPropertyChanged -= new CxRepositoryObjectPropertyChangeHandler(DoOnObjectPropertyChanged);
				m_Repository.ObjectChanging -= new CxRepositoryEventHandler(DoOnObjectChanging);
				m_Repository.ObjectChanged -= new CxRepositoryObjectChangeHandler(DoOnObjectChanged);
				m_Repository.ObjectDeleting -= new CxRepositoryEventHandler(DoOnObjectDeleting);
				m_Repository.ObjectDeleted -= new CxRepositoryEventHandler(DoOnObjectDeleted);
				m_Repository.ObjectParentChanging -= new CxRepositoryObjectParentChangeHandler(DoOnObjectParentChanging);
				m_Repository.ObjectParentChanged -= new CxRepositoryObjectParentChangeHandler(DoOnObjectParentChanged);
				m_Repository.ObjectChildrenOrderChanged -= new CxRepositoryEventHandler(DoOnObjectChildrenOrderChanged);
				m_Repository.ObjectStateChanged -= new CxRepositoryObjectStateChangeHandler(DoOnObjectStateChanged);
				m_Repository.ObjectExclusiveLockFailed -= new CxExclusiveLockFailedHandler(DoOnExclusiveLockFailed);
				m_Repository.Dispose();
				m_Repository = null;
			}
		}

		/// <summary>
		/// Loads repository at form start-up
		/// </summary>
		protected virtual void LoadRepository()
		{
			// Loading fills the applications list; the options object is then added as a
			// non-application object under "GSConsoleOptions", and ReadOptions fills it from
			// storage afterwards.
			m_Repository.Load();
			m_OptionsObject = m_Repository.AddNonApplicationObject("GSConsoleOptions");
		}

		/// <summary>
		/// Save repository
		/// </summary>
		public virtual void SaveRepository()
		{
			using (CxWaitCursorWithMessage wc = new CxWaitCursorWithMessage("Save All..."))
			{
				// Inspectors post their pending edits first, so IsModified and the validation
				// below see them; with nothing modified the rest is skipped.
				PostChanges();
				if (m_Repository.IsModified)
				{
					m_Repository.CheckSavePermission();
					// On failed validation the result dialog is shown and ExAbortException is
					// thrown, so nothing is saved and callers such as CheckRepositoryChanges stop
					// with the exception.
					if (!m_Repository.ValidateBeforeSave())
					{
						CxValidationResultDialog.ShowDialog(m_Repository, NxValidateMode.BeforeSave);
						throw new ExAbortException();
					}

					// The list is gathered before Save, from objects pending insert that are lock
					// nodes, so it reflects what was new at save time.
					ArrayList lockedObjects = new ArrayList();
					foreach (CxRepositoryObject o in m_Repository)
					{
						if (o.IsLockNode && o.UpdateState == NxRepositoryObjectUpdateState.Insert)
						{
							lockedObjects.Add(o);
						}
					}

					m_Repository.Save();

					bool refreshClipboardActions = false;
					foreach (CxRepositoryObject o in lockedObjects)
					{
						try
						{
							// Each new lock node is locked exclusively after it is saved; a
							// failure is reported through OnThreadException, its node is refreshed
							// and the loop goes on with the remaining objects.
							o.LockNewObjectExclusive();
						}
						catch (Exception ex)
						{
							refreshClipboardActions = true;
							System.Windows.Forms.Application.OnThreadException(ex);
							CxTreeNodeTag tag = CxTreeNodeTag.GetTag(o);
							if (tag != null)
							{
								tag.RefreshObjectNodes();
							}
						}
					}

					// Action states are resynchronized only when at least one lock failed, since
					// only then can their availability have changed.
					RefreshActiveObjectDataTables();
					if (refreshClipboardActions)
					{
						SynchronizeActions();
					}
				}
			}
		}

		/// <summary>
		/// Check repository changes
		/// </summary>
		public virtual bool CheckRepositoryChanges()
		{
			// Returns false only on Cancel; No returns true without saving, so the changes are
			// discarded by whoever closes. With AutoSaveOnExit set, saving happens without asking,
			// and a failed save propagates its exception instead of returning.
			if (m_Repository.IsModified)
			{
				if (!CxConsoleOptions.GetInstanceBoolOption("AutoSaveOnExit", false))
				{
					DialogResult ok = MessageBox.Show(Form.ActiveForm, "Do you want to save the changes?", "Confirmation",
						MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

					if (ok == DialogResult.Cancel)
					{
						return false;
					}
					else if (ok == DialogResult.Yes)
					{
						SaveRepository();
					}
				}
				else
				{
					SaveRepository();
				}
			}
			return true;
		}

		/// <summary>
		/// Invokes when form is ready for close
		/// </summary>
		public virtual bool CheckRepositoryCanClose()
		{
			// With no repository there is nothing to keep open, so closing is allowed.
			return m_Repository == null || m_Repository.CanClose();
		}

		/// <summary>
		/// Builds application tree level.
		/// </summary>
		protected virtual void BuildApplicationTreeLevel()
		{
			// The tree is emptied and tags released first, then one node is added per application
			// in list order; expansion must come before SetupShowRootLines because that reads the
			// expanded state.
			ClearTreeView();
			for (int i = 0; i < m_Repository.Applications.Count; i++)
			{
				CxTreeNodeTag.AddApplicationNode(this.tvMain.Nodes, m_Repository.Applications[i]);
			}
			ExpandStartupApplication();
			SetupShowRootLines();
		}

		/// <summary>
		/// Mode root lines visible and expands when only one application is available, clear otherwise
		/// </summary>
		protected void SetupShowRootLines()
		{
			// Example: a single application whose node is expanded hides the root lines; with two
			// applications, or one collapsed, they are shown. tvMain_AfterExpand and
			// tvMain_AfterCollapse call this again to keep it current.
			bool showRootLines = true;
			if (m_Repository != null && m_Repository.Applications != null && m_Repository.Applications.Count == 1)
			{
				TreeNode appNode = FindApplicationNode(m_Repository.Applications[0]);
				if (appNode != null && appNode.IsExpanded)
				{
					showRootLines = false;
				}
			}
			tvMain.ShowRootLines = showRootLines;
		}

		/// <summary>
		/// Finds application tree node.
		/// </summary>
		protected TreeNode FindApplicationNode(CxRepositoryApplication app)
		{
			// An application that has never been given a node has no tag, so null is returned
			// instead of searching the tree.
			CxTreeNodeTag tag = CxTreeNodeTag.GetTag(app);
			if (tag == null)
			{
				return null;
			}
			else
			{
				return tag.GetNode(tvMain);
			}
		}

		/// <summary>
		/// Finds application tree node.
		/// </summary>
		protected TreeNode FindApplicationNode(string appCode)
		{
			if (m_Repository != null && m_Repository.Applications != null)
			{
				// A code not in the list gives whatever Find returns, and the overload taking an
				// application then handles it.
				CxRepositoryApplication app = m_Repository.Applications.Find(appCode);
				return FindApplicationNode(app);
			}
			return null;
		}

		/// <summary>
		/// Gets startup application code from commad line.
		/// </summary>
		public static string GetStartupApplicationCode()
		{
			// The value of the "Application" command-line argument; it can be null or empty when
			// not given.
			return CxAbstractMainForm.CommandLineArguments["Application"];
		}

		/// <summary>
		/// Expands startup application.
		/// </summary>
		protected virtual void ExpandStartupApplication()
		{
			// When the argument names an application found in the tree, that node is expanded and
			// selected. Otherwise a tree holding exactly one application is expanded, and the
			// first node is selected if nothing is selected yet. Example: no argument and three
			// applications selects the first without expanding it.
			string appCode = GetStartupApplicationCode();
			TreeNode node = null;
			if (CxUtils.NotEmpty(appCode))
			{
				node = FindApplicationNode(appCode);
			}
	
			if (node != null)
			{
				node.Expand();
				tvMain.SelectedNode = node;
			}
			else
			{
				// Expand and select the first application node
				if (m_Repository.Applications.Count == 1 && tvMain.Nodes.Count == 1)
				{
					tvMain.Nodes[0].Expand();
				}

				if (tvMain.SelectedNode == null && tvMain.Nodes.Count > 0)
				{
					tvMain.SelectedNode = tvMain.Nodes[0];
				}
			}
		}

		/// <summary>
		/// Clears toolbar tree view.
		/// </summary>
		protected virtual void ClearTreeView()
		{
			// Tags are released before the nodes are removed, while the nodes can still be reached
			// through the tree.
			CxTreeNodeTag.ClearNodeTags(tvMain);
			tvMain.Nodes.Clear();
		}

		/// <summary>
		/// Gets node tag.
		/// </summary>
		protected CxTreeNodeTag GetTag(TreeNode treeNode)
		{
			return CxTreeNodeTag.GetTag(treeNode);
		}

		/// <summary>
		/// Invokes before object expanding
		/// </summary>
		/// <returns></returns>
		protected virtual bool DoBeforeExpand(TreeNode treeNode)
		{
			// Returns true to cancel the expansion. Any exception while loading is reported
			// through OnThreadException and cancels it, so a failed load leaves the node collapsed
			// and a later expand tries again.
			bool isCanceled = false;
			try
			{
				using (new CxWaitCursorWithMessage("Loading..."))
				{
					CxTreeNodeTag tag = GetTag(treeNode);

					if (tag.IsApplication())
					{
						// Applications are loaded lazily on their first expansion; the object
						// level is built only then, and the connection used is recorded in the INI
						// file under the application's code.
						if (tag.IsNotChildrenLoaded(tvMain))
						{
							LoadApplication(tag.Application);
							CxTreeNodeTag.BuildObjectTreeLevel(treeNode.Nodes, tag.Application.Objects);
							SetApplicationConnectionName(tag.Application.Code, GetDefaultConnectionName());
						}
					}
					else if (tag.IsObject())
					{
						if (tag.IsNotChildrenLoaded(tvMain))
						{
							// Object nodes also build their children only once, on first
							// expansion.
							CxTreeNodeTag.BuildObjectTreeLevel(treeNode.Nodes, tag.Object.Objects);
						}
					}
				}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.Application.OnThreadException(ex);
				isCanceled = true;
			}
			return isCanceled;	
		}

		/// <summary>
		/// Load application
		/// </summary>
		public void LoadApplication(CxRepositoryApplication app)
		{
			// Already loaded applications are skipped. Otherwise the order is: registration check,
			// BeforeLoadApplication actions, load, AfterLoadApplication actions, stored options,
			// version check; a registration failure stops everything after it.
			if (!app.IsLoaded)
			{
				app.CheckRegistration();
				m_ActionController.DoActions(app.Actions, NxActionLaunchMode.BeforeLoadApplication);
				app.Load();
				m_ActionController.DoActions(app.Actions, NxActionLaunchMode.AfterLoadApplication);
				ReadOptions(app);
				CheckApplicationVersion(app);
			}
		}

		/// <summary>
		/// Check application version
		/// </summary>
		protected void CheckApplicationVersion(CxRepositoryApplication app)
		{
			if (app != null)
			{
				Version repositoryVersion = app.RepositoryVersion;
				Version assemblyVersion = app.AssemblyVersion;
				// A result of 0 means the repository and client versions agree; a negative result
				// makes the message recommend upgrading the repository database, a positive one
				// the client application. The warning does not block loading.
				int cmpResult = CxUtils.CompareVersions(repositoryVersion, assemblyVersion, 3);
				if (cmpResult != 0)
				{
					string appTitle = "Zentra " + app.DisplayName;
					string message =
						"Version of " + appTitle + " repository database (" + repositoryVersion + ") " +
						"does not correspond to version of " + appTitle + " client application (" + assemblyVersion + ").\r\n" +
						"Application may work incorrectly.\r\n" +
						"Use " + appTitle + " setup to upgrade " + (cmpResult < 0 ? "repository database" : "client application") + ".";

					MessageBox.Show(this, message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		/// <summary>
		/// Initialize object image list.
		/// </summary>
		protected virtual void InitObjectImageList()
		{
			// The default icon is appended to the object image list only when the design-time list
			// has an image.
			if (ilDefaultIcon.Images.Count > 0)
			{
				m_ObjectImages.ImageList.Images.Add(ilDefaultIcon.Images[0]);
			}

			tvMain.ImageList = m_ObjectImages.ImageList;
		}
	
		/// <summary>
		/// Initialize action image list.
		/// </summary>
		protected virtual void InitActionImageList()
		{
			// Each bar item's design-time ImageIndex refers to ilBarManagerMain; GetImageIndex
			// translates it into an index in the shared action image list, keyed by the caller's
			// assembly file name, type name and image list name, with an empty title.
			string callerAssemblyTitle = "";
			string callerAssemblyName = Path.GetFileName(typeof(CxConsoleMainForm).Assembly.Location);
			string callerTypeName = typeof(CxConsoleMainForm).FullName;
			string callerDependentPropertyName = "ilBarManagerMain";

			// Setup bar manager actions
			for (int i = 0; i < bmMain.Items.Count; i++)
			{
				bmMain.Items[i].ImageIndex = m_ActionImages.GetImageIndex(
					callerAssemblyTitle, callerAssemblyName, callerTypeName, callerDependentPropertyName, bmMain.Items[i].ImageIndex);
			}

			// Both bar managers share one image list after this, so popup menu items and main menu
			// items use the same indexes.
			bmMain.Images = m_ActionImages.ImageList;
			bmTreeView.Images = m_ActionImages.ImageList;

			// The controller needs the repository created in the constructor; RepositoryReconnect
			// repeats the Repository assignment for a new instance.
			m_ActionController.Owner = this;
			m_ActionController.Repository = m_Repository;
			m_ActionController.ImageController = m_ActionImages;
		}

		/// <summary>
		/// Invokes after new selected node
		/// </summary>
		protected virtual void DoAfterSelect(TreeNode node)
		{
			// While selection events are disabled nothing is loaded; EnableSelectNodeEvent reruns
			// this for the final selection when the counter reaches zero.
			if (IsSelectNodeEventDisabled())
			{
				return;
			}

			// While the flag is set tvMain_BeforeSelect cancels any further selection change and
			// tmPopup_Elapsed postpones the popup; finally clears it even when loading throws.
			m_IsInAfterSelect = true;
			try
			{
				using (new CxWaitCursorWithMessage("Loading..."))
				{
					CxTreeNodeTag tag = GetTag(node);

					// Inspectors are built before actions are synchronized, because bar manager
					// sync uses the newly created object inspector.
					LoadInspectors(tag);
					// ActionController used to update BarManager (and object inspector) actions
					SynchronizeActions(tag);

					SynchronizeStatusBar();
					RefreshFormTitle();
				}

			}
			finally
			{
				m_IsInAfterSelect = false;
			}
		}

		/// <summary>
		/// Refresh object.
		/// </summary>
		public void RefreshObject(CxTreeNodeTag tag)
		{
			// Refreshes the object's own nodes first, then rebuilds its children, then their
			// contents; a null tag does nothing.
			if (tag != null)
			{
				tag.RefreshObjectNodes();
				tag.RefreshChildNodes();
				tag.RefreshChildNodesContent();
			}
		}

		/// <summary>
		/// Refresh object.
		/// </summary>
		public void RefreshObject(CxRepositoryObject obj)
		{
			CxTreeNodeTag tag = CxTreeNodeTag.GetTag(obj);
			RefreshObject(tag);
		}

		/// <summary>
		/// Refresh selected object.
		/// </summary>
		public void RefreshSelectedObject()
		{
			// Besides refreshing nodes, the inspectors and actions are rebuilt for the selection.
			CxTreeNodeTag tag = GetTag(tvMain.SelectedNode);
			if (tag != null)
			{
				RefreshObject(tag);
				LoadInspectors(tag);
				SynchronizeActions(tag);
			}
		}

		/// <summary>
		/// Refresh inspectors
		/// </summary>
		public void RefreshInspectors()
		{
			CxTreeNodeTag tag = GetTag(tvMain.SelectedNode);
			if (tag != null)
			{
				LoadInspectors(tag);
				SynchronizeActions(tag);
			}
		}

		/// <summary>
		/// Synchronize bar manager.
		/// </summary>
		public void SynchronizeBarManager()
		{
			// Messages can arrive while the form is being disposed; the controller may already be
			// gone then.
			if (this.Disposing)
			{
				return;
			}
			CxTreeNodeTag tag = GetTag(tvMain.SelectedNode);
			if (tag != null)
			{
				SynchronizeBarManager(tag);
			}
		}

		/// <summary>
		/// Synchronize bar manager.
		/// </summary>
		protected virtual void SynchronizeBarManager(CxTreeNodeTag tag)
		{
			// Only the active object inspector is passed to the controller here.
			if (m_ActionController != null && !IsClosed)
			{
				IxRepositoryActionOwner obj = null;
				if (tag != null)
				{
					obj = tag.ActionOwner;
				}

				m_ActionController.SynchronizeBarManager(
					bmMain, GetActiveObjectInspector());
			}
		}

		/// <summary>
		/// Synchronize actions.
		/// </summary>
		protected virtual void SynchronizeActions(CxTreeNodeTag tag)
		{
			// If the delayed popup is pending, the timer is restarted so the menu opens only after
			// this synchronization; a stopped timer is left alone.
			if (tmPopup.Enabled)
			{
				tmPopup.Stop();
				tmPopup.Start();
			}

			if (!IsClosed)
			{
				if (m_ActionController != null)
				{
					IxRepositoryActionOwner obj = null;
					if (tag != null)
					{
						obj = tag.ActionOwner;
					}

					// The popup menu is refilled from the node's action owner, which is null when
					// no tag is given.
					m_ActionController.FillPopupMenu(obj, pmTreeView);

					m_ActionController.SynchronizeBarManager(
						bmMain, GetActiveObjectInspector());
				}

				// Console items are adjusted last, after the controller has set its own states, so
				// application overrides win.
				SynchronizeConsoleActions(tag);
			}
		}

		/// <summary>
		/// Synchronize clipboard actions.
		/// </summary>
		protected virtual void SynchronizeClipboardActions()
		{
			// Only clipboard items are refreshed here; it runs from the focus-change message.
			if (m_ActionController != null)
			{
				m_ActionController.SynchronizeClipboardActions(bmMain);
			}
		}

		/// <summary>
		/// Synchronize actions.
		/// </summary>
		public virtual void SynchronizeActions()
		{
			// Does nothing when the selected node has no tag, such as when the tree is empty.
			if (this.Disposing)
			{
				return;
			}
			CxTreeNodeTag tag = GetTag(tvMain.SelectedNode);
			if (tag != null)
			{
				SynchronizeActions(tag);
			}
		}

		/// <summary>
		/// Apply states to console actions.
		/// </summary>
		protected void SynchronizeConsoleActions(CxTreeNodeTag tag)
		{
			// Refresh is shown only when the repository reader supports object locks.
			miRefresh.Visibility = (Repository != null && Repository.Reader != null &&
				Repository.Reader.IsObjectLockSupported) ? BarItemVisibility.Always : BarItemVisibility.Never;

			if (Repository != null && Repository.Actions != null)
			{
				CxRepositoryApplication app = null;
				if (tag != null)
				{
					// The application is taken from the node itself or from the selected object's
					// application; with neither, console items keep the states the controller gave
					// them.
					app = tag.IsApplication() ? tag.Application :
						tag.Object != null ? tag.Object.Application : null;
				}
				if (app != null)
				{
					// Apply states to predefined actions
					foreach (BarItem item in bmMain.Items)
					{
						// The action code is the item name with the "mi" prefix trimmed, so
						// "miCut" is looked up as "Cut". Items whose code is a repository action
						// are left to the controller.
						string code = CxUtils.TrimPrefix(item.Name, "mi");
						if (!Repository.Actions.Contains(code))
						{
							bool isDisabled = !item.Enabled;
							// The item's current state is the default, and the application can
							// override it: an item enabled now stays enabled unless the
							// application reports Disabled for its code.
							isDisabled = app.GetConsoleActionState(code, NxRepositoryActionState.Disabled, isDisabled);
							item.Enabled = !isDisabled;
							bool isHidden = item.Visibility == BarItemVisibility.Never;
							isHidden = app.GetConsoleActionState(code, NxRepositoryActionState.Hidden, isHidden);
							item.Visibility = isHidden ? BarItemVisibility.Never : BarItemVisibility.Always;
						}
					}
				}
			}
		}

		/// <summary>
		/// Object inspector factory method.
		/// </summary>
		protected virtual CxAbstractInspectorFrame CreateObjectInspector(IxDisplayable obj)
		{
			// Object and children inspectors are created without saved state; only the property
			// inspector gets the state its last instance left.
			return CxAbstractInspectorFrame.Create(obj, NxInspectorType.Object, null);
		}

		/// <summary>
		/// Children inspector factory method.
		/// </summary>
		protected virtual CxAbstractInspectorFrame CreateChildrenInspector(IxDisplayable obj)
		{
			return CxAbstractInspectorFrame.Create(obj, NxInspectorType.Children, null);
		}

		/// <summary>
		/// Property inspector factory method.
		/// </summary>
		protected virtual CxAbstractInspectorFrame CreatePropertyInspector(IxDisplayable obj)
		{
			// The state object comes from the previous property inspector, recorded when
			// DisposeActiveInspector removed it, so settings carry over between selections.
			return CxAbstractInspectorFrame.Create(obj, NxInspectorType.Property, GetInspectorStateObject(NxInspectorType.Property));
		}

		/// <summary>
		/// Dispose all inspectors
		/// </summary>
		protected void DisposeInspectors()
		{
			//Object Inspector 
			DisposeActiveInspector(NxInspectorType.Object);

			//Children Inspector 
			DisposeActiveInspector(NxInspectorType.Children);

			//Property Inspector 
			DisposeActiveInspector(NxInspectorType.Property);
		}

		/// <summary>
		/// LoadInspectors method
		/// </summary>
		protected void LoadInspectors(CxTreeNodeTag tag)
		{
			// Redraw of the whole inspector area is blocked during the swap, so old inspectors are
			// removed and the three new ones appear together.
			using (new CxBlockRedraw(this.pnMainForm))
			{
				DisposeInspectors();
				LoadObjectInspector(tag);
				LoadChildrenInspector(tag);
				LoadPropertyInspector(tag);
			}
		}

		/// <summary>
		/// Load object inspector.
		/// </summary>
		protected virtual void LoadObjectInspector(CxTreeNodeTag tag)
		{
			using (new CxBlockRedraw(this.pnObjInsp))
			{
				DisposeActiveInspector(NxInspectorType.Object);
				// No inspector is built for a disposed object or a missing tag; the host panel
				// stays empty.
				if (tag != null && !tag.IsObjectDisposed)
				{
					CxAbstractInspectorFrame frame = CreateObjectInspector(tag.Displayable);
					frame.AddToParent(pnObjInsp);
				}
			}
		}


		/// <summary>
		/// Return true if children inspector should be visible for this node.
		/// </summary>
		protected bool GetIsChildrenInspectorVisible(CxTreeNodeTag tag)
		{
			// A null tag or displayable hides the children inspector; otherwise only the exact
			// value "Y" of ChildrenInspectorIsHidden hides it.
			return (tag != null && tag.Displayable != null &&
				tag.Displayable.GetConsoleAttr("ChildrenInspectorIsHidden") != "Y");
		}

		/// <summary>
		/// Return true if children inspector should be visible for the current node.
		/// </summary>
		protected bool GetIsChildrenInspectorVisible()
		{
			return GetIsChildrenInspectorVisible(GetTag(tvMain.SelectedNode));
		}

		/// <summary>
		/// Load children inspector.
		/// </summary>
		protected virtual void LoadChildrenInspector(CxTreeNodeTag tag)
		{
			// Visibility is applied even when there is no displayable, so the panel and splitter
			// still follow the node.
			IxDisplayable displayable =	(tag != null && !tag.IsObjectDisposed) ? tag.Displayable : null;
			bool isVisible = GetIsChildrenInspectorVisible(tag);
			using (new CxBlockRedraw(this.pnChildInsp))
			{
				SetChildrenInspectorVisible(isVisible);
				DisposeActiveInspector(NxInspectorType.Children);
				if (displayable != null)
				{
					if (isVisible)
					{
						CxAbstractInspectorFrame frame = CreateChildrenInspector(displayable);
						frame.AddToParent(pnChildInsp);
					}
				}
			}
		}

		/// <summary>
		/// Set inspector state object
		/// </summary>
		protected void SetInspectorStateObject(CxAbstractInspectorFrame frame, NxInspectorType inspectorType)
		{
			// The array is created on first use with four slots indexed by the inspector type's
			// integer value; each slot holds the state of the last disposed inspector of that
			// type.
			if (m_InspectorStateObjects == null)
			{
				m_InspectorStateObjects = new object[4][];
			}
			m_InspectorStateObjects[(int)inspectorType] = frame.GetStateObject();
		}

		/// <summary>
		/// Get inspector state object
		/// </summary>
		protected object[] GetInspectorStateObject(NxInspectorType inspectorType)
		{
			// Returns null for a type whose inspector has not yet been disposed.
			if (m_InspectorStateObjects == null)
			{
				m_InspectorStateObjects = new object[4][];
			}
			return m_InspectorStateObjects[(int)inspectorType];
		}

		/// <summary>
		/// Set children inspector visible or not
		/// </summary>
		protected void SetChildrenInspectorVisible(bool isVisible)
		{
			// Bringing pnMain to the front makes it the last child laid out, so the Fill-docked
			// panel takes what is left after the docked inspector panels change.
			spChildInsp.Visible = isVisible;
			pnChildInspMain.Visible = isVisible;
			pnMain.BringToFront();
		}

		/// <summary>
		/// Set property inspector visible or not
		/// </summary>
		protected void SetPropertyInspectorVisible(bool isVisible)
		{
			// Changing Visible raises pnPropInspMain_VisibleChanged, which sets the splitter and
			// the show button.
			pnPropInspMain.Visible = isVisible;
		}

		/// <summary>
		/// Return true if property inspector should be visible for this node.
		/// </summary>
		protected bool GetIsPropertyInspectorVisible(CxTreeNodeTag tag)
		{
			// Both the user's show or hide choice and the node's property inspector definition
			// must allow it.
			return m_IsPropertyInspectorVisible && GetIsPropertyInspectorExist(tag);
		}

		/// <summary>
		/// Return true if property inspector exists for this node.
		/// </summary>
		protected bool GetIsPropertyInspectorExist(CxTreeNodeTag tag)
		{
			// A property inspector exists when the displayable has a non-empty console attribute
			// named by GetClassNameAttrName for the property type.
			IxDisplayable displayable =	(tag != null && !tag.IsObjectDisposed) ? tag.Displayable : null;
			return (displayable != null &&
				displayable.HasNonEmptyConsoleAttr(CxAbstractInspectorFrame.GetClassNameAttrName(NxInspectorType.Property)));
		}

		/// <summary>
		/// Return true if property inspector exists for the current node.
		/// </summary>
		protected bool GetIsPropertyInspectorExist()
		{
			return GetIsPropertyInspectorExist(GetTag(tvMain.SelectedNode));
		}

		/// <summary>
		/// Load property inspector.
		/// </summary>
		protected virtual void LoadPropertyInspector(CxTreeNodeTag tag)
		{
			IxDisplayable displayable =	(tag != null && !tag.IsObjectDisposed) ? tag.Displayable : null;
			// The show button is updated before any inspector is created, so it reflects the new
			// node even when nothing gets built.
			bool isVisible = GetIsPropertyInspectorVisible(tag);
			using (new CxBlockRedraw(this.pnMain))
			{
				SetPropertyInspectorVisible(isVisible);
				UpdatePropertyInspectorShowButtonState();
				DisposeActiveInspector(NxInspectorType.Property);
				if (displayable != null)
				{
					if (isVisible)
					{
						CxAbstractInspectorFrame frame = CreatePropertyInspector(displayable);
						frame.AddToParent(pnPropInsp);
					}
				}
			}
		}

		/// <summary>
		/// Load property inspector.
		/// </summary>
		protected virtual void LoadPropertyInspector()
		{
			// Used by the show and hide buttons to apply the toggle to the current node.
			LoadPropertyInspector(GetTag(tvMain.SelectedNode));
		}

		#region Inspector Getter

		/// <summary>
		/// Get active inspector
		/// </summary>
		public virtual CxAbstractInspectorFrame GetActiveInspector(NxInspectorType inspectorType)
		{
			// An inspector is active when it is the first control of its host panel; an unknown
			// type has no host and gives null.
			return GetHostedInspector(GetInspectorParent(inspectorType));
		}

		/// <summary>
		/// Get active object inspector
		/// </summary>
		public virtual CxAbstractInspectorFrame GetActiveObjectInspector()
		{
			return GetActiveInspector(NxInspectorType.Object);
		}

		/// <summary>
		/// Get active children inspector
		/// </summary>
		public virtual CxAbstractInspectorFrame GetActiveChildrenInspector()
		{
			return GetActiveInspector(NxInspectorType.Children);
		}

		/// <summary>
		/// Get active property inspector
		/// </summary>
		public virtual CxAbstractInspectorFrame GetActivePropertyInspector()
		{
			return GetActiveInspector(NxInspectorType.Property);
		}

		#endregion Inspector Getter

		/// <summary>
		/// Dispose active inspector
		/// </summary>
		protected virtual void DisposeActiveInspector(NxInspectorType inspectorType)
		{
			// State is recorded before the host is cleared, and PostChanges runs before Dispose so
			// pending edits reach the object.
			CxAbstractInspectorFrame i = GetActiveInspector(inspectorType);
			if (i != null)
			{
				SetInspectorStateObject(i, inspectorType);
				Control host = GetInspectorParent(inspectorType);
				if (host != null)
				{
					host.Controls.Clear();
				}
				i.PostChanges();
				i.Dispose();
			}
		}

		/// <summary>
		/// Get active object
		/// </summary>
		public IxRepositoryActionOwner GetActiveObject(string actionCode)
		{
			// The focused inspector is asked first; the tree node's owner is used only when the
			// inspector gave nothing and the tree counts as focused.
			IxRepositoryActionOwner actionObject = null;

			CxAbstractInspectorFrame inspector = GetFocusedInspector();
			if (inspector != null)
			{
				actionObject = inspector.GetActiveObject(actionCode);
			}

			IxRepositoryActionOwner treeSelectedObject = null;
			CxTreeNodeTag tag = GetTag(tvMain.SelectedNode);
			if (tag != null)
			{
				treeSelectedObject = tag.ActionOwner;
			}

			if (actionObject == null && IsTreeFocused())
			{
				actionObject = treeSelectedObject;
			}

			// For clipboard actions outside the tree, the inspector may replace the object with
			// the one the action really applies to; with no focused inspector the result is null,
			// so the action has no target.
			if (CxActionController.IsClipboardActionCode(actionCode) && !IsTreeFocused() && actionObject != null)
			{
				// Replace tree-selected object with parent if necessary
				if (inspector != null)
				{
					actionObject = inspector.GetObjectForClipboardAction(actionObject, actionCode);
				}
				else
				{
					actionObject = null;
				}
			}

			return actionObject;
		}

		/// <summary>
		/// Get selected object
		/// </summary>
		public CxRepositoryObject GetSelectedObject()
		{
			// Null for an application node or an untagged node.
			CxRepositoryObject obj = null;
			CxTreeNodeTag tag = GetTag(tvMain.SelectedNode);
			if (tag != null)
			{
				obj = tag.Object;
			}
			return obj;
		}

		/// <summary>
		/// Get current application
		/// </summary>
		public CxRepositoryApplication GetSelectedApplication()
		{
			// Application nodes give their own application; object nodes give the object's
			// application.
			CxTreeNodeTag tag = GetTag(tvMain.SelectedNode);
			if (tag != null)
			{
				if (tag.IsApplication())
				{
					return tag.Application;
				}
				else if (tag.Object != null)
				{
					return tag.Object.Application;
				}
			}
			return null;
		}
	
		/// <summary>
		/// Occurs before any repository object added
		/// </summary>
		protected virtual void DoOnObjectAdding(object sender, CxRepositoryObjectAddingEventArgs e)
		{
		}

		/// <summary>
		/// Occurs after any repository object added
		/// </summary>
		protected virtual void DoOnObjectAdded(object sender, CxRepositoryEventArgs e)
		{
			// Objects that are not shown in the tree are ignored.
			if (!CxTreeNodeTag.IsObjectVisibleInTree(e.Object))
			{
				return;
			}

			CxTreeNodeTag tag = null;
			// Objects with a parent hang under the parent's node; top-level objects hang under
			// their application's node. Either needs an existing tag, so a parent that never had a
			// node gets nothing.
			if (e.Object.Parent != null)
			{
				if (e.Object.Parent.Tag != null && CxTreeNodeTag.IsObjectVisibleInTree(e.Object.Parent))
				{
					tag = CxTreeNodeTag.GetTag(e.Object.Parent);
				}
			}
			else if (e.Object.Application != null && e.Object.Application.Tag != null)
			{
				tag = CxTreeNodeTag.GetTag(e.Object.Application);
			}

			if (tag != null)
			{
				TreeNode parentNode = tag.FindNode(tvMain);
				if (parentNode != null)
				{
					// When the parent's children are already built, the new node is added unless
					// one exists already, which keeps duplicates out.
					if (!tag.IsNotChildrenLoaded(tvMain))
					{
						TreeNode node = CxTreeNodeTag.FindNode(e.Object, tvMain);
						if (node == null)
						{
							CxTreeNodeTag.AddObjectNode(parentNode.Nodes, e.Object);
						}
					}
					else if (!parentNode.IsExpanded && parentNode.Nodes.Count == 0)
					{
						// An unloaded, collapsed, empty parent gets a dummy child so the expand
						// sign appears; DoBeforeExpand later builds the real children.
						CxTreeNodeTag.AddDummyNode(parentNode);
					}
				}
			}
		}

		/// <summary>
		/// Occurs before any repository object property changed
		/// </summary>
		protected virtual void DoOnObjectPropertyChanging(object sender, CxRepositoryObjectPropertyChangeEventArgs e)
		{
		}

		/// <summary>
		/// Occurs after any repository object property changed
		/// </summary>
		protected virtual void DoOnObjectPropertyChanged(object sender, CxRepositoryObjectPropertyChangeEventArgs e)
		{
		}

		/// <summary>
		/// Occurs before any repository object changed
		/// </summary>
		protected virtual void DoOnObjectChanging(object sender, CxRepositoryEventArgs e)
		{
		}

		/// <summary>
		/// Occurs after any repository object changed
		/// </summary>
		protected virtual void DoOnObjectChanged(object sender, CxRepositoryObjectChangeEventArgs e)
		{
			// Only a change of the Name property updates node text; other changes leave the node
			// as it is.
			TreeNode node = CxTreeNodeTag.FindNode(e.Object, tvMain);
			if (node != null)
			{
				// Object name can be changed.
				CxAbstractProperty prop = e.Object.GetProperty("Name");
				if (Array.IndexOf(e.ChangedProperties, prop) >= 0)
				{
					node.Text = e.Object.Name;
				}
			}
		}

		/// <summary>
		/// Occurs before any repository object deleted
		/// </summary>
		protected virtual void DoOnObjectDeleting(object sender, CxRepositoryEventArgs e)
		{
		}

		/// <summary>
		/// Occurs after any repository object deleted
		/// </summary>
		protected virtual void DoOnObjectDeleted(object sender, CxRepositoryEventArgs e)
		{
			TreeNode node = CxTreeNodeTag.FindNode(e.Object, tvMain);
			if (node != null)
			{
				// The tree selects the node after a removed selected one, and the inspectors follow
				// it; Mono's tree selects none when the removed one was the last node shown, and
				// then its parent is selected.
				bool selected = node.IsSelected;
				TreeNode parent = node.Parent;
				node.Remove();
				if (selected && tvMain.SelectedNode == null)
				{
					tvMain.SelectedNode = parent;
				}
			}
		}

		/// <summary>
		/// Occurs before any repository object parent changed
		/// </summary>
		protected virtual void DoOnObjectParentChanging(object sender, CxRepositoryObjectParentChangeEventArgs e)
		{
		}

		/// <summary>
		/// Occurs after any repository object parent changed
		/// </summary>
		protected virtual void DoOnObjectParentChanged(object sender, CxRepositoryObjectParentChangeEventArgs e)
		{
			// The node is removed and reattached under the new parent's node; when that parent has
			// no node yet, the node is only removed and appears once the parent is expanded.
			if (CxTreeNodeTag.IsObjectVisibleInTree(e.Object))
			{
				TreeNode node = CxTreeNodeTag.FindNode(e.Object, tvMain);
				TreeNode newParentNode = CxTreeNodeTag.FindNode(e.NewParent, tvMain);
				if (node != null)
				{
					node.Remove();
					if (newParentNode != null)
					{
						newParentNode.Nodes.Add(node);
					}
				}
			}
		}

		/// <summary>
		/// Occurs after any repository object children order changed
		/// </summary>
		protected virtual void DoOnObjectChildrenOrderChanged(object sender, CxRepositoryEventArgs e)
		{
			// Rebuilding children can move the selection many times; the counter suppresses
			// inspector reloads until EnableSelectNodeEvent settles on a final node.
			DisableSelectNodeEvent();
			try
			{
				CxTreeNodeTag.RefreshChildNodes(e.Object, tvMain);
			}
			finally
			{
				EnableSelectNodeEvent();
			}
		}

		/// <summary>
		/// Occurs after any repository object state changed
		/// </summary>
		protected virtual void DoOnObjectStateChanged(object sender, CxRepositoryObjectStateChangeEventArgs e)
		{
			// The selected object's action states can depend on its state, so a deferred
			// synchronization is posted.
			CxTreeNodeTag.RefreshObjectNode(e.Object, tvMain);
			if (GetSelectedObject() == e.Object)
			{
				PostSynchronizeActionsMessage();
			}
		}

		/// <summary>
		/// Occurs when current connection is changed
		/// </summary>
		protected void DoOnConnectionChanged()
		{
			// The first call only copies the default definition. Later calls compare name,
			// connection string and password flag case-insensitively; when they match, only the
			// status text is refreshed.
			CxRepositoryConnectionDefinition cd = CxRepositoryConnectionDefinitionList.Default;
			if (m_CurrentConnectionDefinition == null)
			{
				m_CurrentConnectionDefinition = (CxRepositoryConnectionDefinition) cd.Clone();
				RefreshConnectionStatusText();
			}
			else if (m_CurrentConnectionDefinition.ConnectionName.ToUpper() != cd.ConnectionName.ToUpper() ||
				m_CurrentConnectionDefinition.FullConnectionString.ToUpper() != cd.FullConnectionString.ToUpper() ||
				m_CurrentConnectionDefinition.IsPasswordRequestRequired.ToUpper() != cd.IsPasswordRequestRequired.ToUpper())
			{
				// If the repository cannot close, the previous definition is restored as the
				// default and saved, so the stored choice matches the connection still in use.
				if (!CheckRepositoryCanClose())
				{
					CxRepositoryConnectionDefinitionList.Default = m_CurrentConnectionDefinition;
					CxRepositoryConnectionDefinitionList.Save();
					return;
				}

				if (m_Repository.IsModified)
				{
					// Only Yes or No is offered; No keeps the unsaved changes in memory while the
					// repository is replaced.
					DialogResult ok = MessageBox.Show(Form.ActiveForm, "Do you want to save the changes ?", "Warning",
						MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

					if (ok == DialogResult.Yes)
					{
						SaveRepository();
					}
				}

				// Try to connect to new repository
				try
				{
					// On success the new default is copied; on failure the previous definition is
					// restored as default.
					if (RepositoryReconnect())
					{
						m_CurrentConnectionDefinition =
							(CxRepositoryConnectionDefinition) CxRepositoryConnectionDefinitionList.Default.Clone();
					}
					else
					{
						CxRepositoryConnectionDefinitionList.Default = m_CurrentConnectionDefinition;
						CxRepositoryConnectionDefinitionList.Save();
					}
				}
				catch (Exception rec)
				{
					// After restoring the previous default, a reconnect is attempted before the
					// exception is rethrown to the caller.
					CxRepositoryConnectionDefinitionList.Default = m_CurrentConnectionDefinition;
					CxRepositoryConnectionDefinitionList.Save();
					RepositoryReconnect();
					throw rec;
				}
			}
			RefreshConnectionStatusText();
		}

		/// <summary>
		/// Set connection display name
		/// </summary>
		protected void RefreshConnectionStatusText()
		{
			// With no definition yet the status bar reads "Repository: Not Connected".
			string connectionName = "Not Connected";
			if (m_CurrentConnectionDefinition != null)
			{
				connectionName = m_CurrentConnectionDefinition.ConnectionName;
			}
			siRepositoryName.Caption = "Repository: " + connectionName;
		}

		/// <summary>
		/// Select application node.
		/// </summary>
		public bool SelectApplicationNode(CxRepositoryApplication app)
		{
			// Returns true when the node exists, including when it was already selected; setting
			// SelectedNode raises AfterSelect only for a change.
			bool isSelected = false;
			TreeNode node = FindApplicationNode(app);
			if (node != null)
			{
				if (tvMain.SelectedNode != node)
				{
					tvMain.SelectedNode = node;
				}
				isSelected = true;
			}
			return isSelected;
		}

		/// <summary>
		/// Expand application node.
		/// </summary>
		public bool ExpandApplicationNode(CxRepositoryApplication app)
		{
			// Returns true whenever the node exists, expanded now or before.
			bool isExpanded = false;
			TreeNode node = FindApplicationNode(app);
			if (node != null)
			{
				if (!node.IsExpanded)
				{
					node.Expand();
				}
				isExpanded = true;
			}
			return isExpanded;
		}

		/// <summary>
		/// Select object node.
		/// </summary>
		public bool SelectObjectNode(CxRepositoryObject obj)
		{
			// The parent is expanded first because children are built lazily on expansion; before
			// that the object's node does not exist. Returns true only when the selection actually
			// moved to a different node.
			bool isSelected = false;
			if (obj != null && CxTreeNodeTag.IsObjectVisibleInTree(obj))
			{
				CxTreeNodeTag parentNodeTag = obj.Parent != null ? CxTreeNodeTag.GetTag(obj.Parent) : CxTreeNodeTag.GetTag(obj.Application);
				if (parentNodeTag != null)
				{
					TreeNode parentNode = parentNodeTag.FindNode(tvMain);
					if (parentNode != null)
					{
						if (!parentNode.IsExpanded)
						{
							parentNode.Expand();
						}
	
						TreeNode node = CxTreeNodeTag.FindNode(obj, tvMain);
						if (node != null)
						{
							isSelected = tvMain.SelectedNode != node;
							tvMain.SelectedNode = node;
						}
					}
				}
			}
			return isSelected;
		}

		/// <summary>
		/// Expand object node.
		/// </summary>
		public bool ExpandObjectNode(CxRepositoryObject obj)
		{
			// Returns true only when the node was collapsed and has now been expanded.
			bool isExpanded = false;
			if (obj != null && CxTreeNodeTag.IsObjectVisibleInTree(obj))
			{
				TreeNode node = CxTreeNodeTag.FindNode(obj, tvMain);
				if (node != null && !node.IsExpanded)
				{
					node.Expand();
					isExpanded = true;
				}
			}
			return isExpanded;
		}

		/// <summary>
		/// Hard expand object node.
		/// </summary>
		public bool HardExpandObjectNode(CxRepositoryObject obj)
		{
			// DoBeforeExpand runs directly so a loading failure cancels the expand; the true
			// result does not tell whether the node was collapsed before.
			bool isExpanded = false;
			if (obj != null && CxTreeNodeTag.IsObjectVisibleInTree(obj))
			{
				TreeNode node = CxTreeNodeTag.FindNode(obj, tvMain);
				if (node != null)
				{
					bool isCancel = DoBeforeExpand(node);
					if (!isCancel)
					{
						node.Expand();
						isExpanded = true;
					}
				}
			}
			return isExpanded;
		}

		/// <summary>
		/// Collapse object node.
		/// </summary>
		public bool CollapseObjectNode(CxRepositoryObject obj)
		{
			// Returns true only when an expanded node was collapsed.
			bool isCollapsed = false;
			if (obj != null && CxTreeNodeTag.IsObjectVisibleInTree(obj))
			{
				TreeNode node = CxTreeNodeTag.FindNode(obj, tvMain);
				if (node != null && node.IsExpanded)
				{
					node.Collapse();
					isCollapsed = true;
				}
			}
			return isCollapsed;
		}
	
		/// <summary>
		/// For internal use.
		/// </summary>
		protected Control GetInspectorParent(NxInspectorType inspectorType)
		{
			// Unknown and any other type map to no host, which makes every getter return null.
			switch (inspectorType)
			{
				case NxInspectorType.Object:
					return pnObjInsp;
				case NxInspectorType.Children:
					return pnChildInsp;
				case NxInspectorType.Property:
					return pnPropInsp;
			}
			return null;
		}

		/// <summary>
		/// For internal use.
		/// </summary>
		protected CxAbstractInspectorFrame GetHostedInspector(Control host)
		{
			if (host != null && host.Controls.Count > 0 && host.Controls[0] is CxAbstractInspectorFrame)
			{
				return (CxAbstractInspectorFrame) host.Controls[0];
			}
			return null;
		}

		/// <summary>
		/// Get focused inspector
		/// </summary>
		public void GetFocusedInspector(out CxAbstractInspectorFrame inspector, out NxInspectorType inspectorType)
		{
			inspector = null;
			inspectorType = NxInspectorType.Unknown;

			// Walks up from the focused control; the first ancestor that hosts a frame and is one
			// of the three host panels decides. With no match both outputs stay null and Unknown.
			for (Control c = this.FocusedControl; c != null; c = c.Parent)
			{
				CxAbstractInspectorFrame i = GetHostedInspector(c);
				if (i != null)
				{
					foreach (NxInspectorType it in Enum.GetValues(typeof(NxInspectorType)))
					{
						if (c == GetInspectorParent(it))
						{
							inspector = i;
							inspectorType = it;
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Get focused inspector
		/// </summary>
		public CxAbstractInspectorFrame GetFocusedInspector()
		{
			// Wrapper returning only the frame.
			CxAbstractInspectorFrame inspector;
			NxInspectorType inspectorType;
			GetFocusedInspector(out inspector, out inspectorType);
			return inspector;
		}

		/// <summary>
		/// Get focused inspector type
		/// </summary>
		public NxInspectorType GetFocusedInspectorType()
		{
			CxAbstractInspectorFrame inspector;
			NxInspectorType inspectorType;
			GetFocusedInspector(out inspector, out inspectorType);
			return inspectorType;
		}

		/// <summary>
		/// Return true when focused controls is tree or the container of the active inspector
		/// </summary>
		public bool IsTreeFocused()
		{
			// The tree also counts as focused when this form is active and focus is outside all
			// inspectors, for example on a toolbar.
			return tvMain.Focused ||
				(Form.ActiveForm == this && GetFocusedInspectorType() == NxInspectorType.Unknown);
		}

		/// <summary>
		/// Return true when focused controls is in Object Inspector
		/// </summary>
		public bool IsObjectInspectorFocused()
		{
			return GetFocusedInspectorType() == NxInspectorType.Object;
		}

		/// <summary>
		/// Return true when focused controls is in Children Inspector
		/// </summary>
		public bool IsChildrenInspectorFocused()
		{
			return GetFocusedInspectorType() == NxInspectorType.Children;
		}

		/// <summary>
		/// Return true when focused controls is in Property Inspector
		/// </summary>
		public bool IsPropertyInspectorFocused()
		{
			return GetFocusedInspectorType() == NxInspectorType.Property;
		}

		/// <summary>
		/// Set focus to tree node and select choosen object depending of focused control
		/// </summary>
		public bool SelectNewObject(CxRepositoryObject obj)
		{
			// The new object is selected only when this form is active; a focused inspector
			// decides by itself, and with no focused inspector selection is always requested.
			bool mustBeSelected = false;

			// Under X11 (Mono) the owner of a dialog just closed is activated later, by the window
			// manager, so no form is active yet: then this form counts as active when it is the
			// top of the console's form stack (no other dialog of the console is open).
			if (Form.ActiveForm == this || (Form.ActiveForm == null && CxAbstractForm.TopForm == this))
			{
				CxAbstractInspectorFrame frame = GetFocusedInspector();
				if (frame != null)
				{
					mustBeSelected = frame.NewObjectShouldBeSelectedInTree(obj);
				}
				else
				{
					mustBeSelected = true;
				}
			}

			// Returns true only when selection was requested and SelectObjectNode moved the
			// selection.
			return mustBeSelected && SelectObjectNode(obj);
		}

		/// <summary>
		/// Disable select node method
		/// </summary>
		public void DisableSelectNodeEvent()
		{
			// Calls nest: the selection is saved only by the first call. Example: two Disable
			// calls raise the count to 2, and only the second Enable restores the selection.
			if (m_SelectNodeEventDisableCount == 0)
			{
				m_SelectedNode = tvMain.SelectedNode;
			}
			m_SelectNodeEventDisableCount++;
		}

		/// <summary>
		/// Enable select node method
		/// </summary>
		public void EnableSelectNodeEvent()
		{
			// At zero, a changed selection is handled: a saved node still in the tree is
			// reselected, raising AfterSelect normally; a removed one makes DoAfterSelect run for
			// the current selection, whose own event was suppressed.
			m_SelectNodeEventDisableCount--;
			if (m_SelectNodeEventDisableCount == 0)
			{
				if (tvMain.SelectedNode != m_SelectedNode)
				{
					if (m_SelectedNode.TreeView != null)
					{
						tvMain.SelectedNode = m_SelectedNode;
					}
					else
					{
						DoAfterSelect(tvMain.SelectedNode);
					}
				}
			}
		}

		/// <summary>
		/// Returns true when child select node event is disabled
		/// </summary>
		public bool IsSelectNodeEventDisabled()
		{
			// DoAfterSelect returns immediately while this is true.
			return m_SelectNodeEventDisableCount > 0;
		}

		/// <summary>
		/// Paired with EndChildrenInspectorUpdate; both do nothing when no children inspector is
		/// shown, so calls stay balanced only if the inspector does not change between them.
		/// </summary>
		public void BeginChildrenInspectorUpdate()
		{
			CxAbstractInspectorFrame inspector = this.GetActiveChildrenInspector();
			if (inspector != null)
			{
				inspector.BeginUpdateData();
			}
		}

		/// <summary>
		/// Ends the data update begun by BeginChildrenInspectorUpdate on whichever children
		/// inspector is active now.
		/// </summary>
		public void EndChildrenInspectorUpdate()
		{
			CxAbstractInspectorFrame inspector = this.GetActiveChildrenInspector();
			if (inspector != null)
			{
				inspector.EndUpdateData();
			}
		}

		/// <summary>
		/// Invokes when tree view node is double clicked
		/// </summary>
		protected void DoOnDoubleClick(TreeNode node)
		{
			// Runs the owner's default action; also used for the Return key.
			CxTreeNodeTag tag = GetTag(node);
			if (tag != null && tag.ActionOwner != null)
			{
				m_ActionController.DoDefaultAction(tag.ActionOwner);
			}
		}

		/// <summary>
		/// Save form layout
		/// </summary>
		protected override void SaveLayout(NameValueCollection layout)
		{
			// Base geometry and bar layout are saved first, then the three inspector panels, then
			// the property inspector toggle as "True" or "False" under the key
			// "pnPropInspMain.Visible".
			base.SaveLayout(layout);

			// Save Bar Manager Layout
			CxWinUtils.SaveBarManagerLayout(bmMain, layout);

			// Save Controls Geometry
			// Control Name Rule:
			// pn - panel
			// spl - splitter

			// pn
			CxWinUtils.SaveControlGeometry(pnObjInspMain, layout);
			// Geometry is stored per panel name, so renaming a panel loses its saved size.
			CxWinUtils.SaveControlGeometry(pnChildInspMain, layout);
			CxWinUtils.SaveControlGeometry(pnPropInspMain, layout);

			// Property inspector visible
			layout[pnPropInspMain.Name + ".Visible"] = m_IsPropertyInspectorVisible.ToString();
		}

		/// <summary>
		/// Restore form layout
		/// </summary>
		protected override void RestoreLayout(NameValueCollection layout)
		{
			// Restore self geometry
			base.RestoreLayout(layout);

			// Restore BarManager Layout
			CxWinUtils.RestoreBarManagerLayout(bmMain, layout);

			// Restore Controls Geometry
			// Control Name Rule:
			// pn - panel
			// spl - splitter

			// pn
			CxWinUtils.RestoreControlGeometry(pnObjInspMain, layout);
			// Restored in the same order as saved; a missing visibility key defaults to showing
			// the property inspector.
			CxWinUtils.RestoreControlGeometry(pnChildInspMain, layout);
			CxWinUtils.RestoreControlGeometry(pnPropInspMain, layout);

			// Property inspector visible
			m_IsPropertyInspectorVisible = CxUtils.ParseBool(layout[pnPropInspMain.Name + ".Visible"], true);

		}

		/// <summary>
		/// Occures when form should be resized
		/// </summary>
		protected virtual void DoOnFormResize()
		{
			// Don't resize panels when form is minimized
			if (WindowState == FormWindowState.Minimized)
			{
				return;
			}

			// Attempt to real resize panels when form resize
			// Resize all children control (panels) when form is changed.
			if (m_LastWidth > 0 && m_LastHeight > 0 && Width > 0 && Height > 0 && !RestoringLayout)
			{
				// Panels keep their proportion of the form. Example: width growing from 800 to
				// 1000 gives a factor of 1.25, scaling a 400-pixel panel to 500. The first call,
				// with no previous size, and calls during layout restore only record the size.
				if (m_LastWidth != Width || m_LastHeight != Height)
				{
					double widthFactor = (double) Width / (double) m_LastWidth;
					double heightFactor = (double) Height / (double) m_LastHeight;

					pnObjInspMain.Size = CxWinUtils.GetScaledSize(pnObjInspMain.Size, widthFactor, heightFactor);
					pnChildInspMain.Size = CxWinUtils.GetScaledSize(pnChildInspMain.Size, widthFactor, heightFactor);
					pnPropInspMain.Size = CxWinUtils.GetScaledSize(pnPropInspMain.Size, widthFactor, heightFactor);
				}
			}
			// The size is recorded even when nothing was scaled, so the next factor compares
			// against the current size.
			m_LastWidth = Width;
			m_LastHeight = Height;
		}

		/// <summary>
		/// Occures when form becomes visible for the first time.
		/// Used to invalidate the state of form menu/toolbar.
		/// </summary>
		protected override void DoBeforeShow()
		{
			// Focus goes to the tree before synchronizing, so IsTreeFocused makes actions follow
			// the tree selection.
			base.DoBeforeShow();
			tvMain.Focus();
			SynchronizeActions();
			SynchronizeStatusBar();
		}

		/// <summary>
		/// Employed to request an apply dock row/col operationafter OnShow event.
		/// May wasted in future.
		/// </summary>
		protected override void DoAfterShow()
		{
			// Dock rows are applied only when an OnShow subscriber exists; Update repaints before
			// the handler runs.
			base.DoAfterShow ();
			if (OnShow != null)
			{
				tbMainMenu.ApplyDockRowCol();
				tbMainToolbar.ApplyDockRowCol();
				Update();
				OnShow(this, new EventArgs());
			}
		}
		
		/// <summary>
		/// Get caption
		/// </summary>
		protected string GetAppTitlePart(CxRepositoryApplication app)
		{
			// The title part is the application's Name.
			return app.Name;
		}

		/// <summary>
		/// Get application form title
		/// </summary>
		public string GetApplicationFormTitle(CxRepositoryApplication app)
		{
			// Built from the saved design-time caption, so repeated calls do not append twice:
			// caption "Console" and application "HR" give "Console - HR".
			string title = m_OriginalTitle;

			title = title + " - " + GetAppTitlePart(app);
			
			return title;
		}

		/// <summary>
		/// Refresh form title
		/// </summary>
		protected void RefreshFormTitle()
		{
			// Without a tagged selection the title goes back to the saved caption; Text is set
			// only when it differs.
			string title = m_OriginalTitle;
			CxTreeNodeTag tag = GetTag(tvMain.SelectedNode);
			if (tag != null)
			{
				if (tag.Object != null)
				{
					title = GetApplicationFormTitle(tag.Object.Application);
				}
				else if (tag.Application != null)
				{
					title = GetApplicationFormTitle(tag.Application);
				}
			}
			if (Text != title)
			{
				Text = title;
			}
		}
			
		/// <summary>
		/// Confirm application exit.
		/// </summary>
		/// <returns>True if ok.</returns>
		protected bool ConfirmApplicationExit()
		{
			// With "Do not show this message again" ticked, the option is set false and written at
			// once, even if the answer is No.
			if (CxConsoleOptions.GetInstanceBoolOption("ConfirmApplicationExit", true))
			{
				bool f = false;
				DialogResult ok = CxMessageDialog.MessageBox("Are you sure you want to quit?" , "Confirmation",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question, "&Do not show this message again", out f);
				if (f && OptionsObject != null)
				{
					OptionsObject["ConfirmApplicationExit"] = false;
					WriteOptions();
				}

				if (ok != DialogResult.Yes)
				{
					return false;
				}
			}
			
			// Closing then requires the repository to allow it and the save prompt not to be
			// cancelled.
			if (!CheckRepositoryCanClose())
			{
				return false;
			}

			if (!CheckRepositoryChanges())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Occurs when form is closing.
		/// Used to unlock all objects.
		/// </summary>
		protected override bool FormCanClose()
		{
			// Inspectors post edits before the exit checks, so the save prompt sees them.
			PostChanges();
			if (!ConfirmApplicationExit())
			{
				return false;
			}
			return base.FormCanClose();
		}

		protected override void FormClosed()
		{
			// Releases every exclusive lock held, after closing has been confirmed.
			CxRepositoryObject.ReleaseAllExclusiveLocks();
			base.FormClosed();
		}

		/// <summary>
		/// Post changes
		/// </summary>
		public void PostChanges()
		{
			// Each active inspector, object then children then property, posts its pending edits
			// into its objects.
			PrileRexFrame f;
			f = GetActiveObjectInspector();
			if (f != null)
			{
				f.PostChanges();
			}

			f = GetActiveChildrenInspector();
			if (f != null)
			{
				f.PostChanges();
			}

			f = GetActivePropertyInspector();
			if (f != null)
			{
				f.PostChanges();
			}
		}

		/// <summary>
		/// Begins update of treeview
		/// </summary>
		public void BeginTreeUpdate()
		{
			// Paired with EndTreeUpdate for batch changes to tvMain.
			CxWinUtils.BeginTreeViewUpdate(tvMain);
		}

		/// <summary>
		/// Ends update of treeview
		/// </summary>
		public void EndTreeUpdate()
		{
			CxWinUtils.EndTreeViewUpdate(tvMain);
		}

		/// <summary>
		/// Posts synchronize clipboard actions message
		/// </summary>
		protected void PostSynchronizeClipboardActionsMessage()
		{
			// Posted rather than run at once, so synchronization happens after the current event
			// has finished, on the UI thread.
			CxWinUtils.PostUniqueMessage(this.Handle, CxConsoleMainForm.WM_SYNCHRONIZE_CLIPBOARD_ACTIONS);
		}

		/// <summary>
		/// Posts synchronize actions message
		/// </summary>
		public void PostSynchronizeActionsMessage()
		{
			CxWinUtils.PostUniqueMessage(this.Handle, CxConsoleMainForm.WM_SYNCHRONIZE_ACTIONS);
		}

		/// <summary>
		/// Invokes after form focused control is changed
		/// </summary>
		protected override void DoOnFocusedControlChanged(Control oldControl, Control newControl)
		{
			base.DoOnFocusedControlChanged(oldControl, newControl);
			// Clipboard items follow every focus change; the full action set is resynchronized
			// only when focus lands on the tree.
			PostSynchronizeClipboardActionsMessage();
			// The actions follow the tree's selection only while the tree has the focus, which it
			// may get after they were synchronized (the first activation on Mono).
			if (newControl == tvMain)
				PostSynchronizeActionsMessage();
		}

		/// <summary>
		/// Employed to process few private user-defined messages
		/// </summary>
		protected override void OnNotifyMessage(Message m)
		{
			// Each private message triggers its deferred work on the UI thread; other messages
			// pass through to base processing unchanged.
			base.OnNotifyMessage (m);

			switch (m.Msg)
			{
				case WM_SYNCHRONIZE_ACTIONS:
					SynchronizeActions();
					break;
				case WM_SYNCHRONIZE_CLIPBOARD_ACTIONS:
					SynchronizeClipboardActions();
					break;
				case WM_REFRESH_CHILD_NODES:
					// Only one object is held: two posts before the message is processed refresh
					// only the last object.
					RefreshChildNodes(m_ObjectToRefresh);
					m_ObjectToRefresh = null;
					break;
                case WM_SYNCHRONIZE_STATUS_BAR:
                    SynchronizeStatusBar();
                    break;
                case WM_DO_CALLBACK_METHOD:
					if (m_CallBackMethod != null)
					{
						// The callback runs with the stored parameters; both slots are cleared
						// afterwards, and a second post before processing replaces the first.
						m_CallBackMethod(m_CallBackParameters);
						m_CallBackMethod = null;
						m_CallBackParameters = null;
					}
					break;
			}
		}

		/// <summary>
		/// Refresh active object data tables.
		/// </summary>
		public void RefreshActiveObjectDataTables()
		{
			// An empty action code is not a clipboard code, so the active object is the
			// inspector's or, with the tree focused, the node's; only repository objects have
			// tables to refresh.
			IxRepositoryActionOwner o = GetActiveObject("");
			if (o is CxRepositoryObject)
			{
				CxRepositoryObject obj = (CxRepositoryObject) o;
				obj.RefreshPropertiesDataTable();
				obj.RefreshChildrenTable();
			}
		}

		/// <summary>
		/// SetApplicationConnectionName
		/// </summary>
		public static void SetApplicationConnectionName(string appCode, string connectionName)
		{
			// Writes under section "Application Connections", keyed by application code, in the
			// application INI file; an empty code or name writes nothing, and a write error is
			// reported, not thrown.
			if (CxUtils.NotEmpty(appCode) && CxUtils.NotEmpty(connectionName))
			{
				try
				{
					CxIniFile.WritePrivateProfileString("Application Connections",
						appCode, connectionName, CxIniFile.GetAppIniFileName());
				}
				catch (Exception rec)
				{
					System.Windows.Forms.Application.OnThreadException(
						new ExIncapsulatedException("Could not save application connection to INI file.\r\nSee details for error description", rec));
				}
			}
		}

		/// <summary>
		/// GetApplicationConnectionName
		/// </summary>
		public static string GetApplicationConnectionName(string appCode)
		{
			if (CxUtils.NotEmpty(appCode))
			{
				try
				{
					// An unknown code reads as ""; errors are reported and also give "".
					return CxIniFile.GetPrivateProfileString("Application Connections",
						appCode, "", CxIniFile.GetAppIniFileName());
				}
				catch (Exception rec)
				{
					System.Windows.Forms.Application.OnThreadException(
						new ExIncapsulatedException("Could not get application connection from INI file.\r\nSee details for error description", rec));
					return "";
				}
			}
			return ""; 
		}

		/// <summary>
		/// Get default connection name.
		/// </summary>
		protected string GetDefaultConnectionName()
		{
			// Without a default definition an empty name is returned, and
			// SetApplicationConnectionName then writes nothing.
			if (CxRepositoryConnectionDefinitionList.Default != null)
			{
				return CxRepositoryConnectionDefinitionList.Default.ConnectionName;
			}
			return "";
		}

		/// <summary>
		/// Override this method to return specific help context
		/// </summary>
		protected override object GetFormHelpContextObject()
		{
			// Help follows the selected node's displayable when there is one.
			CxTreeNodeTag tag = GetTag(tvMain.SelectedNode);
			if (tag != null && tag.Displayable != null)
			{
				return tag.Displayable;
			}
			return base.GetFormHelpContextObject();
		}

		/// <summary>
		/// Ensure node visible.
		/// </summary>
		public void EnsureSelectedNodeVisible()
		{
			if (tvMain.SelectedNode != null)
			{
				tvMain.SelectedNode.EnsureVisible();
			}
		}

		/// <summary>
		/// Refresh child nodes.
		/// </summary>
		public void RefreshChildNodes(CxRepositoryObject obj)
		{
			// Only objects with a node tag are refreshed; selection events are held until the
			// rebuild finishes.
			CxTreeNodeTag tag = CxTreeNodeTag.GetTag(obj);
			if (tag != null)
			{
				DisableSelectNodeEvent();
				try
				{
					tag.RefreshChildNodes();
				}
				finally
				{
					EnableSelectNodeEvent();
				}
			}
		}

		/// <summary>
		/// Post refresh child nodes message
		/// </summary>
		public void PostRefreshChildNodes(CxRepositoryObject obj)
		{
			// A null object posts nothing; see the single-slot rule in OnNotifyMessage.
			if (obj != null)
			{
				m_ObjectToRefresh = obj;
				CxWinUtils.PostUniqueMessage(this.Handle, CxConsoleMainForm.WM_REFRESH_CHILD_NODES);
			}
		}

		/// <summary>
		/// Occurs when property inspector visibility is changed
		/// </summary>
		protected void DoOnPropertyInspectorVisibleChanged()
		{
			// The splitter is shown or hidden together with the property panel.
			spPropInsp.Visible = pnPropInspMain.Visible;
			UpdatePropertyInspectorShowButtonState();
		}

		/// <summary>
		/// Updates button state in form
		/// </summary>
		protected void UpdatePropertyInspectorShowButtonState()
		{
			// The show button appears only when the user hid the inspector and the current node
			// has one to show.
			btPropInspShow.Visible = !m_IsPropertyInspectorVisible && GetIsPropertyInspectorExist();
		}

        /// <summary>
        /// Synchronize status bar.
        /// </summary>
        public void SynchronizeStatusBar()
        {
            // The application may be null when nothing is selected; the controller receives it as
            // is.
            CxRepositoryApplication app = GetSelectedApplication();
            m_StatusBarController.Synchronize(app);
        }

        /// <summary>
        /// Posts synchronize status bar message.
        /// </summary>
        public void PostSynchronizeStatusBarMessage()
        {
            CxWinUtils.PostUniqueMessage(this.Handle, CxConsoleMainForm.WM_SYNCHRONIZE_STATUS_BAR);
        }

        /// <summary>
		/// To dispatch callback method invocation from another thread.
		/// </summary>
		public void PostCallBackMethodMessage(DxFormCallBackMethod callBackMethod, params object[] methodParameters)
		{
			// Parameters are stored on the form and the message is posted, so the callback later
			// runs on the UI thread whichever thread posted it.
			m_CallBackMethod = callBackMethod;
			m_CallBackParameters = methodParameters;
			CxWinUtils.PostUniqueMessage(this.Handle, CxConsoleMainForm.WM_DO_CALLBACK_METHOD);
		}

		/// <summary>
		/// Returns tree image of the given object.
		/// </summary>
		public Image GetObjectImage(IxDisplayable obj)
		{
			// Returns null for a missing object or an index outside the object image list.
			if (obj != null && m_ObjectImages != null && m_ObjectImages.ImageList != null && m_ObjectImages.ImageList.Images != null)
			{
				int imageIndex = CxTreeNodeTag.GetImageIndex(obj);
				if (imageIndex >= 0 && imageIndex < m_ObjectImages.ImageList.Images.Count)
				{
					return m_ObjectImages.ImageList.Images[imageIndex];
				}
			}
			return null;
		}

		/// <summary>
		/// Occurs when exclusive lock of repository object failed.
		/// Asks user whether to open object read-only or to override the lock.
		/// </summary>
		protected void DoOnExclusiveLockFailed(object sender, CxExclusiveLockFailedEventArgs e)
		{
			// Yes means open read-only and No means override; any other way of closing the dialog
			// leaves OverrideLock false.
			string message = e.Object.DisplayCaption + " is exclusively locked by another user" +
				(e.LockedBy != null && CxUtils.NotEmpty(e.LockedBy.WorkstationName) ? " (workstation '" + e.LockedBy.WorkstationName + "')" : "") +
				".\r\n\r\nClick 'Open Read-Only' to view in read-only mode.\r\nClick 'Override Lock' to remove another user lock.\r\n\r\n" +
				"IMPORTANT: Lock override may cause data loss for user who currently locked the object.";
			string caption = "Warning";
			CxDialogButton[] buttons = new CxDialogButton[]
			{
				new CxDialogButton("Open &Read-Only", DialogResult.Yes),
				new CxDialogButton("&Override Lock", DialogResult.No)
			};
			DialogResult result = CxMessageDialog.MessageBox(message, caption, buttons, MessageBoxIcon.Warning);
			e.OverrideLock = result == DialogResult.No;
		}

		/// <summary>
		/// Repository for this main form.
		/// </summary>
		public CxRepository Repository
		{
			get { return m_Repository; }
		}

		/// <summary>
		/// Object images controller.
		/// </summary>
		public CxImageController ObjectImages
		{
			get { return m_ObjectImages; }
		}

		/// <summary>
		/// Action images controller.
		/// </summary>
		public CxImageController ActionImages
		{
			get { return m_ActionImages; }
		}

		/// <summary>
		/// Console options.
		/// </summary>
		public CxConsoleOptions Options
		{
			get { return m_Options; }
		}

		/// <summary>
		/// OptionsObject of main form for editing by object instpector.
		/// </summary>
		public CxRepositoryObject OptionsObject
		{
			get { return m_OptionsObject; }
		}

		/// <summary>
		/// CurConnectionDefinition.
		/// </summary>
		public CxRepositoryConnectionDefinition CurrentConnectionDefinition
		{
			get { return m_CurrentConnectionDefinition; }
		}

		/// <summary>
		/// CxActionController of this main form.
		/// </summary>
		public CxActionController ActionController
		{
			get { return m_ActionController; }
		}

		/// <summary>
		/// Active Main Console form.
		/// </summary>
		public static CxConsoleMainForm Instance
		{
			// The cast assumes the registered main form is a console main form.
			get { return (CxConsoleMainForm) CxWinUtils.MainForm; }
		}

		/// <summary>
		/// To check if console window active.
		/// </summary>
		public static bool IsActive
		{
			// True only when the main console is the active form, not one of its dialogs.
			get {return Instance != null && Form.ActiveForm == Instance;}
		}

        /// <summary>
        /// Gets or sets status bar text.
        /// </summary>
        public static string StatusMessage
        {
            get
            {
                // Reads and writes siFiller, so wait-cursor messages replace the status bar
                // synchronization text.
                if (Instance == null)
                {
                    return "";
                }
                return Instance.siFiller.Caption;
            }
            set
            {
                if (Instance != null)
                {
                    Instance.siFiller.Caption = value;
                    // Update repaints at once so the message shows during long work on the UI
                    // thread.
                    Instance.Update();
                }
            }
        }

		#region Private form methods
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxConsoleMainForm));
            this.pnMain = new System.Windows.Forms.Panel();
            this.pnMainBorder = new System.Windows.Forms.Panel();
            this.pnTreeViewMain = new System.Windows.Forms.Panel();
            this.pnTreeViewBorder = new System.Windows.Forms.Panel();
            this.tvMain = new System.Windows.Forms.TreeView();
            this.btPropInspShow = new DevExpress.XtraEditors.Controls.XtraButton();
            this.spPropInsp = new System.Windows.Forms.Splitter();
            this.pnPropInspMain = new System.Windows.Forms.Panel();
            this.pnPropInsp = new System.Windows.Forms.Panel();
            this.btPropInspHide = new DevExpress.XtraEditors.Controls.XtraButton();
            this.ilDefaultIcon = new System.Windows.Forms.ImageList(this.components);
            this.miProjectSubItem = new DevExpress.XtraBars.BarSubItem();
            this.miNewChild = new DevExpress.XtraBars.BarButtonItem();
            this.miProjectNew = new DevExpress.XtraBars.BarButtonItem();
            this.miProjectOpenClose = new DevExpress.XtraBars.BarButtonItem();
            this.miProjectClose = new DevExpress.XtraBars.BarButtonItem();
            this.miProjectSave = new DevExpress.XtraBars.BarButtonItem();
            this.miProjectSaveAs = new DevExpress.XtraBars.BarButtonItem();
            this.miSaveAll = new DevExpress.XtraBars.BarButtonItem();
            this.miRepositoryConnection = new DevExpress.XtraBars.BarButtonItem();
            this.miOptions = new DevExpress.XtraBars.BarButtonItem();
            this.miExit = new DevExpress.XtraBars.BarButtonItem();
            this.pmTreeView = new DevExpress.XtraBars.PopupMenu();
            this.bmTreeView = new DevExpress.XtraBars.BarManager();
            this.barDockControl5 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl6 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl7 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl8 = new DevExpress.XtraBars.BarDockControl();
            this.rpBarManagerTreeView = new DevExpress.XtraEditors.Repository.PersistentRepository();
            this.miEdit = new DevExpress.XtraBars.BarButtonItem();
            this.miDelete = new DevExpress.XtraBars.BarButtonItem();
            this.miCut = new DevExpress.XtraBars.BarButtonItem();
            this.miCopy = new DevExpress.XtraBars.BarButtonItem();
            this.miPaste = new DevExpress.XtraBars.BarButtonItem();
            this.miMoveUp = new DevExpress.XtraBars.BarButtonItem();
            this.miMoveDown = new DevExpress.XtraBars.BarButtonItem();
            this.miEditSubItem = new DevExpress.XtraBars.BarSubItem();
            this.miRename = new DevExpress.XtraBars.BarButtonItem();
            this.miRefresh = new DevExpress.XtraBars.BarButtonItem();
            this.miToolsSubItem = new DevExpress.XtraBars.BarSubItem();
            this.miValidate = new DevExpress.XtraBars.BarButtonItem();
            this.miImport = new DevExpress.XtraBars.BarButtonItem();
            this.miExport = new DevExpress.XtraBars.BarButtonItem();
            this.miObjectSubItem = new DevExpress.XtraBars.BarSubItem();
            this.tbObject = new DevExpress.XtraBars.Bar();
            this.miHelpSubItem = new DevExpress.XtraBars.BarSubItem();
            this.miHelp = new DevExpress.XtraBars.BarButtonItem();
            this.miAppRegistration = new DevExpress.XtraBars.BarButtonItem();
            this.miConsoleAbout = new DevExpress.XtraBars.BarButtonItem();
            this.siRepositoryName = new DevExpress.XtraBars.BarStaticItem();
            this.siFiller = new DevExpress.XtraBars.BarStaticItem();
            this.tmPopup = new System.Timers.Timer();
            this.pnChildInspMain = new System.Windows.Forms.Panel();
            this.pnChildInsp = new System.Windows.Forms.Panel();
            this.pnObjInspMain = new System.Windows.Forms.Panel();
            this.pnObjInsp = new System.Windows.Forms.Panel();
            this.pnMainForm = new System.Windows.Forms.Panel();
            this.spObjInsp = new System.Windows.Forms.Splitter();
            this.spChildInsp = new System.Windows.Forms.Splitter();
            this.miConsoleSubItem = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.bmMain)).BeginInit();
            this.pnMain.SuspendLayout();
            this.pnMainBorder.SuspendLayout();
            this.pnTreeViewMain.SuspendLayout();
            this.pnTreeViewBorder.SuspendLayout();
            this.pnPropInspMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pmTreeView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bmTreeView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tmPopup)).BeginInit();
            this.pnChildInspMain.SuspendLayout();
            this.pnObjInspMain.SuspendLayout();
            this.pnMainForm.SuspendLayout();
            this.SuspendLayout();
            // 
            // bmMain
            // 
            this.bmMain.AllowCustomization = false;
            this.bmMain.AllowShowToolbarsPopup = false;
            this.bmMain.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.tbObject});
            this.bmMain.Categories.AddRange(new string[] {
            "Console",
            "Application",
            "Project",
            "Edit",
            "Clipboard",
            "Move",
            "Object",
            "View",
            "Tools",
            "Help",
            "Status"});
            this.bmMain.Form = this;
            this.bmMain.Images = this.ilBarManagerMain;
            this.bmMain.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.miProjectSubItem,
            this.miProjectNew,
            this.miProjectOpenClose,
            this.miProjectClose,
            this.miProjectSave,
            this.miConsoleSubItem,
            this.miRepositoryConnection,
            this.miEditSubItem,
            this.miNewChild,
            this.miEdit,
            this.miDelete,
            this.miCut,
            this.miCopy,
            this.miPaste,
            this.miMoveUp,
            this.miMoveDown,
            this.miRename,
            this.miRefresh,
            this.miToolsSubItem,
            this.miValidate,
            this.miImport,
            this.miExport,
            this.miOptions,
            this.miExit,
            this.miProjectSaveAs,
            this.miSaveAll,
            this.miObjectSubItem,
            this.miHelpSubItem,
            this.miHelp,
            this.miAppRegistration,
            this.miConsoleAbout,
            this.siRepositoryName,
            this.siFiller});
            this.bmMain.MaxItemId = 42;
            this.bmMain.QueryShowPopupMenu += new DevExpress.XtraBars.QueryShowPopupMenuEventHandler(this.bmMain_QueryShowPopupMenu);
            // 
            // ilBarManagerMain
            // 
            this.ilBarManagerMain.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            this.ilBarManagerMain.ImageSize = new System.Drawing.Size(16, 16);
            this.ilBarManagerMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilBarManagerMain.ImageStream")));
            this.ilBarManagerMain.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // tbMainMenu
            // 
            this.tbMainMenu.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            this.tbMainMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.miProjectSubItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.miEditSubItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.miToolsSubItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.miObjectSubItem, false, "Object", -1, 0, true, false),
            new DevExpress.XtraBars.LinkPersistInfo(this.miHelpSubItem)});
            this.tbMainMenu.Options = ((DevExpress.XtraBars.BarOptionFlags)(((((DevExpress.XtraBars.BarOptionFlags.NoCustomizeToolbar | DevExpress.XtraBars.BarOptionFlags.NoRotateToolbar)
                        | DevExpress.XtraBars.BarOptionFlags.NoSizeToolbar)
                        | DevExpress.XtraBars.BarOptionFlags.NoClipToolbar)
                        | DevExpress.XtraBars.BarOptionFlags.NoMoveToolbar)
                        | DevExpress.XtraBars.BarOptionFlags.MultiLine));
            // 
            // tbMainToolbar
            // 
            this.tbMainToolbar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.miNewChild),
            new DevExpress.XtraBars.LinkPersistInfo(this.miProjectNew),
            new DevExpress.XtraBars.LinkPersistInfo(this.miProjectOpenClose, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.miProjectClose),
            new DevExpress.XtraBars.LinkPersistInfo(this.miProjectSave, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.miSaveAll),
            new DevExpress.XtraBars.LinkPersistInfo(this.miCut, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.miCopy),
            new DevExpress.XtraBars.LinkPersistInfo(this.miPaste),
            new DevExpress.XtraBars.LinkPersistInfo(this.miEdit, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.miDelete),
            new DevExpress.XtraBars.LinkPersistInfo(this.miRefresh),
            new DevExpress.XtraBars.LinkPersistInfo(this.miValidate, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.miMoveUp, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.miMoveDown),
            new DevExpress.XtraBars.LinkPersistInfo(this.miImport, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.miExport),
            new DevExpress.XtraBars.LinkPersistInfo(this.miOptions, true)});
            this.tbMainToolbar.Options = ((DevExpress.XtraBars.BarOptionFlags)(((DevExpress.XtraBars.BarOptionFlags.NoCustomizeToolbar | DevExpress.XtraBars.BarOptionFlags.NoRotateToolbar)
                        | DevExpress.XtraBars.BarOptionFlags.MultiLine)));
            // 
            // tbStatusBar
            // 
            this.tbStatusBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.siFiller),
            new DevExpress.XtraBars.LinkPersistInfo(this.siRepositoryName)});
            // 
            // pnMain
            // 
            this.pnMain.BackColor = System.Drawing.SystemColors.Control;
            this.pnMain.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.pnMainBorder});
            this.pnMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnMain.DockPadding.Left = 2;
            this.pnMain.Name = "pnMain";
            this.pnMain.Size = new System.Drawing.Size(352, 309);
            this.pnMain.TabIndex = 6;
            // 
            // pnMainBorder
            // 
            this.pnMainBorder.BackColor = System.Drawing.SystemColors.Control;
            this.pnMainBorder.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.pnTreeViewMain,
            this.spPropInsp,
            this.pnPropInspMain});
            this.pnMainBorder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnMainBorder.Location = new System.Drawing.Point(2, 0);
            this.pnMainBorder.Name = "pnMainBorder";
            this.pnMainBorder.Size = new System.Drawing.Size(350, 309);
            this.pnMainBorder.TabIndex = 2;
            // 
            // pnTreeViewMain
            // 
            this.pnTreeViewMain.BackColor = System.Drawing.SystemColors.Control;
            this.pnTreeViewMain.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.pnTreeViewBorder,
            this.btPropInspShow});
            this.pnTreeViewMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnTreeViewMain.Name = "pnTreeViewMain";
            this.pnTreeViewMain.Size = new System.Drawing.Size(350, 104);
            this.pnTreeViewMain.TabIndex = 4;
            // 
            // pnTreeViewBorder
            // 
            this.pnTreeViewBorder.BackColor = System.Drawing.SystemColors.ControlDark;
            this.pnTreeViewBorder.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.tvMain});
            this.pnTreeViewBorder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnTreeViewBorder.DockPadding.All = 1;
            this.pnTreeViewBorder.Name = "pnTreeViewBorder";
            this.pnTreeViewBorder.Size = new System.Drawing.Size(350, 84);
            this.pnTreeViewBorder.TabIndex = 0;
            // 
            // tvMain
            // 
            this.tvMain.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvMain.HideSelection = false;
            this.tvMain.ImageIndex = -1;
            this.tvMain.ItemHeight = 18;
            this.tvMain.Location = new System.Drawing.Point(1, 1);
            this.tvMain.Name = "tvMain";
            this.bmMain.SetPopupContextMenu(this.tvMain, this.pmTreeView);
            this.tvMain.SelectedImageIndex = -1;
            this.tvMain.Size = new System.Drawing.Size(348, 82);
            this.tvMain.TabIndex = 1;
            this.tvMain.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tvMain_KeyDown);
            this.tvMain.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.tvMain_AfterExpand);
            this.tvMain.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.tvMain_AfterCollapse);
            this.tvMain.DoubleClick += new System.EventHandler(this.tvMain_DoubleClick);
            this.tvMain.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvMain_AfterSelect);
            this.tvMain.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvMain_BeforeSelect);
            this.tvMain.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvMain_BeforeExpand);
            // 
            // btPropInspShow
            // 
            this.btPropInspShow.AutoSize = false;
            this.btPropInspShow.Border = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btPropInspShow.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btPropInspShow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btPropInspShow.Image = ((System.Drawing.Image)(resources.GetObject("btPropInspShow.Image")));
            this.btPropInspShow.Location = new System.Drawing.Point(0, 84);
            this.btPropInspShow.Name = "btPropInspShow";
            this.btPropInspShow.Size = new System.Drawing.Size(350, 20);
            this.btPropInspShow.TabIndex = 2;
            this.btPropInspShow.Text = "         Properties";
            this.btPropInspShow.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.btPropInspShow.Visible = false;
            this.btPropInspShow.Click += new System.EventHandler(this.btPropInspShow_Click);
            // 
            // spPropInsp
            // 
            this.spPropInsp.BackColor = System.Drawing.SystemColors.Control;
            this.spPropInsp.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.spPropInsp.Location = new System.Drawing.Point(0, 104);
            this.spPropInsp.Name = "spPropInsp";
            this.spPropInsp.Size = new System.Drawing.Size(350, 5);
            this.spPropInsp.TabIndex = 3;
            this.spPropInsp.TabStop = false;
            this.spPropInsp.Visible = false;
            // 
            // pnPropInspMain
            // 
            this.pnPropInspMain.BackColor = System.Drawing.SystemColors.Control;
            this.pnPropInspMain.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.pnPropInsp,
            this.btPropInspHide});
            this.pnPropInspMain.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnPropInspMain.Location = new System.Drawing.Point(0, 109);
            this.pnPropInspMain.Name = "pnPropInspMain";
            this.pnPropInspMain.Size = new System.Drawing.Size(350, 200);
            this.pnPropInspMain.TabIndex = 2;
            this.pnPropInspMain.Visible = false;
            this.pnPropInspMain.VisibleChanged += new System.EventHandler(this.pnPropInspMain_VisibleChanged);
            // 
            // pnPropInsp
            // 
            this.pnPropInsp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnPropInsp.Location = new System.Drawing.Point(0, 20);
            this.pnPropInsp.Name = "pnPropInsp";
            this.pnPropInsp.Size = new System.Drawing.Size(350, 180);
            this.pnPropInsp.TabIndex = 0;
            this.pnPropInsp.Enter += new System.EventHandler(this.pnPropInsp_Enter);
            this.pnPropInsp.Leave += new System.EventHandler(this.pnPropInsp_Leave);
            // 
            // btPropInspHide
            // 
            this.btPropInspHide.AutoSize = false;
            this.btPropInspHide.Border = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btPropInspHide.Dock = System.Windows.Forms.DockStyle.Top;
            this.btPropInspHide.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btPropInspHide.Image = ((System.Drawing.Image)(resources.GetObject("btPropInspHide.Image")));
            this.btPropInspHide.Name = "btPropInspHide";
            this.btPropInspHide.Size = new System.Drawing.Size(350, 20);
            this.btPropInspHide.TabIndex = 1;
            this.btPropInspHide.Text = "         Properties";
            this.btPropInspHide.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.btPropInspHide.Click += new System.EventHandler(this.btPropInspHide_Click);
            // 
            // ilDefaultIcon
            // 
            this.ilDefaultIcon.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.ilDefaultIcon.ImageSize = new System.Drawing.Size(16, 16);
            this.ilDefaultIcon.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilDefaultIcon.ImageStream")));
            this.ilDefaultIcon.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // miProjectSubItem
            // 
            this.miProjectSubItem.Caption = "&File";
            this.miProjectSubItem.CategoryIndex = 2;
            this.miProjectSubItem.Id = 2;
            this.miProjectSubItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.miNewChild, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.miProjectNew),
            new DevExpress.XtraBars.LinkPersistInfo(this.miProjectOpenClose, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.miProjectClose),
            new DevExpress.XtraBars.LinkPersistInfo(this.miProjectSave, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.miProjectSaveAs),
            new DevExpress.XtraBars.LinkPersistInfo(this.miSaveAll),
            new DevExpress.XtraBars.LinkPersistInfo(this.miRepositoryConnection, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.miOptions),
            new DevExpress.XtraBars.LinkPersistInfo(this.miExit, true)});
            this.miProjectSubItem.Name = "miProjectSubItem";
            // 
            // miNewChild
            // 
            this.miNewChild.Caption = "New";
            this.miNewChild.CategoryIndex = 3;
            this.miNewChild.Id = 21;
            this.miNewChild.ImageIndex = 0;
            this.miNewChild.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.N | System.Windows.Forms.Keys.Control));
            this.miNewChild.Name = "miNewChild";
            // 
            // miProjectNew
            // 
            this.miProjectNew.Caption = "New";
            this.miProjectNew.CategoryIndex = 2;
            this.miProjectNew.Id = 3;
            this.miProjectNew.ImageIndex = 20;
            this.miProjectNew.Name = "miProjectNew";
            // 
            // miProjectOpenClose
            // 
            this.miProjectOpenClose.Caption = "Open/Close";
            this.miProjectOpenClose.CategoryIndex = 2;
            this.miProjectOpenClose.Id = 4;
            this.miProjectOpenClose.ImageIndex = 1;
            this.miProjectOpenClose.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.O | System.Windows.Forms.Keys.Control));
            this.miProjectOpenClose.Name = "miProjectOpenClose";
            // 
            // miProjectClose
            // 
            this.miProjectClose.Caption = "Close";
            this.miProjectClose.CategoryIndex = 2;
            this.miProjectClose.Id = 5;
            this.miProjectClose.ImageIndex = 3;
            this.miProjectClose.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.F4 | System.Windows.Forms.Keys.Control));
            this.miProjectClose.Name = "miProjectClose";
            // 
            // miProjectSave
            // 
            this.miProjectSave.Caption = "&Save";
            this.miProjectSave.CategoryIndex = 2;
            this.miProjectSave.Id = 6;
            this.miProjectSave.ImageIndex = 2;
            this.miProjectSave.Name = "miProjectSave";
            // 
            // miProjectSaveAs
            // 
            this.miProjectSaveAs.Caption = "Save As";
            this.miProjectSaveAs.CategoryIndex = 2;
            this.miProjectSaveAs.Id = 40;
            this.miProjectSaveAs.Name = "miProjectSaveAs";
            // 
            // miSaveAll
            // 
            this.miSaveAll.Caption = "Save &All";
            this.miSaveAll.CategoryIndex = 2;
            this.miSaveAll.Hint = "Save All";
            this.miSaveAll.Id = 25;
            this.miSaveAll.ImageIndex = 18;
            this.miSaveAll.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control));
            this.miSaveAll.Name = "miSaveAll";
            this.miSaveAll.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miSaveAll_ItemClick);
            // 
            // miRepositoryConnection
            // 
            this.miRepositoryConnection.Caption = "&Repository Manager";
            this.miRepositoryConnection.Hint = "Repository Connection Manager";
            this.miRepositoryConnection.Id = 22;
            this.miRepositoryConnection.ImageIndex = 19;
            this.miRepositoryConnection.Name = "miRepositoryConnection";
            this.miRepositoryConnection.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miRepositoryConnection_ItemClick);
            // 
            // miOptions
            // 
            this.miOptions.Caption = "&Options";
            this.miOptions.CategoryIndex = 8;
            this.miOptions.Hint = "Options";
            this.miOptions.Id = 20;
            this.miOptions.ImageIndex = 10;
            this.miOptions.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.F9 | System.Windows.Forms.Keys.Shift));
            this.miOptions.Name = "miOptions";
            this.miOptions.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miOptions_ItemClick);
            // 
            // miExit
            // 
            this.miExit.Caption = "E&xit";
            this.miExit.Id = 24;
            this.miExit.Name = "miExit";
            this.miExit.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miExit_ItemClick);
            // 
            // pmTreeView
            // 
            this.pmTreeView.Manager = this.bmTreeView;
            this.pmTreeView.Name = "pmTreeView";
            // 
            // bmTreeView
            // 
            this.bmTreeView.DockControls.Add(this.barDockControl5);
            this.bmTreeView.DockControls.Add(this.barDockControl6);
            this.bmTreeView.DockControls.Add(this.barDockControl7);
            this.bmTreeView.DockControls.Add(this.barDockControl8);
            this.bmTreeView.EditorsRepository = this.rpBarManagerTreeView;
            this.bmTreeView.Form = this;
            this.bmTreeView.MaxItemId = 0;
            // 
            // barDockControl5
            // 
            this.barDockControl5.CausesValidation = false;
            this.barDockControl5.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControl5.Location = new System.Drawing.Point(0, 0);
            this.barDockControl5.Size = new System.Drawing.Size(0, 23);
            // 
            // barDockControl6
            // 
            this.barDockControl6.CausesValidation = false;
            this.barDockControl6.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControl6.Location = new System.Drawing.Point(0, 0);
            this.barDockControl6.Size = new System.Drawing.Size(0, 0);
            // 
            // barDockControl7
            // 
            this.barDockControl7.CausesValidation = false;
            this.barDockControl7.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControl7.Location = new System.Drawing.Point(352, 0);
            this.barDockControl7.Size = new System.Drawing.Size(0, 0);
            // 
            // barDockControl8
            // 
            this.barDockControl8.CausesValidation = false;
            this.barDockControl8.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControl8.Location = new System.Drawing.Point(0, 0);
            this.barDockControl8.Size = new System.Drawing.Size(0, 0);
            // 
            // miEdit
            // 
            this.miEdit.Caption = "Edit";
            this.miEdit.CategoryIndex = 3;
            this.miEdit.Id = 8;
            this.miEdit.ImageIndex = 14;
            this.miEdit.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.F2 | System.Windows.Forms.Keys.Shift));
            this.miEdit.Name = "miEdit";
            // 
            // miDelete
            // 
            this.miDelete.Caption = "Delete";
            this.miDelete.CategoryIndex = 3;
            this.miDelete.Id = 9;
            this.miDelete.ImageIndex = 7;
            this.miDelete.Name = "miDelete";
            // 
            // miCut
            // 
            this.miCut.Caption = "Cut";
            this.miCut.CategoryIndex = 4;
            this.miCut.Id = 10;
            this.miCut.ImageIndex = 4;
            this.miCut.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.X | System.Windows.Forms.Keys.Control));
            this.miCut.Name = "miCut";
            // 
            // miCopy
            // 
            this.miCopy.Caption = "Copy";
            this.miCopy.CategoryIndex = 4;
            this.miCopy.Id = 11;
            this.miCopy.ImageIndex = 5;
            this.miCopy.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control));
            this.miCopy.Name = "miCopy";
            // 
            // miPaste
            // 
            this.miPaste.Caption = "Paste";
            this.miPaste.CategoryIndex = 4;
            this.miPaste.Id = 12;
            this.miPaste.ImageIndex = 6;
            this.miPaste.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.V | System.Windows.Forms.Keys.Control));
            this.miPaste.Name = "miPaste";
            // 
            // miMoveUp
            // 
            this.miMoveUp.Caption = "Move Up";
            this.miMoveUp.CategoryIndex = 5;
            this.miMoveUp.Id = 13;
            this.miMoveUp.ImageIndex = 8;
            this.miMoveUp.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.U | System.Windows.Forms.Keys.Alt));
            this.miMoveUp.Name = "miMoveUp";
            // 
            // miMoveDown
            // 
            this.miMoveDown.Caption = "Move Down";
            this.miMoveDown.CategoryIndex = 5;
            this.miMoveDown.Id = 14;
            this.miMoveDown.ImageIndex = 9;
            this.miMoveDown.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.W | System.Windows.Forms.Keys.Control));
            this.miMoveDown.Name = "miMoveDown";
            // 
            // miEditSubItem
            // 
            this.miEditSubItem.Caption = "&Edit";
            this.miEditSubItem.CategoryIndex = 3;
            this.miEditSubItem.Id = 15;
            this.miEditSubItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.miEdit),
            new DevExpress.XtraBars.LinkPersistInfo(this.miDelete),
            new DevExpress.XtraBars.LinkPersistInfo(this.miRename),
            new DevExpress.XtraBars.LinkPersistInfo(this.miCut, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.miCopy),
            new DevExpress.XtraBars.LinkPersistInfo(this.miPaste),
            new DevExpress.XtraBars.LinkPersistInfo(this.miRefresh, true)});
            this.miEditSubItem.Name = "miEditSubItem";
            // 
            // miRename
            // 
            this.miRename.Caption = "Rename";
            this.miRename.CategoryIndex = 3;
            this.miRename.Id = 41;
            this.miRename.Name = "miRename";
            // 
            // miRefresh
            // 
            this.miRefresh.Caption = "Refresh";
            this.miRefresh.CategoryIndex = 3;
            this.miRefresh.Hint = "Refresh";
            this.miRefresh.Id = 31;
            this.miRefresh.ImageIndex = 15;
            this.miRefresh.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.F5);
            this.miRefresh.Name = "miRefresh";
            // 
            // miToolsSubItem
            // 
            this.miToolsSubItem.Caption = "&Actions";
            this.miToolsSubItem.CategoryIndex = 8;
            this.miToolsSubItem.Id = 19;
            this.miToolsSubItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.miValidate),
            new DevExpress.XtraBars.LinkPersistInfo(this.miMoveUp, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.miMoveDown),
            new DevExpress.XtraBars.LinkPersistInfo(this.miImport, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.miExport)});
            this.miToolsSubItem.Name = "miToolsSubItem";
            // 
            // miValidate
            // 
            this.miValidate.Caption = "Validate";
            this.miValidate.CategoryIndex = 8;
            this.miValidate.Hint = "Validate";
            this.miValidate.Id = 26;
            this.miValidate.ImageIndex = 13;
            this.miValidate.Name = "miValidate";
            // 
            // miImport
            // 
            this.miImport.Caption = "Import";
            this.miImport.CategoryIndex = 8;
            this.miImport.Hint = "Import";
            this.miImport.Id = 32;
            this.miImport.ImageIndex = 16;
            this.miImport.Name = "miImport";
            // 
            // miExport
            // 
            this.miExport.Caption = "Export";
            this.miExport.CategoryIndex = 8;
            this.miExport.Hint = "Export";
            this.miExport.Id = 33;
            this.miExport.ImageIndex = 17;
            this.miExport.Name = "miExport";
            // 
            // miObjectSubItem
            // 
            this.miObjectSubItem.Caption = "Object";
            this.miObjectSubItem.CategoryIndex = 6;
            this.miObjectSubItem.Id = 27;
            this.miObjectSubItem.Name = "miObjectSubItem";
            this.miObjectSubItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            // 
            // tbObject
            // 
            this.tbObject.BarName = "tbObject";
            this.tbObject.DockCol = 1;
            this.tbObject.DockRow = 1;
            this.tbObject.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.tbObject.FloatSize = new System.Drawing.Size(0, 0);
            this.tbObject.Offset = 444;
            this.tbObject.Options = ((DevExpress.XtraBars.BarOptionFlags)((((DevExpress.XtraBars.BarOptionFlags.NoCustomizeToolbar | DevExpress.XtraBars.BarOptionFlags.NoRotateToolbar)
                        | DevExpress.XtraBars.BarOptionFlags.NoMoveToolbar)
                        | DevExpress.XtraBars.BarOptionFlags.MultiLine)));
            this.tbObject.Text = "Object Toolbar";
            // 
            // miHelpSubItem
            // 
            this.miHelpSubItem.Caption = "&Help";
            this.miHelpSubItem.CategoryIndex = 9;
            this.miHelpSubItem.Id = 28;
            this.miHelpSubItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.miHelp),
            new DevExpress.XtraBars.LinkPersistInfo(this.miAppRegistration, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.miConsoleAbout, true)});
            this.miHelpSubItem.Name = "miHelpSubItem";
            // 
            // miHelp
            // 
            this.miHelp.Caption = "&Help";
            this.miHelp.CategoryIndex = 9;
            this.miHelp.Id = 39;
            this.miHelp.Name = "miHelp";
            this.miHelp.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miHelp_ItemClick);
            // 
            // miAppRegistration
            // 
            this.miAppRegistration.Caption = "&Registration";
            this.miAppRegistration.CategoryIndex = 9;
            this.miAppRegistration.Id = 29;
            this.miAppRegistration.Name = "miAppRegistration";
            // 
            // miConsoleAbout
            // 
            this.miConsoleAbout.Caption = "&About";
            this.miConsoleAbout.CategoryIndex = 9;
            this.miConsoleAbout.Id = 30;
            this.miConsoleAbout.Name = "miConsoleAbout";
            this.miConsoleAbout.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.miConsoleAbout_ItemClick);
            // 
            // siRepositoryName
            // 
            this.siRepositoryName.Caption = "Repository: SampleRepository@db-host.example";
            this.siRepositoryName.CategoryIndex = 10;
            this.siRepositoryName.Id = 34;
            this.siRepositoryName.LeftIndent = 1;
            this.siRepositoryName.Name = "siRepositoryName";
            this.siRepositoryName.RightIndent = 1;
            this.siRepositoryName.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // siFiller
            // 
            this.siFiller.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
            this.siFiller.CategoryIndex = 10;
            this.siFiller.Id = 37;
            this.siFiller.LeftIndent = 1;
            this.siFiller.Name = "siFiller";
            this.siFiller.RightIndent = 1;
            this.siFiller.TextAlignment = System.Drawing.StringAlignment.Near;
            this.siFiller.Width = 32;
            // 
            // tmPopup
            // 
            this.tmPopup.AutoReset = false;
            this.tmPopup.SynchronizingObject = this;
            this.tmPopup.Elapsed += new System.Timers.ElapsedEventHandler(this.tmPopup_Elapsed);
            // 
            // pnChildInspMain
            // 
            this.pnChildInspMain.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.pnChildInsp});
            this.pnChildInspMain.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnChildInspMain.DockPadding.Left = 2;
            this.pnChildInspMain.DockPadding.Right = 2;
            this.pnChildInspMain.Location = new System.Drawing.Point(0, 314);
            this.pnChildInspMain.Name = "pnChildInspMain";
            this.pnChildInspMain.Size = new System.Drawing.Size(752, 120);
            this.pnChildInspMain.TabIndex = 8;
            // 
            // pnChildInsp
            // 
            this.pnChildInsp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnChildInsp.Location = new System.Drawing.Point(2, 0);
            this.pnChildInsp.Name = "pnChildInsp";
            this.pnChildInsp.Size = new System.Drawing.Size(748, 120);
            this.pnChildInsp.TabIndex = 0;
            this.pnChildInsp.Enter += new System.EventHandler(this.pnChildInsp_Enter);
            this.pnChildInsp.Leave += new System.EventHandler(this.pnChildInsp_Leave);
            // 
            // pnObjInspMain
            // 
            this.pnObjInspMain.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.pnObjInsp});
            this.pnObjInspMain.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnObjInspMain.DockPadding.Right = 2;
            this.pnObjInspMain.DockPadding.Top = 1;
            this.pnObjInspMain.Location = new System.Drawing.Point(357, 0);
            this.pnObjInspMain.Name = "pnObjInspMain";
            this.pnObjInspMain.Size = new System.Drawing.Size(395, 309);
            this.pnObjInspMain.TabIndex = 10;
            // 
            // pnObjInsp
            // 
            this.pnObjInsp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnObjInsp.Location = new System.Drawing.Point(0, 1);
            this.pnObjInsp.Name = "pnObjInsp";
            this.pnObjInsp.Size = new System.Drawing.Size(393, 308);
            this.pnObjInsp.TabIndex = 0;
            this.pnObjInsp.Enter += new System.EventHandler(this.pnObjInsp_Enter);
            this.pnObjInsp.Leave += new System.EventHandler(this.pnObjInsp_Leave);
            // 
            // pnMainForm
            // 
            this.pnMainForm.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.pnMain,
            this.spObjInsp,
            this.pnObjInspMain,
            this.spChildInsp,
            this.pnChildInspMain});
            this.pnMainForm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnMainForm.Location = new System.Drawing.Point(0, 48);
            this.pnMainForm.Name = "pnMainForm";
            this.pnMainForm.Size = new System.Drawing.Size(752, 434);
            this.pnMainForm.TabIndex = 12;
            // 
            // spObjInsp
            // 
            this.spObjInsp.Dock = System.Windows.Forms.DockStyle.Right;
            this.spObjInsp.Location = new System.Drawing.Point(352, 0);
            this.spObjInsp.Name = "spObjInsp";
            this.spObjInsp.Size = new System.Drawing.Size(5, 309);
            this.spObjInsp.TabIndex = 11;
            this.spObjInsp.TabStop = false;
            // 
            // spChildInsp
            // 
            this.spChildInsp.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.spChildInsp.Location = new System.Drawing.Point(0, 309);
            this.spChildInsp.Name = "spChildInsp";
            this.spChildInsp.Size = new System.Drawing.Size(752, 5);
            this.spChildInsp.TabIndex = 12;
            this.spChildInsp.TabStop = false;
            // 
            // miConsoleSubItem
            // 
            this.miConsoleSubItem.Caption = "&Console";
            this.miConsoleSubItem.Id = 38;
            this.miConsoleSubItem.Name = "miConsoleSubItem";
            // 
            // CxConsoleMainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(752, 501);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.pnMainForm,
            this.barDockControl7,
            this.barDockControl8,
            this.barDockControl6,
            this.barDockControl5});
            this.MinimumSize = new System.Drawing.Size(320, 200);
            this.Name = "CxConsoleMainForm";
            this.Text = "CxConsoleMainForm";
            this.Resize += new System.EventHandler(this.CxConsoleMainForm_Resize);
            this.Activated += new System.EventHandler(this.CxConsoleMainForm_Activated);
            ((System.ComponentModel.ISupportInitialize)(this.bmMain)).EndInit();
            this.pnMain.ResumeLayout(false);
            this.pnMainBorder.ResumeLayout(false);
            this.pnTreeViewMain.ResumeLayout(false);
            this.pnTreeViewBorder.ResumeLayout(false);
            this.pnPropInspMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pmTreeView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bmTreeView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tmPopup)).EndInit();
            this.pnChildInspMain.ResumeLayout(false);
            this.pnObjInspMain.ResumeLayout(false);
            this.pnMainForm.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion Windows Form Designer generated code

		/// <summary>
		/// tvMain.BeforeExpand event handler.
		/// </summary>
		private void tvMain_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			// DoBeforeExpand returns true on a loading failure, which cancels the expand.
			e.Cancel = DoBeforeExpand(e.Node);
		}

		/// <summary>
		/// tvMain.AfterSelect event handler.
		/// </summary>
		private void tvMain_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Every selection change funnels into DoAfterSelect, which respects the disable
			// counter.
			DoAfterSelect(e.Node);
		}

		/// <summary>
		/// miExit.miExit_ItemClick event handler.
		/// </summary>
		private void miExit_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Layout is saved before Close, so it is kept even if closing is then cancelled.
			SaveLayout();
			// Closing asks for the confirmation once, in FormCanClose.
			Close();
		}

		/// <summary>
		/// miRepositoryConnection.ItemClick event handler.
		/// </summary>
		private void miRepositoryConnection_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Only an OK result compares the connection and may reconnect.
			using (CxConnectionManagerDialog dialog = new CxConnectionManagerDialog())
			{
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					DoOnConnectionChanged();
				}
			}
		}

		/// <summary>
		/// miSaveAll.ItemClick event handler.
		/// </summary>
		private void miSaveAll_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			SaveRepository();
		}

		/// <summary>
		/// pnObjInsp.Enter event handler.
		/// </summary>
		private void pnObjInsp_Enter(object sender, EventArgs e)
		{
			// Posting defers the action update until focus has settled in the inspector.
			PostSynchronizeActionsMessage();
		}

		/// <summary>
		/// pnObjInsp.Leave event handler.
		/// </summary>
		private void pnObjInsp_Leave(object sender, EventArgs e)
		{
			PostSynchronizeActionsMessage();
		}

		/// <summary>
		/// tvMain.DoubleClick event handler.
		/// </summary>
		private void tvMain_DoubleClick(object sender, EventArgs e)
		{
			// Uses the selected node rather than the clicked point.
			TreeNode node = tvMain.SelectedNode;
			if (node != null)
			{
				DoOnDoubleClick(node);
			}
		}

		/// <summary>
		/// miOptions.ItemClick event handler.
		/// </summary>
		private void miOptions_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// After OK the selection is processed again, rebuilding inspectors and actions under
			// the new options.
			if (CxOptionsForm.Execute() == DialogResult.OK)
			{
				DoAfterSelect(tvMain.SelectedNode);
			}
		}

		/// <summary>
		/// FormResize event handler.
		/// </summary>
		private void CxConsoleMainForm_Resize(object sender, EventArgs e)
		{
			DoOnFormResize();
		}

		/// <summary>
		/// Gets about object of the selected application to show.
		/// </summary>
		/// <param name="aboutCaption">Caption name.</param>
		/// <returns>Return about object.</returns>
		private PrileRexFrame GetAboutObject(out string aboutCaption)
		{
			// Null when no application is selected or its about object is not a PrileRexFrame.
			CxRepositoryApplication app = GetSelectedApplication();
			aboutCaption = null;
			if (app == null)
			{
				return null;
			}

			object o = app.GetAboutObject();
			if (o != null && o is PrileRexFrame)
			{
				// The caption includes the application's display name and version.
				aboutCaption = string.Format("About Zentra {0}", app.DisplayNameAndVersion);
				return (PrileRexFrame) o;
			}
			return null;
		}

		/// <summary>
		/// miAbout.ItemClick event handler.
		/// </summary>
		private void miConsoleAbout_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Falls back to the default about form when the application offers no about object.
			string aboutCaption;
			PrileRexFrame obj = GetAboutObject(out aboutCaption);
			if (obj != null)
			{
				using (CxAboutForm f = new CxAboutForm(obj))
				{
					f.Text = aboutCaption;
					f.ShowDialog();
				}
			}
			else
			{
				using (CxAboutForm f = new CxAboutForm())
				{
					f.ShowDialog();
				}
			}
		}

		/// <summary>
		/// tvMain.BeforeSelect event handler.
		/// </summary>
		private void tvMain_BeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
			// Cancels selection changes raised while a selection is still being processed.
			e.Cancel = m_IsInAfterSelect;
		}

		/// <summary>
		/// tvMain.KeyDown event handler.
		/// </summary>
		private void tvMain_KeyDown(object sender, KeyEventArgs e)
		{
			// Plain Delete runs the node's "Delete" action when it has one; Return without
			// modifiers acts like a double-click.
			if (e.KeyCode == Keys.Delete && e.Modifiers == Keys.None)	// Ignore Shift+Delete
			{
				CxTreeNodeTag tag = GetTag(tvMain.SelectedNode);
				if (tag != null && tag.ActionOwner != null)
				{
					CxRepositoryAction a = tag.ActionOwner.FindAction("Delete");
					if (a != null)
					{
						m_ActionController.DoAction(a);
					}
				}
			}
			else if (e.KeyCode == Keys.Return && e.Modifiers == Keys.None)
			{
				DoOnDoubleClick(tvMain.SelectedNode);
			}
		}

		/// <summary>
		/// Form.Activate event handler.
		/// </summary>
		private void CxConsoleMainForm_Activated(object sender, EventArgs e)
		{
			// Deferred so the focused control is known when actions are synchronized.
			PostSynchronizeActionsMessage();
		}

		/// <summary>
		/// BarManager.QueryShowPopupMenu event handler.
		/// </summary>
		private void bmMain_QueryShowPopupMenu(object sender, QueryShowPopupMenuEventArgs e)
		{
			// Need time to synchronize actions.
			m_LastTreeViewMenuPosition = e.Position;
			// The bar manager's own menu is cancelled and the position kept; the timer opens the
			// menu later, after any pending synchronization has refilled it.
			e.Cancel = true;
			tmPopup.Start();
		}

		/// <summary>
		/// Timer event handler.
		/// </summary>
		private void tmPopup_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// A popup requested during selection processing is retried later instead of showing
			// stale actions.
			tmPopup.Stop();
			if (!IsClosed)
			{
				if (m_IsInAfterSelect)
				{
					tmPopup.Start();
					return;
				}
				// Opens at the position stored by bmMain_QueryShowPopupMenu.
				pmTreeView.ShowPopup(m_LastTreeViewMenuPosition);
			}
		}

		/// <summary>
		/// pnPropInspMain.VisibleChanged method handler.
		/// </summary>
		private void pnPropInspMain_VisibleChanged(object sender, EventArgs e)
		{
			// Keeps the splitter and the show button in step with the property panel.
			DoOnPropertyInspectorVisibleChanged();
		}

		/// <summary>
		/// btPropInspHide.Click method handler.
		/// </summary>
		private void btPropInspHide_Click(object sender, EventArgs e)
		{
			// The choice is stored and survives selection changes and layout save; the panel is
			// rebuilt for the current node.
			m_IsPropertyInspectorVisible = false;
			LoadPropertyInspector();
		}

		/// <summary>
		/// btPropInspShow.Click method handler.
		/// </summary>
		private void btPropInspShow_Click(object sender, EventArgs e)
		{
			// Shows the inspector again only if the current node has one; otherwise the choice
			// just waits for such a node.
			m_IsPropertyInspectorVisible = true;
			LoadPropertyInspector();
		}

		/// <summary>
		/// pnChildInsp.Enter event handler.
		/// </summary>
		private void pnChildInsp_Enter(object sender, EventArgs e)
		{
			// Entering or leaving an inspector changes which object actions apply to, so actions
			// are resynchronized after focus settles.
			PostSynchronizeActionsMessage();
		}

		/// <summary>
		/// pnChildInsp.Leave event handler.
		/// </summary>
		private void pnChildInsp_Leave(object sender, EventArgs e)
		{
			PostSynchronizeActionsMessage();
		}
		
		/// <summary>
		/// pnPropInsp.Enter event handler.
		/// </summary>
		private void pnPropInsp_Enter(object sender, EventArgs e)
		{
			// Same deferred resynchronization as for the other two inspector panels.
			PostSynchronizeActionsMessage();
		}

		/// <summary>
		/// pnPropInsp.Leave event handler.
		/// </summary>
		private void pnPropInsp_Leave(object sender, EventArgs e)
		{
			PostSynchronizeActionsMessage();
		}

		/// <summary>
		/// tvMain.AfterCollapse event handler.
		/// </summary>
		private void tvMain_AfterCollapse(object sender, TreeViewEventArgs e)
		{
			// Collapsing an application node can change whether root lines are needed.
			CxTreeNodeTag tag = CxTreeNodeTag.GetTag(e.Node);
			if (tag != null && tag.IsApplication())
			{
				SetupShowRootLines();
			}
		}

		/// <summary>
		/// tvMain.AfterExpand event handler.
		/// </summary>
		private void tvMain_AfterExpand(object sender, TreeViewEventArgs e)
		{
			// Expanding an application node can hide root lines when it is the only application.
			CxTreeNodeTag tag = CxTreeNodeTag.GetTag(e.Node);
			if (tag != null && tag.IsApplication())
			{
				SetupShowRootLines();
			}
		}

		/// <summary>
		/// miHelp.ItemClick event handler.
		/// </summary>
		private void miHelp_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Help uses the context from GetFormHelpContextObject, the selected node's displayable
			// when there is one.
			ShowHelp();
		}
		
		#endregion Private form methods

		/// <summary>
		/// This class provides the ability to display some messages 
		/// in main form status bar panel.
		/// </summary>
		public class CxWaitCursorWithMessage : PrileRexProgressIndicator
		{
			/// <summary>
			/// Minimum message showing time in millisec.
			/// </summary>
			public const int MESSAGE_DELAY = 500;

			/// <summary>
			/// Object WaitCursor.
			/// </summary>
			private PrileRexForm.CxWaitCursor m_WaitCursor;

			/// <summary>
			/// Old string value of current displaying message in main form.
			/// </summary>
			private string m_OldMessage;

			/// <summary>
			/// Last message time.
			/// </summary>
			public DateTime m_LastMessage = DateTime.Now;

			#region GENERAL METHODS

			/// <summary>
			/// Constructor. 
			/// </summary>
			/// <param name="message">Message to display.</param>
			public CxWaitCursorWithMessage(string message)
				: base(CxConsoleMainForm.Instance.Repository, message, null)
			{
				// The base constructor reads the main form's repository, so this class needs a
				// live main form instance. The current status text is saved and replaced; nested
				// instances restore in reverse order.
				m_WaitCursor = new PrileRexForm.CxWaitCursor();
				m_OldMessage = CxConsoleMainForm.StatusMessage;
				CxConsoleMainForm.StatusMessage = message;
			}

			/// <summary>
			/// Dispose method. Execute when ProcessName processing finished.
			/// </summary>
			public override void Dispose()
			{
				// The cursor is released and the previous status text put back before base
				// disposal.
				m_WaitCursor.Dispose();
				CxConsoleMainForm.StatusMessage = m_OldMessage;
				base.Dispose();
			}

			/// <summary>
			/// Gets or sets Process Name. 
			/// </summary>
			public override string ProcessName
			{
				get 
				{
					return base.ProcessName;
				}
				set
				{
					// Setting the process name also writes it to the status bar at once, without
					// waiting for a progress value.
					CxConsoleMainForm.StatusMessage = value;
					base.ProcessName = value;
				}
			}

			#endregion GENERAL METHODS

			#region PROGRESS INDICATOR METHODS

			/// <summary>
			/// Return actual progress value for this class instance.
			/// </summary>
			/// <returns>Return actual progress value.</returns>
			public override object GetProgressValue()
			{
				// Adds nothing to the base value.
				return base.GetProgressValue();
			}

			/// <summary>
			/// Sets progress value.
			/// </summary>
			/// <param name="val">Progress value.</param>
			public override void SetProgressValue(object val)
			{
				// At most one status update every 500 ms; the clock starts at construction, so
				// values in the first 500 ms are not shown. Example: name "Loading..." and value
				// "Tables" show "Loading...Tables: ". The base value is set every time.
				if (m_LastMessage.AddMilliseconds(MESSAGE_DELAY) <= DateTime.Now)
				{
					m_LastMessage = DateTime.Now;
					string s = CxUtils.Nvl(val, "").ToString();
					s += s == "" ? "" : ": ";
					CxConsoleMainForm.StatusMessage = ProcessName + s;
				}
				base.SetProgressValue(val);
			}

			/// <summary>
			/// Sets completion percentage as progress message.
			/// </summary>
			/// <param name="val">Completion percentage.</param>
			public override void SetProgressValue(double val)
			{
				// The percentage is truncated, not rounded: 42.7 becomes "Completion 42%", shown
				// as the process name followed by "Completion 42%: ".
				SetProgressValue("Completion " + ((int) val).ToString() + "%");
			}
			#endregion PROGRESS INDICATOR METHODS
		}
	}

}
