/*
 * Provides a base main window with a DevExpress bar manager (main menu, toolbar and status bar), a
 * per-user registry settings store and a static startup routine. Run installs the thread-exception
 * handler and parses the command line into the shared static collection. It then calls the nearest
 * static DoBeforeCreate found by reflection, creates the form, registers it as CxWinUtils.MainForm
 * and starts the message loop. Instance reads that registration, so it is meaningful only after
 * Run has created the form. Startup failures go to Application.OnThreadException instead of being
 * thrown to the caller.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Specialized;
using Microsoft.Win32;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraBars;
using DalvoTra;
using DalvoTra.Utils;
using DalvoTra.WinUtils;


namespace DalvoTra.WinGuiConsole
{
public class CxAbstractMainForm : PrileRexForm
{
    /// <summary>
    /// Shared by all instances and replaced as a whole by ParseCommandLineArguments; it stays an
    /// empty collection if parsing fails or Run was never called.
    /// </summary>
    protected static NameValueCollection m_CommandLineArguments = new NameValueCollection();
    protected CxSettingsStorage m_SettingsStorage = null;
    protected System.Windows.Forms.ImageList ilBarManagerMain;
    protected Bar tbMainMenu;
    protected Bar tbMainToolbar;
    protected Bar tbStatusBar;
    protected PersistentRepository rpBarManagerMain;
    protected BarManager bmMain;
    private BarDockControl barDockControl1;
    private BarDockControl barDockControl2;
    private BarDockControl barDockControl3;
    private BarDockControl barDockControl4;

    private System.ComponentModel.IContainer components;

		public CxAbstractMainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// In designer mode no registry store is created, so SettingsStorage and LayoutStorage
			// return null there.
			if (!CxWinUtils.IsDesignerMode)
			{
				m_SettingsStorage = CreateSettingsStorage();
            }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing)
		{
			if( disposing )
			{
				if (m_SettingsStorage != null)
				{
					m_SettingsStorage.Dispose();
					m_SettingsStorage = null;
				}

                if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Run finds this by reflection, walking up from the concrete form type, so a subclass can
		/// declare its own static DoBeforeCreate to hide it; returning false ends startup before
		/// any form is created.
		/// </summary>
		protected static bool DoBeforeCreate()
		{
			return true;
		}

		protected virtual string GetSettingsRegistryPath()
		{
			// The three parts are joined with backslashes, and CreateSettingsStorage opens the
			// resulting key under HKEY_CURRENT_USER.
			return REG_SOFTWARE + @"\" + COMPANY_NAME + @"\" + GetAssemblyName();
		}

		protected CxSettingsStorage CreateSettingsStorage()
		{
			return new CxSettingsStorage(Registry.CurrentUser, GetSettingsRegistryPath());
		}

		public static NameValueCollection CommandLineArguments
		{
			get
			{
				return m_CommandLineArguments;
			}
		}

		protected static void ParseCommandLineArguments(string[] args)
		{
			try
			{
				m_CommandLineArguments = CxUtils.ParseArguments(args);
			}
			catch(Exception ex)
			{
				// A failure with no arguments is swallowed, so Run(type), which passes null, never
				// reports a parse error.
				if (args != null && args.Length > 0)
				{
                    ExIncapsulatedException exResult = new ExIncapsulatedException("Could not parse command line arguments.\r\nSee details for error description", ex);
					Application.OnThreadException(exResult);
				}
            }
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.bmMain = new DevExpress.XtraBars.BarManager();
            this.tbMainMenu = new DevExpress.XtraBars.Bar();
            this.tbMainToolbar = new DevExpress.XtraBars.Bar();
            this.tbStatusBar = new DevExpress.XtraBars.Bar();
            this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
            this.rpBarManagerMain = new DevExpress.XtraEditors.Repository.PersistentRepository();
            this.ilBarManagerMain = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.bmMain)).BeginInit();
            this.SuspendLayout();
            // 
            // bmMain
            // 
            this.bmMain.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.tbMainMenu,
            this.tbMainToolbar,
            this.tbStatusBar});
            this.bmMain.DockControls.Add(this.barDockControl1);
            this.bmMain.DockControls.Add(this.barDockControl2);
            this.bmMain.DockControls.Add(this.barDockControl3);
            this.bmMain.DockControls.Add(this.barDockControl4);
            this.bmMain.EditorsRepository = this.rpBarManagerMain;
            this.bmMain.Form = this;
            this.bmMain.Images = this.ilBarManagerMain;
            this.bmMain.MaxItemId = 0;
            // 
            // tbMainMenu
            // 
            this.tbMainMenu.BarName = "tbMainMenu";
            this.tbMainMenu.DockCol = 0;
            this.tbMainMenu.DockRow = 0;
            this.tbMainMenu.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.tbMainMenu.FloatSize = new System.Drawing.Size(0, 0);
            this.tbMainMenu.Options = ((DevExpress.XtraBars.BarOptionFlags)(((DevExpress.XtraBars.BarOptionFlags.Visible | DevExpress.XtraBars.BarOptionFlags.ShortcutSelectsItem)
                        | DevExpress.XtraBars.BarOptionFlags.OfficeHEditorBehavior)));
            this.tbMainMenu.Text = "Main Menu";
            // 
            // tbMainToolbar
            // 
            this.tbMainToolbar.BarName = "tbMainToolbar";
            this.tbMainToolbar.DockCol = 0;
            this.tbMainToolbar.DockRow = 1;
            this.tbMainToolbar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.tbMainToolbar.FloatSize = new System.Drawing.Size(0, 0);
            this.tbMainToolbar.Options = ((DevExpress.XtraBars.BarOptionFlags)(((DevExpress.XtraBars.BarOptionFlags.Visible | DevExpress.XtraBars.BarOptionFlags.ShowScreenTip)
                        | DevExpress.XtraBars.BarOptionFlags.UseWholeRow)));
            this.tbMainToolbar.Text = "Main Toolbar";
            // 
            // tbStatusBar
            // 
            this.tbStatusBar.BarName = "tbStatusBar";
            this.tbStatusBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.tbStatusBar.DockCol = 0;
            this.tbStatusBar.DockRow = 0;
            this.tbStatusBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.tbStatusBar.FloatSize = new System.Drawing.Size(0, 0);
            this.tbStatusBar.Options = ((DevExpress.XtraBars.BarOptionFlags)(((((DevExpress.XtraBars.BarOptionFlags.Visible | DevExpress.XtraBars.BarOptionFlags.RotateWhenVertical)
                        | DevExpress.XtraBars.BarOptionFlags.RotateGlyphWhenVertical)
                        | DevExpress.XtraBars.BarOptionFlags.OfficeMultiLine)
                        | DevExpress.XtraBars.BarOptionFlags.UseWholeRow)));
            this.tbStatusBar.Text = "Status Bar";
            // 
            // ilBarManagerMain
            // 
            this.ilBarManagerMain.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.ilBarManagerMain.ImageSize = new System.Drawing.Size(16, 16);
            this.ilBarManagerMain.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // CxAbstractMainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(784, 421);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.barDockControl3,
            this.barDockControl4,
            this.barDockControl2,
            this.barDockControl1});
            this.Name = "CxAbstractMainForm";
            this.Text = "CxAbstractMainForm";
            ((System.ComponentModel.ISupportInitialize)(this.bmMain)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		public static CxAbstractMainForm Instance
		{
			get
			{
				return (CxAbstractMainForm) CxWinUtils.MainForm;
			}
		}

		public CxSettingsStorage SettingsStorage
		{
			get
			{
				return m_SettingsStorage;
			}
		}

		/// <summary>
		/// Returns the same store as SettingsStorage, so layouts and settings share one registry
		/// key.
		/// </summary>
		public CxSettingsStorage LayoutStorage
		{
			get
			{
				return m_SettingsStorage;
			}
		}

		public static void Run(Type mainFormType, string[] commandLineArgs)
		{
			CxExceptionHandler oThreadExceptionHandler = new CxExceptionHandler();
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(oThreadExceptionHandler.OnThreadException);

			ParseCommandLineArguments(commandLineArgs);

			try
			{
				if (!mainFormType.IsSubclassOf(typeof(Form)))
				{
					throw new ExInternalException("MainForm class should be descendant of System.Windows.Forms.Form");
				}

				MethodInfo mi = null;
				// GetMethod without FlattenHierarchy does not return inherited statics, so each
				// class up to Form is searched in turn and the most derived declaration wins.
				for (Type type = mainFormType;
					type != null && type != typeof(Form) && mi == null;
					type = type.BaseType)
				{
					mi = type.GetMethod("DoBeforeCreate", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				}

				if (mi != null)
				{
					bool createFormFlag = (bool) mi.Invoke(null, null);
					if (!createFormFlag)
					{
						return;
					}
				}
            }
			catch(Exception ex)
			{
				Application.OnThreadException(ex);
				return;
            }

			CxAbstractMainForm appForm;
			try
			{
				// A Form subclass that does not derive from CxAbstractMainForm passes the check
				// above but fails this cast, which is reported like any other creation error.
				appForm = (CxAbstractMainForm) CxUtils.CreateInstance(mainFormType);
				CxWinUtils.MainForm = appForm;
            }
			catch(Exception ex)
			{
				Application.OnThreadException(ex);
				return;
            }

            Application.Run(appForm);
		}

        public static void Run(Type mainFormType)
		{
			Run(mainFormType, null);
		}
}
}
