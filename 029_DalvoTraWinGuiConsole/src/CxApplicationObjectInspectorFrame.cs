/*
 * Inspector frame for a repository application or object. It keeps the displayable passed to the
 * base class and exposes it as the owner of repository actions.
 */
using System.Windows.Forms;
using System.ComponentModel;

using DalvoTra.WinUtils;
using DalvoTra.Repository;

using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace DalvoTra.WinGuiConsole
{
    public class CxApplicationObjectInspectorFrame : CxAbstractInspectorFrame
    {
        private System.ComponentModel.IContainer components = null;

        public CxApplicationObjectInspectorFrame()
        {
            InitializeComponent();
        }

        public CxApplicationObjectInspectorFrame(IxDisplayable obj)
            : base(obj)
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

        /// <summary>
        /// actionCode is ignored, so every action gets the same owner. Both branches return the
        /// same m_Displayable reference and the casts only choose the static type. Anything else,
        /// including null, yields null.
        /// </summary>
        public override IxRepositoryActionOwner GetActiveObject (string actionCode)
        {
            if (m_Displayable is CxRepositoryApplication)
            {
                return (CxRepositoryApplication)m_Displayable;
            }
            else if (m_Displayable is CxRepositoryObject)
            {
                return (CxRepositoryObject)m_Displayable;
            }
            return null;
        }

        private void InitializeComponent()
        {
            // 
            // CxApplicationObjectInspectorFrame
            // 
            this.Name = "CxApplicationObjectInspectorFrame";

        }
    }
}
