/*
 * A registration dialog page for one plug-in that routes key handling to a PrileRexAppRegistration
 * object. The base dialog supplies the plug-in code and the two key parts. ValidateNewKey,
 * RegisterNewKey and GetHardwareDependentKey pass these to the matching plug-in methods of m_Reg.
 * Only the constructor that takes a registration object sets m_Reg; the parameterless one leaves
 * it null.
 */
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using DalvoTra.Utils;
using DalvoTra.Repository;
using DalvoTra.WinGuiConsole;

using DalvoTra.BaseEntityClasses.Entity;

namespace DalvoTra.BaseEntityClasses.Gui
{
    public class PrileRexRegistrationPluginDialog : CxAbstractRegistrationPluginDialog
    {
        /// <summary>
        /// Assigned only by the three-argument constructor and read by all three key overrides.
        /// </summary>
        protected PrileRexAppRegistration m_Reg = null;

        private System.ComponentModel.Container components = null;

        public PrileRexRegistrationPluginDialog()
        {
            this.InitializeComponent();
        }

        public PrileRexRegistrationPluginDialog(CxAbstractRegistrationDialog regDlg, int pluginIndex,
            PrileRexAppRegistration regObject) :
            base(regDlg, pluginIndex)
        {
            this.InitializeComponent();
            m_Reg = regObject;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        protected override NxRegistrationStatus ValidateNewKey()
        {
            // Returns the registration object's status for the entered key without storing it;
            // RegisterNewKey is the method that stores the key.
            return m_Reg.ValidatePlugin(
                base.GetPluginCode(),
                base.KeyPart1,
                base.KeyPart2);
        }

        protected override void RegisterNewKey()
        {
            m_Reg.RegisterPlugin(
                this.GetPluginCode(),
                this.KeyPart1,
                this.KeyPart2);
        }

        protected override string GetHardwareDependentKey()
        {
            // The key is requested per plug-in code, so each plug-in page gets its own
            // hardware-dependent key.
            return m_Reg.GetPluginHardwareDependentKey(this.GetPluginCode());
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
