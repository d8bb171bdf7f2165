/*
 * Shows the displayed object's properties in a DevExpress grid with group, name and value columns,
 * with a description panel under a splitter. Constructing with an object creates a CxGridEditor,
 * except in designer mode. FrameLoad then, inside one BeginUpdate/EndUpdate pair, reads three
 * console options, builds a filtered property view from the object, binds it, builds the columns
 * and sets up the description panel. Grid events then pick a per-row editor for value cells, block
 * editing elsewhere, restyle value cells when a group of objects is edited, and refresh the
 * description when focus moves. SetStateObject records a collection of repository objects as that
 * group, which controls whether the Name property is hidden and how value cells are styled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.WinUtils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using DevExpress.Utils;
using System.Data;
using System.Collections.Specialized;
using System.Collections;
using DalvoTra.ScriptInstaller;

namespace DalvoTra.WinGuiConsole
{
	public class CxDefaultObjectInspectorFrame : CxAbstractInspectorFrame
    {
        /// <summary>
        /// Filtered view of the object's property table, bound as the grid's data source; it stays
        /// null when Object is null at load time.
        /// </summary>
        protected DataView m_DataView;
        protected DevExpress.XtraGrid.Columns.GridColumn m_GroupColumn;
        protected DevExpress.XtraGrid.Columns.GridColumn m_NameColumn;
        protected DevExpress.XtraGrid.Columns.GridColumn m_ValueColumn;
        protected CxGridEditor m_GridEditor;

        protected bool m_IsGrouped;
        protected bool m_IsObjDescShowing;
        protected bool m_IsPropDescShowing;
        /// <summary>
        /// Starts at 75 and is replaced by the best-fit width in InitGridColumns;
        /// gdMain_SizeChanged uses it to work out a new name-column width.
        /// </summary>
        protected int m_NameColumnOptimalWidth = 75;
        protected int m_NameWidth;
        /// <summary>
        /// Both styles are built lazily from the first prototype cell style passed in and then
        /// reused for every later cell.
        /// </summary>
        protected DevExpress.Utils.ViewStyle m_BoldedStyle;
        protected DevExpress.Utils.ViewStyle m_DisabledStyle;

        /// <summary>
        /// Set only by SetStateObject; null means a single object, and a count above 1 switches the
        /// frame into multi-edit mode.
        /// </summary>
        protected ICollection m_ObjectGroup;

        protected System.Windows.Forms.Panel pnMain;
        protected DevExpress.XtraGrid.GridControl gdMain;
        protected DevExpress.XtraEditors.Repository.PersistentRepository rpGridMain;
        protected DevExpress.XtraGrid.Views.Grid.GridView gvMain;
        protected DevExpress.XtraEditors.Repository.RepositoryItemTextEdit rpedGridMainDefault;
        protected System.Windows.Forms.Splitter spHorz;
        protected System.Windows.Forms.Panel pnPropertyDescHolder;
        protected System.Windows.Forms.Panel pnPropertyDesc;
        protected System.Windows.Forms.Label lbPropertyName;
        protected System.Windows.Forms.Label lbPropertyDesc;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Creates no grid editor, so m_GridEditor stays null; the grid handlers then fall back to
        /// the default text editor and cancel all editing.
        /// </summary>
        public CxDefaultObjectInspectorFrame()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        public CxDefaultObjectInspectorFrame(IxDisplayable obj) : base(obj)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // In designer mode no grid editor is created, for the same fallback reason.
            if (!CxWinUtils.IsDesignerMode)
                CreateGridEditor();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_GridEditor != null)
                {
                    m_GridEditor.Dispose();
                    // Nulled after disposal so the grid handlers, which test for null, use their
                    // fallback instead of a disposed editor.
                    m_GridEditor = null;
                } // if m_GridEditor != null

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Takes the first ICollection whose count of CxRepositoryObject items equals its Count.
        /// For example, 3 of 3 is accepted and 2 of 3 is skipped; an empty collection (0 == 0) is
        /// accepted but still counts as single edit. If nothing matches, the previous group is
        /// kept.
        /// </summary>
        public override void SetStateObject(object[] stateObjects)
        {
            base.SetStateObject(stateObjects);

            // A null array returns after the base call and leaves m_ObjectGroup unchanged.
            if (stateObjects == null) return;

            stateObjects = FindObjectsByType(stateObjects, typeof(ICollection));

            foreach (object obj in stateObjects)
            {
                var collection = (ICollection)obj;
                object[] repObjs = FindObjectsByType(collection, typeof(CxRepositoryObject));

                if (repObjs.Length == collection.Count)
                {
                    m_ObjectGroup = collection;
                    return;
                } 
            }
        }

        /// <summary>
        /// Virtual so subclasses can force a value; CxPropertyPageInspectorFrame always returns
        /// false here.
        /// </summary>
        protected virtual bool GetIsGrouped() 
        {
			return CxConsoleOptions.GetInstanceBoolOption("GroupPropertiesInObjectInspector", true);
        }

        protected virtual bool GetIsObjDescShowing()
        {
			return CxConsoleOptions.GetInstanceBoolOption("ShowObjectDescInObjectInspector", true);
        }

        protected virtual bool GetIsPropDescShowing()
        {
			return CxConsoleOptions.GetInstanceBoolOption("ShowPropertyDescInObjectInspector", true);
        }

        protected virtual void SetGridStyles()
        {
            CxWinUtils.CopyGridStyle(gdMain, "Row", "HideSelectionRow");
        }

		/// <summary>
		/// Order matters: the three flags must be read before InitGridColumns and InitPropDescPanel
		/// use them, the view must exist before it is bound, and the columns must exist before the
		/// description panel reads the focused row.
		/// </summary>
		protected override void FrameLoad()
		{
			base.FrameLoad();

			gdMain.BeginUpdate();
			try
			{
                SetGridStyles();

				m_IsGrouped = GetIsGrouped();

				m_IsObjDescShowing = GetIsObjDescShowing();

				m_IsPropDescShowing = GetIsPropDescShowing();

				InitDataTable();

				InitDataGrid();

				InitGridColumns();

                InitGridEditor();

                InitPropDescPanel();
			}
			finally
			{
				// Runs in finally so the grid leaves update mode even if a step throws.
				gdMain.EndUpdate();
			}

		}

		protected virtual void InitDataTable()
		{
			if (Object != null)
				m_DataView = Object.GetPropertiesDataTableView(new CxPropertiesTableFilterHandler(DoOnPropertiesTableFilter));
		}

        protected virtual void CreateGridEditor()
        {
            // The editor shares the grid's repository and default text item, so the per-row
            // editors it returns live in the same repository as the fallback.
            m_GridEditor = new CxGridEditor(this, rpGridMain, rpedGridMainDefault);
        }

        protected virtual void InitGridEditor()
        {
        }

        /// <summary>
        /// When grouped, rows are grouped and sorted by the group-order field. The group row text
        /// is format "{2}", the summary text, and the summary is the Max of the group-name field,
        /// so each group row shows a name while the order follows the number.
        /// </summary>
        protected virtual void SetGroupOptions()
        {
            if (m_IsGrouped)
            {
                gvMain.BehaviorOptions = gvMain.BehaviorOptions | BehaviorOptionsFlags.AutoSelectAllInEditor;

                m_GroupColumn.GroupIndex = 0;
                m_GroupColumn.SortOrder = ColumnSortOrder.Ascending;

                gvMain.GroupFormat = "{2}";
                gvMain.GroupSummary.Clear();

                DevExpress.Data.SummaryItem item = gvMain.GroupSummary.Add(DevExpress.XtraGrid.SummaryItemType.Max, "SYS_PropertyGroupName", m_GroupColumn);
                item.DisplayFormat = "{0}";

                gvMain.ExpandAllGroups();

            } else
            {
                // When not grouped, auto select-all in the editor is switched off and the group
                // column is taken out of grouping and hidden.
                gvMain.BehaviorOptions = gvMain.BehaviorOptions & (~BehaviorOptionsFlags.AutoSelectAllInEditor);

                m_GroupColumn.GroupIndex = -1;
                m_GroupColumn.VisibleIndex = -1;
            } // if-else
        }

        protected virtual void SetPreviewOptions()
        {
            // The preview line shows the object description field; gvMain_CalcPreviewText blanks
            // it on every row but the last visible one.
            if (m_IsObjDescShowing)
            {
                gvMain.PreviewFieldName = "SYS_PropertyObjectDesc";
                gvMain.ViewOptions = gvMain.ViewOptions | ViewOptionsFlags.ColumnAutoWidth;
                gvMain.ViewOptions = gvMain.ViewOptions | ViewOptionsFlags.ShowPreview;
            }        
        }

        protected virtual void InitPropDescPanel()
        {
            spHorz.Visible = m_IsPropDescShowing;
            pnPropertyDescHolder.Visible = m_IsPropDescShowing;
            RefreshPropDescPanel();
        }

        protected virtual void RefreshPropDescPanel()
        {
            var propName = "";
            var propDesc = "";

            // With an empty grid, or no data row under the focused handle, both labels are cleared
            // to empty text.
            var row = gvMain.GetDataRow(gvMain.FocusedRowHandle);
            if (row != null)
            {
                propName = row["SYS_PropertyCaption"].ToString();                
                propDesc = row["SYS_PropertyDesc"].ToString();
            }

            lbPropertyName.Text = propName;
            lbPropertyDesc.Text = propDesc;
        }
       
		protected virtual void InitDataGrid()
		{
			gdMain.DataSource = m_DataView;
		}

		protected virtual void InitGridColumns()
		{
			m_GroupColumn = new GridColumn();
            m_NameColumn = new GridColumn();
			m_ValueColumn = new GridColumn();

			// The three columns are added before their field names are set. Only the value column
			// gets CanResized, and the name column gets CanShrunk only after its best fit.
			gvMain.Columns.AddRange(new GridColumn[] { m_GroupColumn, m_NameColumn, m_ValueColumn });

			m_GroupColumn.FieldName = "SYS_PropertyGroupOrder";
			m_GroupColumn.Caption = "Group";
			m_GroupColumn.Options = DevExpress.XtraGrid.Columns.ColumnOptions.CanFocused | DevExpress.XtraGrid.Columns.ColumnOptions.CanSorted | DevExpress.XtraGrid.Columns.ColumnOptions.ShowInCustomizationForm;
			m_GroupColumn.VisibleIndex = 0;

			m_NameColumn.FieldName = "SYS_PropertyCaption";
			m_NameColumn.Caption = "Property";
			m_NameColumn.Options = DevExpress.XtraGrid.Columns.ColumnOptions.CanMoved | DevExpress.XtraGrid.Columns.ColumnOptions.CanSorted | DevExpress.XtraGrid.Columns.ColumnOptions.ShowInCustomizationForm;
            m_NameColumn.VisibleIndex = 1;

			m_ValueColumn.FieldName = "SYS_PropertyValue";
			m_ValueColumn.Caption = "Value";
			m_ValueColumn.Options = DevExpress.XtraGrid.Columns.ColumnOptions.CanResized | DevExpress.XtraGrid.Columns.ColumnOptions.CanMoved | DevExpress.XtraGrid.Columns.ColumnOptions.ShowInCustomizationForm;
			m_ValueColumn.VisibleIndex = 2;

            SetGroupOptions();

            SetPreviewOptions();

            // Save optimal width of name column
            m_NameColumn.BestFit();
            // The width found by BestFit is stored and then set as a fixed width before shrinking
            // is allowed.
            m_NameColumnOptimalWidth = m_NameColumn.VisibleWidth;
            m_NameColumn.Width = m_NameColumnOptimalWidth;
            m_NameColumn.Options = m_NameColumn.Options | DevExpress.XtraGrid.Columns.ColumnOptions.CanShrunk;

            
		}

        public override void PostChanges()
        {
            base.PostChanges();
            // Commits any value still open in the grid's editor after the base class has posted
            // its own changes.
            CxWinUtils.PostChangesForGridControl(gdMain);
        }

        public override bool NewObjectShouldBeSelectedInTree(DalvoTra.Repository.CxRepositoryObject obj)
        {
            // Property editor need to be selected after new object was added
            return true;
        }

        protected override void SaveLayout(System.Collections.Specialized.NameValueCollection layout)
        {
            base.SaveLayout(layout);

            // Only the description holder's geometry is persisted, so its height set by the
            // splitter survives a restore.
            CxWinUtils.SaveControlGeometry(pnPropertyDescHolder, layout);
        }

        protected override void RestoreLayout(System.Collections.Specialized.NameValueCollection layout)
        {
            base.RestoreLayout(layout);

            CxWinUtils.RestoreControlGeometry(pnPropertyDescHolder, layout);
        }

        public override void AddToParent(Control control)
        {
            base.AddToParent(control);

            // Ensure property desc panel does not occupy height of gdMain
            if (gdMain.Height <= 64)
                pnPropertyDescHolder.Height = pnMain.Height - Math.Min(64, pnMain.Height / 2);
        }

        public override object GetHelpContextObject()
        {
            // Help targets the focused row's property when one can be resolved; otherwise the base
            // object is used.
            var row = gvMain.GetDataRow(gvMain.FocusedRowHandle);
            if (row != null)
            {
                CxAbstractProperty prop = CxRepositoryObject.GetPropertyReference(row);
                if (prop != null) return prop;
            }

            return base.GetHelpContextObject();
        }

        /// <summary>
        /// Called back by the object's property-view builder for each property; the decision goes
        /// through the virtual overload so subclasses can narrow it.
        /// </summary>
        protected void DoOnPropertiesTableFilter(Object sender, CxPropertiesTableFilterEventArgs e)
        {
            e.IsVisible = GetIsPropertyVisible(e.Property, e.IsVisible);
        }

        protected virtual bool GetIsPropertyVisible(CxAbstractProperty prop, bool currentState)
        {
            // Hidden if it is already hidden, fails the static rule, or is Name while several
            // objects are edited, since one name can't apply to all of them.
            return currentState && GetIsPropertyVisible(prop) && !(GetIsMultEdit() && prop.Name == "Name");
        }

        public static bool GetIsPropertyVisible(CxAbstractProperty prop)
        {
            // Only when the owner's console attribute is "Y" are the creation and modification
            // dates shown; a property with no owner is never shown.
            return prop != null && prop.Owner != null && (prop.Owner.GetConsoleAttr("ShowObjectDateInObjectInspector") == "Y" ||
                                                          (prop.Name != "CreationDate" && prop.Name != "ModificationDate"));
        }

        protected virtual bool GetIsMultEdit()
        {
            // A group of one, or an empty group, counts as single edit.
            return m_ObjectGroup != null && m_ObjectGroup.Count > 1;
        }

        protected virtual DevExpress.Utils.ViewStyle GetDisabledStyle(DevExpress.Utils.ViewStyle prototype)
        {
            // Italic marks value cells whose value differs across the group.
            if (m_DisabledStyle != null) return m_DisabledStyle;

            Font fnt = prototype.Font;

            m_DisabledStyle = new ViewStyle();
            prototype.AssignTo(m_DisabledStyle);
            m_DisabledStyle.Font = new Font(fnt, FontStyle.Italic);

            return m_DisabledStyle;
        }

        protected virtual DevExpress.Utils.ViewStyle GetBoldStyle(DevExpress.Utils.ViewStyle prototype)
        {
            if (m_BoldedStyle != null) return m_BoldedStyle;

            Font fnt = prototype.Font;

            m_BoldedStyle = new ViewStyle();
            prototype.AssignTo(m_BoldedStyle);
            m_BoldedStyle.Font = new Font(fnt, FontStyle.Bold);

            return m_BoldedStyle;
        }
    
        protected virtual bool GetIsPropValueEqualInGroup(CxAbstractProperty prop)
        {
            // With no group every value counts as equal.
            if (m_ObjectGroup == null) return true;

            foreach (CxRepositoryObject obj in m_ObjectGroup)
            {
                // Compares the property's own value with the same-named value of each group
                // object. For example, with a shown value of 5 and group values 5, 5 and 7, it
                // stops at 7 and returns false.
                int cmpRes = prop.CompareForSort(obj[prop.Name]);

                if (cmpRes != 0)
                    return false;
            }
            
            return true;
        }

        public override NxGridEditorOwnerType GetOwnerType()
        {
            return NxGridEditorOwnerType.ObjectInspector;
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnMain = new System.Windows.Forms.Panel();
            this.gdMain = new DevExpress.XtraGrid.GridControl();
            this.rpGridMain = new DevExpress.XtraEditors.Repository.PersistentRepository();
            this.rpedGridMainDefault = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.gvMain = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.spHorz = new System.Windows.Forms.Splitter();
            this.pnPropertyDescHolder = new System.Windows.Forms.Panel();
            this.pnPropertyDesc = new System.Windows.Forms.Panel();
            this.lbPropertyDesc = new System.Windows.Forms.Label();
            this.lbPropertyName = new System.Windows.Forms.Label();
            this.pnMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gdMain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpedGridMainDefault)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvMain)).BeginInit();
            this.pnPropertyDescHolder.SuspendLayout();
            this.pnPropertyDesc.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnMain
            // 
            this.pnMain.Controls.Add(this.gdMain);
            this.pnMain.Controls.Add(this.spHorz);
            this.pnMain.Controls.Add(this.pnPropertyDescHolder);
            this.pnMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnMain.Location = new System.Drawing.Point(0, 0);
            this.pnMain.Name = "pnMain";
            this.pnMain.Size = new System.Drawing.Size(312, 344);
            this.pnMain.TabIndex = 0;
            // 
            // gdMain
            // 
            this.gdMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gdMain.EditorsRepository = this.rpGridMain;
            this.gdMain.Location = new System.Drawing.Point(0, 0);
            this.gdMain.MainView = this.gvMain;
            this.gdMain.Name = "gdMain";
            this.gdMain.Size = new System.Drawing.Size(312, 283);
            this.gdMain.Styles.AddReplace("HideSelectionRow", new DevExpress.Utils.ViewStyle("HideSelectionRow", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", (DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor 
            | DevExpress.Utils.StyleOptions.UseFont | DevExpress.Utils.StyleOptions.UseForeColor 
            | DevExpress.Utils.StyleOptions.UseHorzAlignment | DevExpress.Utils.StyleOptions.UseVertAlignment), true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Info, System.Drawing.SystemColors.WindowText));
            this.gdMain.Styles.AddReplace("HorzLine", new DevExpress.Utils.ViewStyle("HorzLine", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", (DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor 
            | DevExpress.Utils.StyleOptions.UseDrawFocusRect | DevExpress.Utils.StyleOptions.UseFont 
            | DevExpress.Utils.StyleOptions.UseForeColor | DevExpress.Utils.StyleOptions.UseHorzAlignment 
            | DevExpress.Utils.StyleOptions.UseImage | DevExpress.Utils.StyleOptions.UseVertAlignment 
            | DevExpress.Utils.StyleOptions.UseWordWrap | DevExpress.Utils.StyleOptions.UseDrawEndEllipsis), true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.ControlLight, System.Drawing.SystemColors.ControlLight));
            this.gdMain.Styles.AddReplace("FocusedRow", new DevExpress.Utils.ViewStyle("FocusedRow", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", (DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor 
            | DevExpress.Utils.StyleOptions.UseFont | DevExpress.Utils.StyleOptions.UseForeColor 
            | DevExpress.Utils.StyleOptions.UseHorzAlignment | DevExpress.Utils.StyleOptions.UseVertAlignment), true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Info, System.Drawing.SystemColors.WindowText));
            this.gdMain.Styles.AddReplace("VertLine", new DevExpress.Utils.ViewStyle("VertLine", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", (DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor 
            | DevExpress.Utils.StyleOptions.UseDrawFocusRect | DevExpress.Utils.StyleOptions.UseFont 
            | DevExpress.Utils.StyleOptions.UseForeColor | DevExpress.Utils.StyleOptions.UseHorzAlignment 
            | DevExpress.Utils.StyleOptions.UseImage | DevExpress.Utils.StyleOptions.UseVertAlignment 
            | DevExpress.Utils.StyleOptions.UseWordWrap | DevExpress.Utils.StyleOptions.UseDrawEndEllipsis), true, false, false, DevExpress.Utils.HorzAlignment.Near, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.ControlLight, System.Drawing.SystemColors.ControlLight));
            this.gdMain.Styles.AddReplace("FocusedCell", new DevExpress.Utils.ViewStyle("FocusedCell", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", (DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor 
            | DevExpress.Utils.StyleOptions.UseFont | DevExpress.Utils.StyleOptions.UseForeColor 
            | DevExpress.Utils.StyleOptions.UseHorzAlignment | DevExpress.Utils.StyleOptions.UseVertAlignment), true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Info, System.Drawing.SystemColors.WindowText));
            this.gdMain.Styles.AddReplace("SelectedRow", new DevExpress.Utils.ViewStyle("SelectedRow", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", (DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor 
            | DevExpress.Utils.StyleOptions.UseFont | DevExpress.Utils.StyleOptions.UseForeColor 
            | DevExpress.Utils.StyleOptions.UseHorzAlignment | DevExpress.Utils.StyleOptions.UseVertAlignment), true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Info, System.Drawing.SystemColors.WindowText));
            this.gdMain.TabIndex = 0;
            this.gdMain.Resize += new System.EventHandler(this.gdMain_Resize);
            this.gdMain.SizeChanged += new System.EventHandler(this.gdMain_SizeChanged);
            // 
            // rpGridMain
            // 
            this.rpGridMain.Items.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.rpedGridMainDefault});
            // 
            // rpedGridMainDefault
            // 
            this.rpedGridMainDefault.Properties.AllowFocused = false;
            this.rpedGridMainDefault.Properties.AutoHeight = false;
            this.rpedGridMainDefault.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.rpedGridMainDefault.Name = "rpedGridMainDefault";
            // 
            // gvMain
            // 
            this.gvMain.BehaviorOptions = ((DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags)(((((((DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.AutoScrollEditorOnValidation | DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.AutoAllocateGroupValueEditor) 
            | DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.UseRowValidator) 
            | DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.AutoSelectAllInEditor) 
            | DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.GroupedColumnsCanOnlyMove) 
            | DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.EnableGrouping) 
            | DevExpress.XtraGrid.Views.Grid.BehaviorOptionsFlags.AllowGroupMoving)));
            this.gvMain.DefaultEdit = this.rpedGridMainDefault;
            this.gvMain.MenuOptions = 0;
            this.gvMain.Name = "gvMain";
            this.gvMain.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowForFocusedRow;
            this.gvMain.VertScrollTipFieldName = null;
            this.gvMain.ViewOptions = ((DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags)((((DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ColumnAutoWidth | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowGroupedColumns) 
            | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowGroupPanel) 
            | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowIndicator)));
            this.gvMain.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gvMain_FocusedRowChanged);
            this.gvMain.InvalidValueException += new DevExpress.XtraGrid.Views.Base.InvalidValueExceptionEventHandler(this.gvMain_InvalidValueException);
            this.gvMain.ShownEditor += new System.EventHandler(this.gvMain_ShownEditor);
			this.gvMain.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gvMain_CustomRowCellEdit);
            this.gvMain.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.gvMain_ShowingEditor);
            this.gvMain.CalcPreviewText += new CalcPreviewTextEventHandler(this.gvMain_CalcPreviewText);
            this.gvMain.RowCellStyle += new RowCellStyleEventHandler(this.gvMain_RowCellStyle);
            // 
            // spHorz
            // 
            this.spHorz.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.spHorz.Location = new System.Drawing.Point(0, 283);
            this.spHorz.Name = "spHorz";
            this.spHorz.Size = new System.Drawing.Size(312, 5);
            this.spHorz.TabIndex = 1;
            this.spHorz.TabStop = false;
            // 
            // pnPropertyDescHolder
            // 
            this.pnPropertyDescHolder.BackColor = System.Drawing.SystemColors.ControlDark;
            this.pnPropertyDescHolder.Controls.Add(this.pnPropertyDesc);
            this.pnPropertyDescHolder.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnPropertyDescHolder.DockPadding.All = 1;
            this.pnPropertyDescHolder.Location = new System.Drawing.Point(0, 288);
            this.pnPropertyDescHolder.Name = "pnPropertyDescHolder";
            this.pnPropertyDescHolder.Size = new System.Drawing.Size(312, 56);
            this.pnPropertyDescHolder.TabIndex = 2;
            // 
            // pnPropertyDesc
            // 
            this.pnPropertyDesc.BackColor = System.Drawing.SystemColors.Control;
            this.pnPropertyDesc.Controls.Add(this.lbPropertyDesc);
            this.pnPropertyDesc.Controls.Add(this.lbPropertyName);
            this.pnPropertyDesc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnPropertyDesc.Location = new System.Drawing.Point(1, 1);
            this.pnPropertyDesc.Name = "pnPropertyDesc";
            this.pnPropertyDesc.Size = new System.Drawing.Size(310, 54);
            this.pnPropertyDesc.TabIndex = 0;
            // 
            // lbPropertyDesc
            // 
            this.lbPropertyDesc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbPropertyDesc.Location = new System.Drawing.Point(0, 16);
            this.lbPropertyDesc.Name = "lbPropertyDesc";
            this.lbPropertyDesc.Size = new System.Drawing.Size(310, 38);
            this.lbPropertyDesc.TabIndex = 1;
            this.lbPropertyDesc.Text = "Description";
            // 
            // lbPropertyName
            // 
            this.lbPropertyName.Dock = System.Windows.Forms.DockStyle.Top;
            this.lbPropertyName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbPropertyName.Location = new System.Drawing.Point(0, 0);
            this.lbPropertyName.Name = "lbPropertyName";
            this.lbPropertyName.Size = new System.Drawing.Size(310, 16);
            this.lbPropertyName.TabIndex = 0;
            this.lbPropertyName.Text = "Name";
            // 
            // CxDefaultObjectInspectorFrame
            // 
            this.Controls.Add(this.pnMain);
            this.Name = "CxDefaultObjectInspectorFrame";
            this.Size = new System.Drawing.Size(312, 344);
            this.pnMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gdMain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpedGridMainDefault)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvMain)).EndInit();
            this.pnPropertyDescHolder.ResumeLayout(false);
            this.pnPropertyDesc.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
		private void gvMain_CustomRowCellEdit( object sender, CustomRowCellEditEventArgs e )
		{
			DataRow row = gvMain.GetDataRow( e.RowHandle );
            if ( row != null && e.Column == this.m_ValueColumn && m_GridEditor != null)
            {
                // The editor is chosen by the row's property name; every other column, a missing
                // row or a missing grid editor gets the plain text item.
                e.RepositoryItem = m_GridEditor.GetEditor(Object, row["SYS_PropertyName"].ToString());
            } 
            else
            {
                e.RepositoryItem = rpedGridMainDefault;
            } // if-else
		}

        private void gvMain_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {
            // Styling only changes in multi-edit mode: bold when all group values match, italic
            // when they differ.
            if (!GetIsMultEdit()) return;

            if (e.Column.FieldName == "SYS_PropertyValue")
            {
                DataRow row = gvMain.GetDataRow(e.RowHandle);
                // The property-reference field of each row is expected to hold the
                // CxAbstractProperty itself.
                CxAbstractProperty prop = (CxAbstractProperty) row["SYS_PropertyRef"];

                if (GetIsPropValueEqualInGroup(prop))
                    e.CellStyle = GetBoldStyle(e.CellStyle);
                else
                    e.CellStyle = GetDisabledStyle(e.CellStyle);
            }
        }


        private void gvMain_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DataRow row = gvMain.GetDataRow(gvMain.FocusedRowHandle);
            GridColumn col = gvMain.FocusedColumn;
            // Only value cells can open an editor, and then only when the grid editor reports the
            // property as writable; every other cell is cancelled.
            if (row != null && col == this.m_ValueColumn && m_GridEditor != null)
                e.Cancel = m_GridEditor.IsReadOnly(Object, row["SYS_PropertyName"].ToString());
            else
                e.Cancel = true;
        }

        private void gvMain_CalcPreviewText(object sender, DevExpress.XtraGrid.Views.Grid.CalcPreviewTextEventArgs e)
        {
            // Keeps the preview only on the last visible row. For example, with RowCount 10 only
            // the handle at visible index 9 keeps its text.
            if (e.RowHandle != gvMain.GetVisibleRowHandle(gvMain.RowCount - 1))
                e.PreviewText = "";
        }
        private void gvMain_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            RefreshPropDescPanel();
        }

		private void gdMain_Resize( object sender, System.EventArgs e )
		{
		}

		private void gvMain_InvalidValueException( object sender, DevExpress.XtraGrid.Views.Base.InvalidValueExceptionEventArgs e )
		{
			// Turns off the grid's own error display, drops the bad value and passes the exception
			// to the application's thread-exception handler.
			e.DisplayError = false;
			e.ThrowException = false;
            e.IgnoreValue = true;
            Application.OnThreadException(e.Exception);
		}

        private void gdMain_SizeChanged(object sender, EventArgs e)
        {
            // SizeChanged can fire from layout before FrameLoad has built the columns.
            if (gdMain == null || m_NameColumn == null)
                return;

            // Acts when less than 50 px would remain for the value column. For example, a grid 120
            // wide with a 90 px name column gives 30 < 50, so the width becomes max(30, 120 − 75)
            // = 45.
            if (gdMain.Width - m_NameColumn.VisibleWidth < 50)
            {
                // Shrinking is turned off while the width is set and columns are best-fitted, then
                // turned back on.
                m_NameColumn.Options = m_NameColumn.Options & (~DevExpress.XtraGrid.Columns.ColumnOptions.CanShrunk);
                m_NameColumn.Width = Math.Max(30, gdMain.Width - m_NameColumnOptimalWidth);
                gvMain.BestFitColumns();
                m_NameColumn.Options =  m_NameColumn.Options | DevExpress.XtraGrid.Columns.ColumnOptions.CanShrunk;
            }
        }

        private void gvMain_ShownEditor( object sender, System.EventArgs e )
		{
            // Ensures that property editor's notification is not sent to the tree view owner
            TextEdit activeTextEditor = CxWinUtils.GetActiveTextEditor(gdMain);
			// Focus recorded as the grid itself is moved to the active text editor, so the grid is
			// no longer treated as the focused control.
			if ( PrileRexForm.ActiveFocusedControl == gdMain && activeTextEditor != null)
				PrileRexForm.ActiveFocusedControl = activeTextEditor;
		}
    }
}
