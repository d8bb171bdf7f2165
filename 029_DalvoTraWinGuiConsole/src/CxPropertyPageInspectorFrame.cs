using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.WinUtils; 
using System.ComponentModel;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Inspector for one property page: it lists only the properties of one group and never groups
	/// them.
	/// </summary>
	public class CxPropertyPageInspectorFrame : CxDefaultObjectInspectorFrame
    {
        protected object m_Options;
        protected string m_PropertyGroup = "";
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public CxPropertyPageInspectorFrame()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        public CxPropertyPageInspectorFrame(IxDisplayable obj) : base(obj)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// The options argument is not stored here; the group comes only through SetStateObject.
        /// </summary>
        public CxPropertyPageInspectorFrame(IxDisplayable obj, object options) : base(obj)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        public override void SetStateObject(object[] stateObjects)
        {
            base.SetStateObject(stateObjects);


            // The first string among the state objects names the group to show; with none, the
            // previous group stays.
            object[] needStrArr = FindObjectsByType(stateObjects, typeof(string));

            if (needStrArr.Length == 0) return;

            m_Options = needStrArr[0];

            if (m_Options is string)
                m_PropertyGroup = (string) needStrArr[0];
        }   

        protected override bool GetIsPropertyVisible(CxAbstractProperty prop, bool currentState)
        {
            // An empty group name shows every property; otherwise a property outside the group is
            // hidden before the base checks run.
            if (CxUtils.NotEmpty(m_PropertyGroup) && prop != null && prop.GroupName != m_PropertyGroup)
                return false;

            return base.GetIsPropertyVisible(prop, currentState);
        }

        protected override bool GetIsGrouped() { return false; }



        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
	}
}
