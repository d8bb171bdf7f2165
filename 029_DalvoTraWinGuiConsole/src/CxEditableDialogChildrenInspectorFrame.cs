using System;
using System.Drawing;
using System.Windows.Forms;
using DalvoTra.Repository;
using DalvoTra.Utils;
using DalvoTra.WinUtils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DalvoTra.WinGuiConsole;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Children inspector frame with an edit toolbar, used inside dialogs.
	/// </summary>
	public class CxEditableDialogChildrenInspectorFrame : CxEditableChildrenInspectorFrame, IxActionControllerOwner
	{
		#region Windows Components

		/// <summary>
		/// Component defined in DevExpress to manage toolbars and menues
		/// </summary>
		protected BarManager bmMain;

		/// <summary>
		/// Editors repository used by the bar manager.
		/// </summary>
		protected PersistentRepository rpBarManagerMain;

		/// <summary>
		/// Bar dock control of the bar manager
		/// </summary>
		private BarDockControl barDockControl1;

		/// <summary>
		/// Bar dock control of the bar manager
		/// </summary>
		private BarDockControl barDockControl2;

		/// <summary>
		/// Bar dock control of the bar manager
		/// </summary>
		private BarDockControl barDockControl3;

		/// <summary>
		/// Bar dock control of the bar manager
		/// </summary>
		private BarDockControl barDockControl4;

		/// <summary>
		/// Toolbar item that deletes the selected child.
		/// </summary>
		protected BarButtonItem miDelete;

		/// <summary>
		/// Toolbar item that moves the selected child up.
		/// </summary>
		protected BarButtonItem miMoveUp;

		/// <summary>
		/// Toolbar item that moves the selected child down.
		/// </summary>
		protected BarButtonItem miMoveDown;

		/// <summary>
		/// Toolbar placed on the top of the grid. 
		/// </summary>
		protected Bar tbMain;

		/// <summary>
		/// List of images used for the toolbar actions. 
		/// </summary>
		protected ImageList ilActions;

		/// <summary>
		/// Toolbar item that creates a new child.
		/// </summary>
		protected BarButtonItem miNewChild;

		/// <summary>
		/// Container of the frame components.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion

		/// <summary>
		/// Collects declaration and setup of all actions to be managed by the
		/// Action Controller. 
		///</summary>
		protected CxActionController m_ActionController = new CxActionController("EditableDialogChildrenInspector");

		#region Constructors, initializations and other methods

		/// <summary>
		/// Constructor used by IDE.
		/// </summary>
		public CxEditableDialogChildrenInspectorFrame()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Constructor used to initialize the object.
		///</summary>
		/// <param name="obj">Object bound to the Master.</param>
		public CxEditableDialogChildrenInspectorFrame(IxDisplayable obj) : 
			base(obj)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Dispose the frame.
		///</summary>
		protected override void Dispose(bool disposing)
		{
			// Repository handlers are detached only here, so a frame that loaded but is not
			// disposed keeps receiving repository events through these delegates.
			if(disposing)
			{
				if(Object != null && Object.Repository != null)
				{
					// Removal by a new delegate instance works because delegates compare by target
					// and method; this must mirror the subscriptions made in FrameLoad.
					Object.Repository.ObjectAddUnposted -= new CxRepositoryEventHandler(DoOnObjectAddUnposted);
					Object.Repository.ObjectDeleteUnposted -= new CxRepositoryEventHandler(DoOnObjectDeleteUnposted);
				}

				// Free up action controller:
				if(m_ActionController != null)
				{
					// The field is nulled after disposal, so SynchronizeActions or
					// GetActionController called later would see null and must not be reached
					// after Dispose.
					m_ActionController.Dispose();
					m_ActionController = null;
				}

				// Free up other resources:
				if(components != null)
				{
					components.Dispose();
				}
			}

			// Free up the base class:
			base.Dispose (disposing);
		}
		#endregion

		#region Frame Service Methods

		/// <summary>
		/// Load the Frame, including the parameters.
		///</summary>
		protected override void FrameLoad()
		{
			// Base loading runs first; the Object check and the repository wiring below rely on
			// the state it sets up.
			base.FrameLoad();

			// There always has to be an object when a Frame is loaded:
			if(Object == null)
			{
				// Object.Repository is dereferenced right after this check, so a frame loaded
				// without an object fails here with a clear message.
				throw new ExException("CxEditableChildrenInspectorFrame: Object should be initialized.");
			}

			// Initialize the action controller
			m_ActionController.Repository = Object.Repository;
			// Owner and Repository must be set before SynchronizeActions, which hands the bar
			// manager to the controller.
			m_ActionController.Owner = this;

			// Disable/enable actions depending on the object state:
			SynchronizeActions();

			// Subscribing after the first synchronization means add and delete events are handled
			// only once the toolbar reflects the object state. Loading twice would subscribe
			// twice.
			Object.Repository.ObjectAddUnposted += new CxRepositoryEventHandler(DoOnObjectAddUnposted);
			Object.Repository.ObjectDeleteUnposted += new CxRepositoryEventHandler(DoOnObjectDeleteUnposted);
		}

		/// <summary>
		/// Performs synchronization when new object has been added
		/// to the repository.
		///</summary>
		protected virtual void DoOnObjectAddUnposted(object sender, CxRepositoryEventArgs e)
		{
			// A newly added child is selected so the grid focus follows what was just created.
			SelectObject(e.Object);
		}

		/// <summary>
		/// Performs synchronization when new object has been deleted
		/// from the repository.
		///</summary>
		protected virtual void DoOnObjectDeleteUnposted(object sender, CxRepositoryEventArgs e)
		{
			// After a delete the focused row may point past the end of the grid, so focus is
			// corrected.
			CorrectFocusedRow();
		}

		#endregion

		#region IxActionController implementation

		/// <summary>
		/// Synchronize UI controls with the Action Controller
		///</summary>
        public override void SynchronizeActions()
        {
            // The controller decides enabled states first; the read-only pass below then overrides
            // them, so the order must stay.
            m_ActionController.SynchronizeBarManager(bmMain);
            if (ReadOnly)
            {
                // Every item is disabled, not only the edit actions, so a read-only frame shows no
                // usable toolbar button.
                foreach (BarItem item in bmMain.Items)
                {
                    item.Enabled = false;
                }
            }

            // Paint style is reapplied after each synchronization so every toolbar link keeps the
            // standard style.
            UpdateToolbar();
        }

        /// <summary>
        /// Synchronize UI controls with the Action Controller
        ///</summary>
        protected override bool SynchronizePopupMenu()
        {
            // The base result is returned unchanged; read-only only disables the popup items after
            // the base has filled them.
            bool result = base.SynchronizePopupMenu();
            if (ReadOnly)
            {
                foreach (BarItem item in bmPopupMenu.Items)
                {
                    item.Enabled = false;
                }
            }
            return result;
        }

		/// <summary>
		/// Delete an object from the repository and UI.
		///</summary>
		public override bool Delete()
		{
			// Read-only is checked here as well as on the toolbar, so a delete from a shortcut or
			// popup is refused too.
			if(ReadOnly) return false;
			
			return base.Delete ();
		}

		/// <summary>
		/// Return the action controler assigned to this Frame.
		///</summary>
		protected override CxActionController GetActionController()
		{
			return m_ActionController;
		}

		#endregion

		#region Code for visibility of the items

		/// <summary>
		/// Update Toolbat buttons. Sets the PaintStyle of every item
		/// on the toolbar to Standard.
		///</summary>
		protected virtual void UpdateToolbar()
		{
			// Set up the standard paint style for every item:
			if(tbMain != null && tbMain.ItemLinks != null)
			{
				// Links whose item is null are skipped rather than failing.
				foreach(BarItemLink link in tbMain.ItemLinks)
				{
					if(link.Item != null)
					{
						link.Item.PaintStyle = BarItemPaintStyle.Standard; 
					}
				}
			}
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// This is a generated function. Do not modify!!!
		/// 
		/// This method initializes the actial component objects
		/// for the frame. If need be, this method is regenerated
		/// with any changes in the IDE.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxEditableDialogChildrenInspectorFrame));
			this.bmMain = new DevExpress.XtraBars.BarManager();
			this.tbMain = new DevExpress.XtraBars.Bar();
			this.miNewChild = new DevExpress.XtraBars.BarButtonItem();
			this.miDelete = new DevExpress.XtraBars.BarButtonItem();
			this.miMoveUp = new DevExpress.XtraBars.BarButtonItem();
			this.miMoveDown = new DevExpress.XtraBars.BarButtonItem();
			this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
			this.rpBarManagerMain = new DevExpress.XtraEditors.Repository.PersistentRepository();
			this.ilActions = new System.Windows.Forms.ImageList(this.components);
			this.pnMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gdMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gvMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpedGridMainDefault)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpcbObjectStateImage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bmMain)).BeginInit();
			this.SuspendLayout();
			// 
			// pnMain
			// 
			this.pnMain.Size = new System.Drawing.Size(471, 384);
			// 
			// gdMain
			// 
			this.gdMain.Size = new System.Drawing.Size(471, 384);
			this.gdMain.Styles.AddReplace("HideSelectionRow", new DevExpress.Utils.ViewStyle("HideSelectionRow", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", ((DevExpress.Utils.StyleOptions)((((DevExpress.Utils.StyleOptions.UseForeColor | DevExpress.Utils.StyleOptions.UseTextOptions) 
				| DevExpress.Utils.StyleOptions.StyleValid) 
				| DevExpress.Utils.StyleOptions.UseBackColor))), true, false, false, DevExpress.Utils.HorzAlignment.Near, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Info, System.Drawing.SystemColors.WindowText));
			this.gdMain.Styles.AddReplace("HorzLine", new DevExpress.Utils.ViewStyle("HorzLine", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", ((DevExpress.Utils.StyleOptions)((((DevExpress.Utils.StyleOptions.UseForeColor | DevExpress.Utils.StyleOptions.UseTextOptions) 
				| DevExpress.Utils.StyleOptions.StyleValid) 
				| DevExpress.Utils.StyleOptions.UseBackColor))), true, false, false, DevExpress.Utils.HorzAlignment.Near, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.ControlLight, System.Drawing.SystemColors.ControlLight));
			this.gdMain.Styles.AddReplace("FocusedRow", new DevExpress.Utils.ViewStyle("FocusedRow", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", ((DevExpress.Utils.StyleOptions)((((DevExpress.Utils.StyleOptions.UseForeColor | DevExpress.Utils.StyleOptions.UseTextOptions) 
				| DevExpress.Utils.StyleOptions.StyleValid) 
				| DevExpress.Utils.StyleOptions.UseBackColor))), true, false, false, DevExpress.Utils.HorzAlignment.Near, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Info, System.Drawing.SystemColors.WindowText));
			this.gdMain.Styles.AddReplace("VertLine", new DevExpress.Utils.ViewStyle("VertLine", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", ((DevExpress.Utils.StyleOptions)((((DevExpress.Utils.StyleOptions.UseForeColor | DevExpress.Utils.StyleOptions.UseTextOptions) 
				| DevExpress.Utils.StyleOptions.StyleValid) 
				| DevExpress.Utils.StyleOptions.UseBackColor))), true, false, false, DevExpress.Utils.HorzAlignment.Center, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.ControlLight, System.Drawing.SystemColors.ControlLight));
			this.gdMain.Styles.AddReplace("FocusedCell", new DevExpress.Utils.ViewStyle("FocusedCell", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", ((DevExpress.Utils.StyleOptions)((((DevExpress.Utils.StyleOptions.UseForeColor | DevExpress.Utils.StyleOptions.UseTextOptions) 
				| DevExpress.Utils.StyleOptions.StyleValid) 
				| DevExpress.Utils.StyleOptions.UseBackColor))), true, false, false, DevExpress.Utils.HorzAlignment.Near, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Info, System.Drawing.SystemColors.WindowText));
			this.gdMain.Styles.AddReplace("SelectedRow", new DevExpress.Utils.ViewStyle("SelectedRow", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", ((DevExpress.Utils.StyleOptions)((((DevExpress.Utils.StyleOptions.UseForeColor | DevExpress.Utils.StyleOptions.UseTextOptions) 
				| DevExpress.Utils.StyleOptions.StyleValid) 
				| DevExpress.Utils.StyleOptions.UseBackColor))), true, false, false, DevExpress.Utils.HorzAlignment.Near, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Info, System.Drawing.SystemColors.WindowText));
			// 
			// rpedGridMainDefault
			// 
			this.rpedGridMainDefault.Properties.AllowFocused = false;
			this.rpedGridMainDefault.Properties.AutoHeight = false;
			this.rpedGridMainDefault.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			// 
			// ilObjectState
			// 
			this.ilObjectState.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilObjectState.ImageStream")));
			// 
			// rpcbObjectStateImage
			// 
			this.rpcbObjectStateImage.Properties.AllowFocused = false;
			this.rpcbObjectStateImage.Properties.AutoHeight = false;
			this.rpcbObjectStateImage.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.rpcbObjectStateImage.Properties.ButtonsBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
			this.rpcbObjectStateImage.Properties.Items.AddRange(new object[] {
																																				 new DevExpress.XtraEditors.Controls.PickImageItem("", new System.Int32?(0), 0),
																																				 new DevExpress.XtraEditors.Controls.PickImageItem("", new System.Int32?(1), 1)});
			this.rpcbObjectStateImage.Properties.ReadOnly = true;
			this.rpcbObjectStateImage.Properties.SmallImages = this.ilObjectState;
			this.rpcbObjectStateImage.Properties.Style = new DevExpress.Utils.ViewStyle("ControlStyle", "BaseEdit", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", ((DevExpress.Utils.StyleOptions)((((DevExpress.Utils.StyleOptions.UseForeColor | DevExpress.Utils.StyleOptions.UseTextOptions) 
				| DevExpress.Utils.StyleOptions.StyleValid) 
				| DevExpress.Utils.StyleOptions.UseBackColor))), true, false, false, DevExpress.Utils.HorzAlignment.Far, DevExpress.Utils.VertAlignment.Near, null, System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText);
			this.rpcbObjectStateImage.Properties.UseCtrlScroll = true;
			// 
			// bmMain
			// 
			this.bmMain.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
																																this.tbMain});
			this.bmMain.Categories.Add("Edit");
			this.bmMain.DockControls.Add(this.barDockControl1);
			this.bmMain.DockControls.Add(this.barDockControl2);
			this.bmMain.DockControls.Add(this.barDockControl3);
			this.bmMain.DockControls.Add(this.barDockControl4);
			this.bmMain.EditorsRepository = this.rpBarManagerMain;
			this.bmMain.Form = this;
			this.bmMain.Images = this.ilActions;
			this.bmMain.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
																																	 this.miNewChild,
																																	 this.miDelete,
																																	 this.miMoveUp,
																																	 this.miMoveDown});
			this.bmMain.MaxItemId = 4;
			// 
			// tbMain
			// 
			this.tbMain.BarName = "tbMain";
			this.tbMain.CanDockStyle = ((DevExpress.XtraBars.BarCanDockStyle)(DevExpress.XtraBars.BarCanDockStyle.Bottom));
			this.tbMain.DockCol = 0;
			this.tbMain.DockRow = 0;
			this.tbMain.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.tbMain.FloatSize = new System.Drawing.Size(0, 0);
			this.tbMain.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																																										new DevExpress.XtraBars.LinkPersistInfo(this.miNewChild),
																																										new DevExpress.XtraBars.LinkPersistInfo(this.miDelete),
																																										new DevExpress.XtraBars.LinkPersistInfo(this.miMoveUp, true),
																																										new DevExpress.XtraBars.LinkPersistInfo(this.miMoveDown)});
			this.tbMain.Options = (DevExpress.XtraBars.BarOptionFlags)(((((((DevExpress.XtraBars.BarOptionFlags.Visible | DevExpress.XtraBars.BarOptionFlags.Selectable) 
				| DevExpress.XtraBars.BarOptionFlags.RequireFirstClickInactive) 
				| DevExpress.XtraBars.BarOptionFlags.LargeIcons) 
				| DevExpress.XtraBars.BarOptionFlags.ShowText) 
				| DevExpress.XtraBars.BarOptionFlags.ShowToolTip) 
				| DevExpress.XtraBars.BarOptionFlags.PaintIcons));
			this.tbMain.Text = "Edit Toolbar";
			// 
			// miNewChild
			// 
			this.miNewChild.Caption = "New";
			this.miNewChild.Id = 0;
			this.miNewChild.ImageIndex = 0;
			this.miNewChild.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.N | System.Windows.Forms.Keys.Control));
			this.miNewChild.Name = "miNewChild";
			// 
			// miDelete
			// 
			this.miDelete.Caption = "Delete";
			this.miDelete.Id = 1;
			this.miDelete.ImageIndex = 1;
			this.miDelete.Name = "miDelete";
			// 
			// miMoveUp
			// 
			this.miMoveUp.Caption = "Move Up";
			this.miMoveUp.Id = 2;
			this.miMoveUp.ImageIndex = 2;
			this.miMoveUp.ItemShortcut = new DevExpress.XtraBars.BarShortcut((((System.Windows.Forms.Keys.RButton | System.Windows.Forms.Keys.MButton) 
				| System.Windows.Forms.Keys.Space) 
				| System.Windows.Forms.Keys.Control));
			this.miMoveUp.Name = "miMoveUp";
			// 
			// miMoveDown
			// 
			this.miMoveDown.Caption = "Move Down";
			this.miMoveDown.Id = 3;
			this.miMoveDown.ImageIndex = 3;
			this.miMoveDown.ItemShortcut = new DevExpress.XtraBars.BarShortcut(((System.Windows.Forms.Keys.Space | System.Windows.Forms.Keys.Back) 
				| System.Windows.Forms.Keys.Control));
			this.miMoveDown.Name = "miMoveDown";
			// 
			// ilActions
			// 
			this.ilActions.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.ilActions.ImageSize = new System.Drawing.Size(16, 16);
			this.ilActions.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilActions.ImageStream")));
			this.ilActions.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// CxEditableDialogChildrenInspectorFrame
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.pnMain,
																																	this.barDockControl3,
																																	this.barDockControl4,
																																	this.barDockControl2,
																																	this.barDockControl1});
			this.Name = "CxEditableDialogChildrenInspectorFrame";
			this.Enter += new System.EventHandler(this.CxEditableDialogChildrenInspectorFrame_Enter);
			this.pnMain.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gdMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gvMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpedGridMainDefault)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpcbObjectStateImage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bmMain)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Entering the frame resynchronizes actions, so toolbar state follows changes made while
		/// focus was elsewhere.
		/// </summary>
		private void CxEditableDialogChildrenInspectorFrame_Enter(object sender, System.EventArgs e)
		{
			SynchronizeActions();
		}
	}
}
