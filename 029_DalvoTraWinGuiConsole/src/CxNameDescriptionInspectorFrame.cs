/*
 * Implements an inspector panel that shows an object's name in bold, its description below it, and
 * a small icon to the left of the name. FrameLoad fills both labels from Object when one is set.
 * It then gets the icon from GetObjectImage, which takes an index from GetObjectImageIndex and
 * looks it up in the image list of the controller returned by CxTreeNodeTag.GetImageController.
 * Both image methods are virtual, so a subclass can change how the icon is chosen. Each
 * constructor runs InitializeComponent, which FrameLoad depends on because it writes to the
 * controls created there.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DalvoTra.Repository;
using DalvoTra.WinUtils;
using DalvoTra.Utils;

namespace DalvoTra.WinGuiConsole
{
	public class CxNameDescriptionInspectorFrame : CxAbstractInspectorFrame
    {
        #region UI Declarations

        protected System.Windows.Forms.Panel pnBack;

        protected System.Windows.Forms.Panel pnMain;

        protected System.Windows.Forms.Label lbObjName;

        protected System.Windows.Forms.Label lbObjDescription;

        protected System.Windows.Forms.Panel pnDescription;

        protected System.Windows.Forms.Panel pnTop;

        protected System.Windows.Forms.PictureBox pbObjImage;
        #endregion

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Empty Frame constructor.
        /// </summary>
        public CxNameDescriptionInspectorFrame()
            : base()
        {            
            InitializeComponent();
        }

        /// <summary>
        /// Frame constructor for the given object.
        /// </summary>
        public CxNameDescriptionInspectorFrame(IxDisplayable obj)
            : base(obj)
        {            
            InitializeComponent();
        }

        /// <summary>
        /// Frame-specific load processing.
        /// </summary>
        protected override void FrameLoad()
        {
            // With no object, the labels keep their designer text "Object Name" and "Object
            // Description".
            if (Object != null)
            {
                lbObjName.Text = Object.Name;
                lbObjDescription.Text = Object.Description;
            }

            pbObjImage.Image = GetObjectImage();
            // The picture box is docked left and the name label fills the rest of the strip, so
            // hiding the box when there is no image gives the label the full width.
            pbObjImage.Visible = (pbObjImage.Image != null);
        }

        /// <summary>
        /// Returns the image for this object.
        /// </summary>
        protected virtual Image GetObjectImage()
        {
            int i = GetObjectImageIndex();
            // A negative index means no image, and the method returns null.
            if (i >= 0)
            {
                CxImageController g = CxTreeNodeTag.GetImageController();
                // Each link is checked before the index is used, so an index of 7 against a list
                // of 5 images gives null instead of an exception.
                if ((g != null) && (g.ImageList != null) && (g.ImageList.Images != null) 
                    && (i < g.ImageList.Images.Count))
                {
                    return g.ImageList.Images[i];
                }                
            }
            return null;
        }

        /// <summary>
        /// Returns the image index for this object.
        /// </summary>
        protected virtual int GetObjectImageIndex()
        {
            // -1 stays the result when Object is null or both lookups below fail.
            int i = -1;
            if (Object != null)
            {
                // The child class code is tried first; the object's own Normal image is used only
                // when that lookup is skipped or returns a negative index.
                if (CxUtils.NotEmpty(Object.ChildClassCd))
                {
                    i = CxTreeNodeTag.GetImageIndex(Object.ChildClassCd);
                }
                if (i < 0)
                {
                    i = CxTreeNodeTag.GetImageIndex(Object, NxObjectImageType.Normal);
                }
            }
            return i;
        }
      
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnBack = new System.Windows.Forms.Panel();
            this.pnMain = new System.Windows.Forms.Panel();
            this.pnDescription = new System.Windows.Forms.Panel();
            this.lbObjDescription = new System.Windows.Forms.Label();
            this.pnTop = new System.Windows.Forms.Panel();
            this.lbObjName = new System.Windows.Forms.Label();
            this.pbObjImage = new System.Windows.Forms.PictureBox();
            this.pnBack.SuspendLayout();
            this.pnMain.SuspendLayout();
            this.pnDescription.SuspendLayout();
            this.pnTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnBack
            // 
            this.pnBack.BackColor = System.Drawing.SystemColors.ControlDark;
            this.pnBack.Controls.Add(this.pnMain);
            this.pnBack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnBack.DockPadding.All = 1;
            this.pnBack.Location = new System.Drawing.Point(0, 5);
            this.pnBack.Name = "pnBack";
            this.pnBack.Size = new System.Drawing.Size(232, 179);
            this.pnBack.TabIndex = 0;
            // 
            // pnMain
            // 
            this.pnMain.BackColor = System.Drawing.SystemColors.Window;
            this.pnMain.Controls.Add(this.pnDescription);
            this.pnMain.Controls.Add(this.pnTop);
            this.pnMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnMain.DockPadding.Left = 5;
            this.pnMain.DockPadding.Right = 5;
            this.pnMain.DockPadding.Top = 5;
            this.pnMain.Location = new System.Drawing.Point(1, 1);
            this.pnMain.Name = "pnMain";
            this.pnMain.Size = new System.Drawing.Size(230, 177);
            this.pnMain.TabIndex = 0;
            // 
            // pnDescription
            // 
            this.pnDescription.BackColor = System.Drawing.SystemColors.Window;
            this.pnDescription.Controls.Add(this.lbObjDescription);
            this.pnDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnDescription.DockPadding.Top = 5;
            this.pnDescription.Location = new System.Drawing.Point(5, 21);
            this.pnDescription.Name = "pnDescription";
            this.pnDescription.Size = new System.Drawing.Size(220, 156);
            this.pnDescription.TabIndex = 2;
            // 
            // lbObjDescription
            // 
            this.lbObjDescription.BackColor = System.Drawing.SystemColors.Window;
            this.lbObjDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbObjDescription.Location = new System.Drawing.Point(0, 5);
            this.lbObjDescription.Name = "lbObjDescription";
            this.lbObjDescription.Size = new System.Drawing.Size(220, 151);
            this.lbObjDescription.TabIndex = 1;
            this.lbObjDescription.Text = "Object Description";
            // 
            // pnTop
            // 
            this.pnTop.Controls.Add(this.lbObjName);
            this.pnTop.Controls.Add(this.pbObjImage);
            this.pnTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnTop.Location = new System.Drawing.Point(5, 5);
            this.pnTop.Name = "pnTop";
            this.pnTop.Size = new System.Drawing.Size(220, 16);
            this.pnTop.TabIndex = 3;
            // 
            // lbObjName
            // 
            this.lbObjName.BackColor = System.Drawing.SystemColors.Window;
            this.lbObjName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbObjName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.lbObjName.Location = new System.Drawing.Point(20, 0);
            this.lbObjName.Name = "lbObjName";
            this.lbObjName.Size = new System.Drawing.Size(200, 16);
            this.lbObjName.TabIndex = 0;
            this.lbObjName.Text = "Object Name";
            // 
            // pbObjImage
            // 
            this.pbObjImage.Dock = System.Windows.Forms.DockStyle.Left;
            this.pbObjImage.Name = "pbObjImage";
            this.pbObjImage.Size = new System.Drawing.Size(20, 16);
            this.pbObjImage.TabIndex = 1;
            this.pbObjImage.TabStop = false;
            // 
            // CxNameDescriptionInspectorFrame
            // 
            this.Controls.Add(this.pnBack);
            this.DockPadding.Top = 5;
            this.Name = "CxNameDescriptionInspectorFrame";
            this.Size = new System.Drawing.Size(232, 184);
            this.pnBack.ResumeLayout(false);
            this.pnMain.ResumeLayout(false);
            this.pnDescription.ResumeLayout(false);
            this.pnTop.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
