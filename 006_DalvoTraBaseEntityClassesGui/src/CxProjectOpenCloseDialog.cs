/*
 * A modal dialog in which the user moves projects between a closed list and an open list of a
 * dual-list control. Run fills both lists from the caller's arrays and copies two project icons
 * from the shared tree image controller when the first project has both. It then shows the form
 * and, on OK, replaces the caller's open array with the list's selected items. The two icons are
 * added in a fixed order, and the list control picks them by the indices set in
 * InitializeComponent.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.WinGuiConsole;

namespace DalvoTra.BaseEntityClasses.Gui
{
	/// <summary>
	/// Summary description for ProjectOpenCloseDialog.
	/// </summary>
    public class CxProjectOpenCloseDialog : DalvoTra.WinGuiConsole.PrileRexForm
    {
        protected CxRepositoryObject m_ProjectFolder = null;

        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Button btCancel;
        /// <summary>
        /// AvailableItems holds every project passed to Run, and SelectedItems holds those to be
        /// open.
        /// </summary>
        private CxDualListFrame ucProjectList;
        /// <summary>
        /// Starts empty and receives the two icons copied in Run.
        /// </summary>
        private System.Windows.Forms.ImageList ilProject;
        private System.ComponentModel.IContainer components;

        public CxProjectOpenCloseDialog()
        {
            this.InitializeComponent();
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

        protected override void FormLoad()
        {
            base.FormLoad ();
        }

        protected override void DoBeforeShow()
        {
            base.DoBeforeShow ();
            // Focus moves to the list after the base pre-show work, so keyboard input starts
            // there.
            ucProjectList.Focus();
        }

        public bool Run(CxRepositoryObject[] projectArray, ref CxRepositoryObject[] openedArray)
        {
			// With an empty array the icon setup is skipped, but the lists are still filled and
			// the dialog still appears. Otherwise the icons come from the first project only, and
			// every row shares them.
			if (projectArray.Length > 0)
			{
				int closedIndex = WinGuiConsole.CxTreeNodeTag.GetImageIndex(projectArray[0],
					WinGuiConsole.NxObjectImageType.Closed);
				int openedIndex = WinGuiConsole.CxTreeNodeTag.GetImageIndex(projectArray[0],
					WinGuiConsole.NxObjectImageType.Opened);
				// A negative index means that image is missing; the image list is then left as it
				// was.
				if (closedIndex >= 0 && openedIndex >= 0)
				{
					this.ilProject.Images.Clear();
					WinGuiConsole.CxImageController imgController = 
						WinGuiConsole.CxTreeNodeTag.GetImageController();
					// Added in this order, the opened icon takes position 0 and the closed icon
					// position 1.
					this.ilProject.Images.Add(imgController.ImageList.Images[openedIndex]);
					this.ilProject.Images.Add(imgController.ImageList.Images[closedIndex]);
				}
			}
            ucProjectList.AvailableItems = projectArray;
            ucProjectList.SelectedItems = openedArray;
            // btOk carries DialogResult.OK; Cancel or closing the window gives a different result
            // and leaves openedArray as the caller passed it.
            bool DialogOk = this.ShowDialog() == DialogResult.OK;
            if (DialogOk)
            {
                object[] items = ucProjectList.SelectedItems;
                // SelectedItems is object[], so it is copied into a new typed array; Array.Copy
                // throws InvalidCastException if an item is not a CxRepositoryObject.
                openedArray = new CxRepositoryObject[items.Length];
                System.Array.Copy(items, openedArray, items.Length);
            }
            return DialogOk;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxProjectOpenCloseDialog));
            this.ucProjectList = new DalvoTra.WinGuiConsole.CxDualListFrame();
            this.ilProject = new System.Windows.Forms.ImageList(this.components);
            this.btOk = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ucProjectList
            // 
            this.ucProjectList.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ucProjectList.AvailableImageIndex = 0;
            this.ucProjectList.AvailableItems = new object[0];
            this.ucProjectList.AvailableListCaption = "Closed Projects";
            this.ucProjectList.AvailableSorting = System.Windows.Forms.SortOrder.Ascending;
            this.ucProjectList.Images = this.ilProject;
            this.ucProjectList.Location = new System.Drawing.Point(10, 10);
            this.ucProjectList.Name = "ucProjectList";
            this.ucProjectList.SelectedImageIndex = 1;
            this.ucProjectList.SelectedItems = new object[0];
            this.ucProjectList.SelectedListCaption = "Open Projects";
            this.ucProjectList.SelectedSorting = System.Windows.Forms.SortOrder.Ascending;
            this.ucProjectList.Size = new System.Drawing.Size(470, 245);
            this.ucProjectList.TabIndex = 0;
            // 
            // ilProject
            // 
            this.ilProject.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.ilProject.ImageSize = new System.Drawing.Size(16, 16);
            this.ilProject.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // btOk
            // 
            this.btOk.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOk.Location = new System.Drawing.Point(325, 265);
            this.btOk.Name = "btOk";
            this.btOk.TabIndex = 1;
            this.btOk.Text = "OK";
            // 
            // btCancel
            // 
            this.btCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(405, 265);
            this.btCancel.Name = "btCancel";
            this.btCancel.TabIndex = 2;
            this.btCancel.Text = "Cancel";
            // 
            // CxProjectOpenCloseDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(487, 298);
            this.Controls.Add(btCancel);
            this.Controls.Add(btOk);
            this.Controls.Add(ucProjectList);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(340, 260);
            this.Name = "CxProjectOpenCloseDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Open Project";
            this.ResumeLayout(false);

        }
    }
}
