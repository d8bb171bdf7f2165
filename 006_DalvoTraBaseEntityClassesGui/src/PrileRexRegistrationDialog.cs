/*
 * Connects the abstract registration dialog's hooks to one PrileRexAppRegistration object, which
 * supplies status, product types, plugin data, key validation and registration. A caller uses one
 * of the ShowDialog overloads: each stores the registration object in m_Reg, shows the form
 * modally and returns the base dialog's m_Success flag. The chosen product comes from the text
 * selected in cbProductType, mapped back to a product type, and is paired with a subtype that
 * subclasses may supply. Most overrides read m_Reg without a null check, so it must be assigned
 * before the base dialog calls them.
 */
using DalvoTra.Repository;
using DalvoTra.WinGuiConsole;
using DevExpress.XtraEditors;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DalvoTra.BaseEntityClasses.Entity;
using DalvoTra.Utils;
using System.Drawing;
using System.Drawing.Printing;
using DalvoTra.WinUtils;
using System.Drawing.Drawing2D;

namespace DalvoTra.BaseEntityClasses.Gui
{
    public class PrileRexRegistrationDialog : CxAbstractRegistrationDialog
    {
        /// <summary>
        /// Shared registration object that every override reads; it stays null until a ShowDialog
        /// overload assigns it.
        /// </summary>
        protected PrileRexAppRegistration m_Reg;

        private System.ComponentModel.IContainer components = null;

        public PrileRexRegistrationDialog() : base()
        {
            InitializeComponent();
            
            // Replaces the base dialog's phone label text once the form is built.
            lbPhoneNumber.Text = "call (800) 555-0100";
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        //Abstract methods from CxAbstractRegistrationDialog

        public override string GetDisplayAppName()
        {
            return m_Reg.GetAppDisplayName();
        }

        protected NxProductType GetSelectedProduct()
        {
            // Turns the displayed name back into a product type, so it relies on FillProductTypes
            // having filled the combo with names; with nothing selected, SelectedItem is null and
            // ToString throws.
            return m_Reg.GetProductTypeByName(cbProductType.SelectedItem.ToString());
        }
        
        /// <summary>
        /// The default subtype is Unknown; it goes with the product to Validate, Register,
        /// GetHardwareDependentKey and GetRegObject.
        /// </summary>
        protected virtual NxProductSubType GetSelectedSubType()
        {
            return NxProductSubType.Unknown;
        }
        
        protected override NxRegistrationStatus ValidateNewKey()
        {
            // Validation and registration both read the same product, subtype and key parts, so a
            // key that validated is registered under the same selection.
            return m_Reg.Validate(GetSelectedProduct(), GetSelectedSubType(), KeyPart1, KeyPart2);
        }

        protected override void RegisterNewKey()
        {
            m_Reg.Register(GetSelectedProduct(), GetSelectedSubType(), KeyPart1, KeyPart2);
        }

        protected override NxRegistrationStatus GetCurrentStatus()
        {
            return m_Reg.Status;
        }

        protected override string GetCurrentProductType()
        {
            // A product name is reported only for an OK registration; any other status yields an
            // empty string.
            if (m_Reg.Status != NxRegistrationStatus.OK)
                return "";
            
            return m_Reg.GetProductTypeName(m_Reg.ProductType);
        }

        protected override void SetInitialProductType()
        {
            // The base runs first, then a registered product overrides its selection, so the
            // current product appears preselected.
            base.SetInitialProductType();

            if (m_Reg.Status == NxRegistrationStatus.OK)
            {
                cbProductType.SelectedItem = (m_Reg.GetProductTypeName(m_Reg.ProductType));
            }
            
        }

        public override int GetExpirationDaysLeft()
        {
            return m_Reg.DaysLeft;
        }

        protected override void FillProductTypes()
        {
            // Clearing first keeps a repeated call from adding duplicate names.
            cbProductType.Items.Clear();
            
            foreach (NxProductType pt in m_Reg.GetProductTypes())
            {
                cbProductType.Items.Add(m_Reg.GetProductTypeName(pt));
            }
            
            //special case for old programs - single product type, 
            //hide product type controls

            if (cbProductType.Items.Count == 1)
            {
                // With exactly one product type the product panel is hidden, and the later step
                // labels are renumbered 1 and 2 so the visible steps count from one.
                pnMain.Visible = false;
                lbStep2.Text = "1";
                lbStep3.Text = "2";
            }

        }

        protected override string GetStatusName()
        {
            string status = base.GetStatusName();
           
            // An OK status of a demo registration shows the resource message instead; other
            // statuses keep the base name.
            if (GetCurrentStatus() == NxRegistrationStatus.OK)
                if (m_Reg != null && m_Reg.IsDemoVersion)
                    status = ExResourceMsg.CreateMessage("BASE_GUI_005").Message;

            return status;
        }

        /// <summary>
        /// Factory hook used by ShowDialog(app); subclasses can return a derived registration type.
        /// </summary>
        protected virtual PrileRexAppRegistration GetRegObject(CxRepositoryApplication app)
        {
            return new PrileRexAppRegistration(app);
        }

        public override Image GetDialogIcon()
        {

            // Uses the application's own image from the main console form when one is available,
            // otherwise the base icon.
            if ((m_Reg != null) && (m_Reg.Application != null))
                return CxConsoleMainForm.Instance.GetObjectImage(m_Reg.Application);
            else
                return base.GetDialogIcon();
        }

        protected override string GetHardwareDependentKey() 
        {
            if (m_Reg == null) 
                return "";
           
            return m_Reg.GetHardwareDependentKey(GetSelectedProduct(), GetSelectedSubType());
        }

        public  bool ShowDialog(CxRepositoryApplication app)
        {
            // The registration object is created before the form is shown so every override can
            // use it during display.
            m_Reg = GetRegObject(app);
            this.ShowDialog();

            return m_Success;
        }

        public  bool ShowDialog(PrileRexAppRegistration reg)
        {
            m_Reg = reg;
            this.ShowDialog();

            return m_Success;
        }

        public override int GetPluginCount()
        {
            // Reports no plugins while no registration object is set.
            if (m_Reg == null) return 0;
            return m_Reg.PluginCount;
        }

        public override string GetPluginCode(int index)
        {
            return m_Reg.GetPluginCodes()[index];
        }

        public override string GetPluginName(int index)
        {
            return m_Reg.GetPluginNames()[index];
        }

        protected override string GetPluginStatusText(int index)
        {
            NxRegistrationStatus status = GetPluginStatus(index);
            string statusText = GetStatusName(status);

            return statusText;
        }

        public override NxRegistrationStatus GetPluginStatus(int index)
        {
            int tmp;
            // Only the status is returned; the out value is discarded.
            return m_Reg.GetPluginStatus(GetPluginCode(index), out tmp);
        }

        public override int GetPluginDaysLeft(int index)
        {
            return m_Reg.GetPluginDaysLeft(GetPluginCode(index));
        }

        protected override CxAbstractRegistrationPluginDialog CreatePluginDialog(int pluginIndex)
        {
            return new PrileRexRegistrationPluginDialog(this, pluginIndex, m_Reg);
        }

        protected override int GetSecondKeyLastElementLength()
        {
            // The result is the second key's length minus 12, e.g. 20 gives 8.
            int tail = m_Reg.GetRegObject(GetSelectedProduct(), GetSelectedSubType()).SecondKeyLength;
            return tail - 12;

        }

        

    }
}
