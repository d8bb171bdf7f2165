/*
 * Shows an object's properties in a flat grid built on the default object inspector. Properties in
 * the "General" and "History" groups are hidden, grouping is turned off, object and property
 * descriptions are not shown, and new objects are not selected in the tree. InitializeComponent
 * only restyles controls the base frame already owns, so both constructors call it after the base
 * constructor has built them.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using DalvoTra.Utils;
using DalvoTra.WinUtils;
using DalvoTra.Repository;

using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace DalvoTra.WinGuiConsole
{
    public class CxAdvPropInspectorFrame : CxDefaultObjectInspectorFrame
    {
        private System.ComponentModel.IContainer components = null;

        public CxAdvPropInspectorFrame() : base()
        {
            InitializeComponent();
        }

        public CxAdvPropInspectorFrame(IxDisplayable obj) : base (obj)
        {
            InitializeComponent();
        }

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

        protected override bool GetIsPropertyVisible (CxAbstractProperty prop, bool currentValue)
        {
            // Group names are compared with exact, case-sensitive equality. Any other group falls
            // through to the base rule, which may still hide it.
            if (prop.GroupName == "General" || prop.GroupName == "History")
            {
                return false;
            }

            return base.GetIsPropertyVisible (prop, currentValue);
        }

        protected override bool GetIsGrouped()
        {
            return false;
        }

        protected override bool GetIsObjDescShowing()
        {
            return false;
        }

        protected override bool GetIsPropDescShowing()
        {
            return false;
        }

        public override bool NewObjectShouldBeSelectedInTree (CxRepositoryObject obj)
        {
            return false;
        }

        /// <summary>
        /// The focused, selected and hide-selection row and cell styles all get the Info background
        /// and WindowText foreground. The new flags drop the column headers but keep the row
        /// indicator.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.gdMain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.gvMain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.rpedGridMainDefault)).BeginInit();
            this.pnPropertyDescHolder.SuspendLayout();
            this.pnPropertyDesc.SuspendLayout();
            this.SuspendLayout();
            // 
            // gdMain
            // 
            this.gdMain.Styles.AddReplace ("HideSelectionRow", new DevExpress.Utils.ViewStyle ("HideSelectionRow", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor | DevExpress.Utils.StyleOptions.UseDrawFocusRect | DevExpress.Utils.StyleOptions.UseFont | DevExpress.Utils.StyleOptions.UseForeColor | DevExpress.Utils.StyleOptions.UseImage, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Info, System.Drawing.SystemColors.WindowText));
            this.gdMain.Styles.AddReplace ("HorzLine", new DevExpress.Utils.ViewStyle ("HorzLine", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor | DevExpress.Utils.StyleOptions.UseDrawEndEllipsis | DevExpress.Utils.StyleOptions.UseDrawFocusRect | DevExpress.Utils.StyleOptions.UseFont | DevExpress.Utils.StyleOptions.UseForeColor | DevExpress.Utils.StyleOptions.UseHorzAlignment | DevExpress.Utils.StyleOptions.UseImage | DevExpress.Utils.StyleOptions.UseWordWrap | DevExpress.Utils.StyleOptions.UseVertAlignment, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.ControlLight, System.Drawing.SystemColors.ControlLight));
            this.gdMain.Styles.AddReplace ("FocusedRow", new DevExpress.Utils.ViewStyle ("FocusedRow", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor | DevExpress.Utils.StyleOptions.UseDrawFocusRect | DevExpress.Utils.StyleOptions.UseFont | DevExpress.Utils.StyleOptions.UseForeColor | DevExpress.Utils.StyleOptions.UseImage, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Info, System.Drawing.SystemColors.WindowText));
            this.gdMain.Styles.AddReplace ("VertLine", new DevExpress.Utils.ViewStyle ("VertLine", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor | DevExpress.Utils.StyleOptions.UseDrawEndEllipsis | DevExpress.Utils.StyleOptions.UseDrawFocusRect | DevExpress.Utils.StyleOptions.UseFont | DevExpress.Utils.StyleOptions.UseForeColor | DevExpress.Utils.StyleOptions.UseHorzAlignment | DevExpress.Utils.StyleOptions.UseImage | DevExpress.Utils.StyleOptions.UseWordWrap | DevExpress.Utils.StyleOptions.UseVertAlignment, true, false, false, DevExpress.Utils.HorzAlignment.Near, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.ControlLight, System.Drawing.SystemColors.ControlLight));
            this.gdMain.Styles.AddReplace ("FocusedCell", new DevExpress.Utils.ViewStyle ("FocusedCell", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor | DevExpress.Utils.StyleOptions.UseDrawFocusRect | DevExpress.Utils.StyleOptions.UseFont | DevExpress.Utils.StyleOptions.UseForeColor | DevExpress.Utils.StyleOptions.UseImage, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Info, System.Drawing.SystemColors.WindowText));
            this.gdMain.Styles.AddReplace ("SelectedRow", new DevExpress.Utils.ViewStyle ("SelectedRow", "GridView", new System.Drawing.Font("Microsoft Sans Serif", 8F), "", DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor | DevExpress.Utils.StyleOptions.UseDrawFocusRect | DevExpress.Utils.StyleOptions.UseFont | DevExpress.Utils.StyleOptions.UseForeColor | DevExpress.Utils.StyleOptions.UseImage, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Info, System.Drawing.SystemColors.WindowText));
            this.gvMain.ViewOptions = ((DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags)(((((DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowIndicator | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowHorzLines) 
                | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.ShowVertLines) 
                | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.HideFocusedRow) 
                | DevExpress.XtraGrid.Views.Grid.ViewOptionsFlags.HideNewItemRow)));
            ((DevExpress.XtraEditors.Persistent.PersistentBaseEdit) (this.rpedGridMainDefault.Properties)).AllowFocused = false;
            ((DevExpress.XtraEditors.Persistent.PersistentBaseEdit) (this.rpedGridMainDefault.Properties)).AutoHeight = false;
            ((DevExpress.XtraEditors.Persistent.PersistentBaseEdit) (this.rpedGridMainDefault.Properties)).BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            // 
            // CxAdvPropInspectorFrame
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.pnMain});
            this.Name = "CxAdvPropInspectorFrame";
            this.pnMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) (this.gdMain)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.gvMain)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.rpedGridMainDefault)).EndInit();
            this.pnPropertyDescHolder.ResumeLayout(false);
            this.pnPropertyDesc.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
