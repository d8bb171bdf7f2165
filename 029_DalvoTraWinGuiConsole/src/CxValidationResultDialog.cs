/*
 * Presents the validation results of an IxValidatable object, either as a modal grid of error and
 * warning rows or as a one-line message box. Both entry points store the object and mode, then
 * GetDataTable walks the object's ValidateResult, adding one row per message and setting m_Result
 * to the worst outcome found. Titles and message texts are derived from m_Result, so GetDataTable
 * must run before them. In the grid dialog, the Show Warnings check box toggles a filter on the
 * Type column. Focus, sort and filter changes refresh the memo under the grid with the focused
 * row's text.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using DalvoTra.Repository;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using DalvoTra.Utils;
using DalvoTra.WinUtils;

namespace DalvoTra.WinGuiConsole
   {
   public class CxValidationResultDialog : PrileRexForm
      {

      #region Constants

      /// <summary>
      /// These are the values written to the Type column; the same constants key the pick-image
      /// items in InitGrid and the error-only filter in RefreshFilter.
      /// </summary>
      public const string ERROR = "Error";
      public const string WARNING = "Warning";
      #endregion
      #region Constructors/Destructors

      public CxValidationResultDialog( )
         {
         InitializeComponent( );
         // Fills ilGridIcons, which rpedType uses as SmallImages; the image indexes 0 and 1 given
         // in InitGrid point into this list.
         CxImages.LoadObjectStatusImages( ilGridIcons );
         }

      protected override void Dispose( bool disposing )
         {
         if( disposing )
            {
            if( components != null )
               {
               components.Dispose( );
               }
            }

         base.Dispose( disposing );
         }

      #endregion
      #region Public Properties

      /// <summary>
      /// These five strings feed the texts built by GetFormTitle, GetValidMessage and
      /// GetValidResultText; set them before calling Show or ShowValidMessage, because the static
      /// helpers always use the defaults.
      /// </summary>
      public string DialogTitle
         {
         get { return m_DialogTitle; }
         set { m_DialogTitle = value; }
         }

      public string MessageBoxTitle
         {
         get { return m_MessageBoxTitle; }
         set { m_MessageBoxTitle = value; }
         }

      public string ValidStateName
         {
         get { return m_ValidStateName; }
         set { m_ValidStateName = value; }
         }

      public string InvalidStateName
         {
         get { return m_InvalidStateName; }
         set { m_InvalidStateName = value; }
         }

      public string WarningStateName
         {
         get { return m_WarningStateName; }
         set { m_WarningStateName = value; }
         }

      #endregion
      #region Public Methods

      /// <summary>
      /// Order matters here. GetDataTable sets m_Result before GetFormTitle reads it, and the grid
      /// gets its data source before InitGrid and RefreshFilter touch its Type column. ShowDialog
      /// blocks until the form is closed. A null object throws ExException before any state is
      /// changed.
      /// </summary>
      public virtual void Show( IxValidatable   obj,
                                NxValidateMode  mode )
         {
         if( obj == null )
            {
            throw ( new ExException( "CxValidationResultDialog: Object is null" ) );
            }

         m_Object = obj;
         m_ValidateMode = mode;

         m_DataTable = GetDataTable( );
         Text = GetFormTitle( );
         gdMain.DataSource = m_DataTable;
         InitGrid( );

         RefreshFilter( );

         ShowDialog( );
         }

      public virtual void ShowValidMessage( IxValidatable   obj,
                                            NxValidateMode  mode )
         {
         if( obj == null )
            {
            throw ( new ExException( "CxValidationResultDialog: Object is null" ) );
            }

         m_Object = obj;
         m_ValidateMode = mode;

         // GetDataTable sets m_Result, which GetValidMessage reads.
         m_DataTable = GetDataTable( );

         // The form itself is never shown on this path; only the message box appears, owned by
         // whatever form is currently active.
         MessageBox.Show( ActiveForm,
                          GetValidMessage( ),
                          MessageBoxTitle,
                          MessageBoxButtons.OK,
                          MessageBoxIcon.Asterisk );
         }

      #endregion
      #region Protected Methods

      /// <summary>
      /// Any IxValidatable that is neither a repository object nor the repository keeps the default
      /// caption "Object".
      /// </summary>
      protected virtual string GetObjectCaption( )
         {
         string caption = "Object";
         if( m_Object is CxRepositoryObject )
            {
            caption = ((CxRepositoryObject) m_Object).DisplayCaption;
            }
         else if( m_Object is CxRepository )
            {
            caption = "Repository";
            }

         return caption;
         }

      /// <summary>
      /// Maps m_Result to one of the three state names, so the text is only meaningful after
      /// GetDataTable has run.
      /// </summary>
      protected virtual string GetValidResultText( )
         {
         if( m_Result == NxValidateResult.Errors )
            {
            return InvalidStateName;
            }
         else if( m_Result == NxValidateResult.Warnings )
            {
            return WarningStateName;
            }
         else
            {
            return ValidStateName;
            }
         }

      /// <summary>
      /// With the defaults, Interactive mode and a warnings-only result give "Validation Result:
      /// &lt;caption&gt; is valid, with warnings.". BeforeSave drops the DialogTitle prefix and
      /// appends that saving is not allowed. Any other mode yields DialogTitle alone.
      /// </summary>
      protected virtual string GetFormTitle( )
         {
         string caption = GetObjectCaption( );

         if( m_ValidateMode == NxValidateMode.Interactive )
            {
            return ( DialogTitle + ": " + caption + " is " + GetValidResultText( ) + "." );
            }
         else if( m_ValidateMode == NxValidateMode.BeforeSave )
            {
            return ( caption + " is " + GetValidResultText( ) + ". Save is not allowed." );
            }
         return ( DialogTitle );
         }

      protected virtual string GetValidMessage( )
         {
         return ( GetObjectCaption( ) + " is " + GetValidResultText( ) + "." );
         }

      /// <summary>
      /// Rebuilds the table from scratch on each call and resets m_Result to Ok first, so the
      /// outcome of a previous call cannot carry over.
      /// </summary>
      protected virtual DataTable GetDataTable( )
         {
         m_Result = NxValidateResult.Ok;

         DataTable dt = new DataTable( );
         dt.Columns.Add( new DataColumn( "Type", typeof( string ) ) );
         dt.Columns.Add( new DataColumn( "Path", typeof( string ) ) );
         dt.Columns.Add( new DataColumn( "ObjectType", typeof( string ) ) );
         dt.Columns.Add( new DataColumn( "Text", typeof( string ) ) );

         foreach( CxValidationResultRecord v in m_Object.ValidateResult )
            {
            // Errors outrank warnings: once any record has errors, m_Result stays Errors, while
            // warnings only raise Ok to Warnings. For example, a warnings-only record followed by
            // an errors-only record ends at Errors, and the reverse order also ends at Errors.
            if( v.Errors.Count > 0 )
               {
               m_Result = NxValidateResult.Errors;
               }
            if( v.Warnings.Count > 0 )
               {
               if( m_Result == NxValidateResult.Ok )
                  {
                  m_Result = NxValidateResult.Warnings;
                  }
               }

            CxRepositoryObject obj = v.Object;
            string type = ERROR;
            // The path and class caption are read once per record and repeated on every row that
            // record produces.
            string path = obj.GetDisplayPath( );
            string classCaption = obj.ClassCaption;

            // Each record adds its error rows first, then its warning rows; a record with two
            // errors and one warning adds three rows in that order.
            foreach( string s in v.Errors )
               {
               DataRow dtr = dt.NewRow( );
               dtr["Type"] = type;
               dtr["Path"] = path;
               dtr["ObjectType"] = classCaption;
               dtr["Text"] = s;
               dt.Rows.Add( dtr );
               }

            type = WARNING;
            foreach( string s in v.Warnings )
               {
               DataRow dtr = dt.NewRow( );
               dtr["Type"] = type;
               dtr["Path"] = path;
               dtr["ObjectType"] = classCaption;
               dtr["Text"] = s;
               dt.Rows.Add( dtr );
               }
            }

         return ( dt );
         }

      /// <summary>
      /// Blanks the Type header and maps the ERROR and WARNING strings to images 0 and 1 of
      /// ilGridIcons with empty descriptions, so the column shows only an icon.
      /// </summary>
      protected void InitGrid( )
         {
         gcType.Caption = " ";

         rpedType.Properties.Items.Add( new PickImageItem( "", 
                                                           ERROR, 
                                                           0 ) );
         rpedType.Properties.Items.Add( new PickImageItem( "", 
                                                           WARNING, 
                                                           1 ) );
         }

      #endregion
      #region Public Static Methods

      /// <summary>
      /// Creates a dialog, shows it modally and disposes it once the user closes it.
      /// </summary>
      public static void ShowDialog( IxValidatable   obj, 
                                     NxValidateMode  mode )
         {
         using( CxValidationResultDialog dlg = new CxValidationResultDialog() )
            { 
            dlg.Show( obj, mode );
            }
         }

      /// <summary>
      /// Same pattern for the message-box path: the form is created only to compute the result and
      /// text, and it is disposed right after the box closes.
      /// </summary>
      public static void ShowValidMessageBox( IxValidatable   obj, 
                                              NxValidateMode  mode )
         {
         using( CxValidationResultDialog dlg = new CxValidationResultDialog() )
            { 
            dlg.ShowValidMessage( obj, mode );
            }
         }

      #endregion
      #region Private Methods

      /// <summary>
      /// Copies the focused row's full Text into the read-only memo. Any exception while reading
      /// the focused row is treated like a missing row, and the memo is then cleared.
      /// </summary>
      protected void RefreshMessageText( )
         {
         DataRow currentRow;
         try
            {
            currentRow = gvMain.GetDataRow( gvMain.FocusedRowHandle );
            }
         catch
            {
            currentRow = null;
            }

         if( currentRow != null )
            {
            meMessage.Text = currentRow["Text"].ToString( );
            }
         else
            {
            meMessage.Text = "";
            }
         }

      /// <summary>
      /// When Show Warnings is checked, any Type filter is removed and all rows show; when it is
      /// unchecked, only rows whose Type equals ERROR are kept. Nothing happens while no table has
      /// been built, which covers CheckedChanged firing before Show.
      /// </summary>
      protected void RefreshFilter( )
         {
         if( m_DataTable != null )
            {
            if( cxShowWarnings.Checked == true )
               {
               gcType.FilterInfo = new ColumnFilterInfo( ColumnFilterType.None,
                                                         null, 
                                                         null );
               }
            else
               {
               gcType.FilterInfo = new ColumnFilterInfo( ColumnFilterType.Value,
                                                         ERROR,
                                                         null );
               }
            }
         }

      /// <summary>
      /// Stores the memo geometry, the grid layout and the Show Warnings state in the given
      /// collection; RestoreLayout reads the same entries back.
      /// </summary>
      protected override void SaveLayout( NameValueCollection layout )
         {
         base.SaveLayout( layout );

         // Save controls geometry here

         SaveControlGeometry( meMessage, 
                              layout );

         CxWinUtils.SaveGridLayout( gvMain, 
                                    layout );

         CxWinUtils.SaveCheckBoxState( cxShowWarnings, 
                                       layout );
         }

      /// <summary>
      /// After restoring, forces the Type column back to 16 pixels wide and first position,
      /// whatever the saved layout says. For a warnings-only result it also turns Show Warnings on,
      /// so a saved unchecked state cannot hide every row.
      /// </summary>
      protected override void RestoreLayout( NameValueCollection layout )
         {
         base.RestoreLayout( layout );

         RestoreControlGeometry( meMessage, 
                                 layout );

         CxWinUtils.RestoreGridLayout( gvMain, 
                                       layout );

         CxWinUtils.RestoreCheckBoxState( cxShowWarnings,
                                          layout );

         gcType.Width = 16;
         gcType.VisibleIndex = 0;

         if( m_Result == NxValidateResult.Warnings )
            {
            cxShowWarnings.Checked = true;
            }
         }
      #endregion
      #region Protected Data

      /// <summary>
      /// Per-call state set by Show or ShowValidMessage; m_Result is derived in GetDataTable.
      /// </summary>
      protected IxValidatable          m_Object;
      protected NxValidateMode         m_ValidateMode;
      protected DataTable              m_DataTable;
      protected NxValidateResult       m_Result;
      
      /// <summary>
      /// Defaults behind the text properties above.
      /// </summary>
      protected string                 m_DialogTitle = "Validation Result";
      protected string                 m_MessageBoxTitle = "Validation";
      protected string                 m_ValidStateName = "valid";
      protected string                 m_InvalidStateName = "invalid";
      protected string                 m_WarningStateName = "valid, with warnings";

      #endregion

      protected DevExpress.XtraEditors.Repository.PersistentRepository rpGridMain;
      protected System.Windows.Forms.Button btClose;
      protected System.Windows.Forms.Panel pnMain;
      protected DevExpress.XtraGrid.GridControl gdMain;
      protected DevExpress.XtraGrid.Views.Grid.GridView gvMain;
      protected DevExpress.XtraGrid.Columns.GridColumn gcType;
      protected DevExpress.XtraGrid.Columns.GridColumn gcPath;
      protected DevExpress.XtraGrid.Columns.GridColumn gcText;
      protected DevExpress.XtraEditors.Repository.RepositoryItemTextEdit rpedGridMainDefault;
      protected DevExpress.XtraEditors.MemoEdit meMessage;
      protected System.Windows.Forms.Splitter spHorz;
      protected DevExpress.XtraGrid.Columns.GridColumn gcObjectType;
      private DevExpress.XtraEditors.Repository.RepositoryItemPickImage rpedType;
      protected System.Windows.Forms.ImageList ilGridIcons;
      protected System.Windows.Forms.CheckBox cxShowWarnings;
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components;

      /// <summary>
      /// Layout: the grid fills the panel above a splitter and a 60-pixel read-only memo docked at
      /// the bottom. btClose has DialogResult Cancel and is the form's CancelButton, so the button
      /// or Escape closes the modal dialog.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxValidationResultDialog));
         this.rpGridMain = new DevExpress.XtraEditors.Repository.PersistentRepository();
         this.rpedGridMainDefault = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
         this.rpedType = new DevExpress.XtraEditors.Repository.RepositoryItemPickImage();
         this.ilGridIcons = new System.Windows.Forms.ImageList(this.components);
         this.btClose = new System.Windows.Forms.Button();
         this.pnMain = new System.Windows.Forms.Panel();
         this.gdMain = new DevExpress.XtraGrid.GridControl();
         this.gvMain = new DevExpress.XtraGrid.Views.Grid.GridView();
         this.gcType = new DevExpress.XtraGrid.Columns.GridColumn();
         this.gcPath = new DevExpress.XtraGrid.Columns.GridColumn();
         this.gcObjectType = new DevExpress.XtraGrid.Columns.GridColumn();
         this.gcText = new DevExpress.XtraGrid.Columns.GridColumn();
         this.spHorz = new System.Windows.Forms.Splitter();
         this.meMessage = new DevExpress.XtraEditors.MemoEdit();
         this.cxShowWarnings = new System.Windows.Forms.CheckBox();
         ((System.ComponentModel.ISupportInitialize)(this.rpedGridMainDefault)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.rpedType)).BeginInit();
         this.pnMain.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.gdMain)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.gvMain)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.meMessage)).BeginInit();
         this.SuspendLayout();
         // 
         // rpGridMain
         // 
         this.rpGridMain.Items.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
                                                                                                  this.rpedGridMainDefault,
                                                                                                  this.rpedType});
         // 
         // rpedGridMainDefault
         // 
         this.rpedGridMainDefault.Name = "rpedGridMainDefault";
         this.rpedGridMainDefault.Properties.AllowFocused = false;
         this.rpedGridMainDefault.Properties.AutoHeight = false;
         this.rpedGridMainDefault.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
         // 
         // rpedType
         // 
         this.rpedType.Name = "rpedType";
         this.rpedType.Properties.AllowFocused = false;
         this.rpedType.Properties.AutoHeight = false;
         this.rpedType.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
         this.rpedType.Properties.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo));
         this.rpedType.Properties.ButtonsBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
         this.rpedType.Properties.SmallImages = this.ilGridIcons;
         this.rpedType.Properties.UseCtrlScroll = true;
         // 
         // ilGridIcons
         // 
         this.ilGridIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
         this.ilGridIcons.ImageSize = new System.Drawing.Size(12, 12);
         this.ilGridIcons.TransparentColor = System.Drawing.Color.Magenta;
         // 
         // btClose
         // 
         this.btClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.btClose.Location = new System.Drawing.Point(610, 345);
         this.btClose.Name = "btClose";
         this.btClose.TabIndex = 2;
         this.btClose.Text = "Close";
         // 
         // pnMain
         // 
         this.pnMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.pnMain.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                             this.gdMain,
                                                                             this.spHorz,
                                                                             this.meMessage});
         this.pnMain.Location = new System.Drawing.Point(10, 10);
         this.pnMain.Name = "pnMain";
         this.pnMain.Size = new System.Drawing.Size(675, 325);
         this.pnMain.TabIndex = 0;
         // 
         // gdMain
         // 
         this.gdMain.Dock = System.Windows.Forms.DockStyle.Fill;
         this.gdMain.EditorsRepository = this.rpGridMain;
         this.gdMain.MainView = this.gvMain;
         this.gdMain.Name = "gdMain";
         this.gdMain.Size = new System.Drawing.Size(675, 260);
         this.gdMain.TabIndex = 0;
         // 
         // gvMain
         // 
         this.gvMain.BehaviorOptions = ((DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags)(((DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.Default | DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.ImmediateEditor) 
            | DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.ShowEditorOnMouseUp)));
         this.gvMain.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                                                                                      this.gcType,
                                                                                      this.gcPath,
                                                                                      this.gcObjectType,
                                                                                      this.gcText});
         this.gvMain.DefaultEdit = this.rpedGridMainDefault;
         this.gvMain.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gvMain_FocusedRowChanged);
         this.gvMain.EndSorting += new System.EventHandler(this.gvMain_EndSorting);
         this.gvMain.MenuOptions = ((DevExpress.XtraGrid.Views.Grid.MenuOptionsFlags)(DevExpress.XtraGrid.Views.Grid.MenuOptionsFlags.None));
         this.gvMain.Name = "gvMain";
         this.gvMain.ViewOptions = ((DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags)(((((DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.AutoCalcPreviewLineCount | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.IndicatorRowAutoHeight) 
            | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowAutoFilterRow) 
            | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowGroupPanel) 
            | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowHorzLines)));
         this.gvMain.ColumnFilterChanged += new System.EventHandler(this.gvMain_ColumnFilterChanged);
         // 
         // gcType
         // 
         this.gcType.ColumnEdit = this.rpedType;
         this.gcType.FieldName = "Type";
         this.gcType.MinWidth = 15;
         this.gcType.Name = "gcType";
         this.gcType.Options = ((DevExpress.XtraGrid.Columns.ColumnOptions)((((DevExpress.XtraGrid.Columns.ColumnOptions.ShowInCustomizationForm 
            | DevExpress.XtraGrid.Columns.ColumnOptions.CanFiltered) 
            | DevExpress.XtraGrid.Columns.ColumnOptions.CanSorted) 
            | DevExpress.XtraGrid.Columns.ColumnOptions.Filter)));
         this.gcType.VisibleIndex = 0;
         this.gcType.Width = 15;
         // 
         // gcPath
         // 
         this.gcPath.Caption = "Object";
         this.gcPath.FieldName = "Path";
         this.gcPath.Name = "gcPath";
         this.gcPath.Options = ((DevExpress.XtraGrid.Columns.ColumnOptions)((DevExpress.XtraGrid.Columns.ColumnOptions.ShowInCustomizationForm | DevExpress.XtraGrid.Columns.ColumnOptions.CanFiltered)));
         this.gcPath.VisibleIndex = 1;
         this.gcPath.Width = 284;
         // 
         // gcObjectType
         // 
         this.gcObjectType.Caption = "Type";
         this.gcObjectType.FieldName = "ObjectType";
         this.gcObjectType.Name = "gcObjectType";
         this.gcObjectType.VisibleIndex = 2;
         this.gcObjectType.Width = 147;
         // 
         // gcText
         // 
         this.gcText.Caption = "Error Message";
         this.gcText.FieldName = "Text";
         this.gcText.Name = "gcText";
         this.gcText.Options = ((DevExpress.XtraGrid.Columns.ColumnOptions)((DevExpress.XtraGrid.Columns.ColumnOptions.ShowInCustomizationForm | DevExpress.XtraGrid.Columns.ColumnOptions.CanFiltered)));
         this.gcText.VisibleIndex = 3;
         this.gcText.Width = 227;
         // 
         // spHorz
         // 
         this.spHorz.Dock = System.Windows.Forms.DockStyle.Bottom;
         this.spHorz.Location = new System.Drawing.Point(0, 260);
         this.spHorz.Name = "spHorz";
         this.spHorz.Size = new System.Drawing.Size(675, 5);
         this.spHorz.TabIndex = 1;
         this.spHorz.TabStop = false;
         // 
         // meMessage
         // 
         this.meMessage.Dock = System.Windows.Forms.DockStyle.Bottom;
         this.meMessage.Location = new System.Drawing.Point(0, 265);
         this.meMessage.Name = "meMessage";
         this.meMessage.Properties.AcceptsReturn = false;
         this.meMessage.Properties.ReadOnly = true;
         this.meMessage.Size = new System.Drawing.Size(675, 60);
         this.meMessage.TabIndex = 2;
         // 
         // cxShowWarnings
         // 
         this.cxShowWarnings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.cxShowWarnings.Checked = true;
         this.cxShowWarnings.CheckState = System.Windows.Forms.CheckState.Checked;
         this.cxShowWarnings.Location = new System.Drawing.Point(10, 345);
         this.cxShowWarnings.Name = "cxShowWarnings";
         this.cxShowWarnings.Size = new System.Drawing.Size(180, 24);
         this.cxShowWarnings.TabIndex = 1;
         this.cxShowWarnings.Text = "Show Warnings";
         this.cxShowWarnings.CheckedChanged += new System.EventHandler(this.cxShowWarnings_CheckedChanged);
         // 
         // CxValidationResultDialog
         // 
         this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
         this.CancelButton = this.btClose;
         this.ClientSize = new System.Drawing.Size(692, 373);
         this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                      this.cxShowWarnings,
                                                                      this.pnMain,
                                                                      this.btClose});
         this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
         this.MinimumSize = new System.Drawing.Size(350, 300);
         this.Name = "CxValidationResultDialog";
         this.ShowInTaskbar = false;
         this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "Validation Result";
         ((System.ComponentModel.ISupportInitialize)(this.rpedGridMainDefault)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.rpedType)).EndInit();
         this.pnMain.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.gdMain)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.gvMain)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.meMessage)).EndInit();
         this.ResumeLayout(false);

      }

      /// <summary>
      /// The focused row can differ after focus, sort or filter changes, so all three grid events
      /// refresh the memo text.
      /// </summary>
      private void gvMain_FocusedRowChanged( object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e )
      {
         RefreshMessageText( );
      }

      private void gvMain_EndSorting( object sender, System.EventArgs e )
      {
         RefreshMessageText( );
      }

      private void gvMain_ColumnFilterChanged( object sender, System.EventArgs e )
      {
         RefreshMessageText( );
      }

      /// <summary>
      /// Reapplies the Type filter each time the check box changes, including when RestoreLayout
      /// sets it.
      /// </summary>
      private void cxShowWarnings_CheckedChanged( object sender, EventArgs e )
         {
         RefreshFilter( );
         }
      }
   }
