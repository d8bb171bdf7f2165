/*
 * Base form for dialogs that edit an IxDefinition. Edit prepares the controls and copies each
 * visible property of the definition into the control found for its name. It then opens an update
 * on the definition and shows the form modally. Pressing OK checks mandatory controls, writes the
 * editable properties back, validates the definition, applies the update, sets Success and closes;
 * if the form closes without Success, the cancel hook runs and the update is cancelled. An
 * optional controller, disposed with the dialog, supplies mandatory rules, title, captions, icon
 * and edit hooks.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ComboBox = System.Windows.Forms.ComboBox;
using DalvoTra.Utils;
using DalvoTra.WinUtils;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Summary description for CxAbstractDialog.
	/// </summary>
	public class CxAbstractDialog : PrileRexForm
	{
		/// <summary>
		/// Stays false unless the whole OK sequence completes; Edit reads it after ShowDialog
		/// returns to choose between keeping and cancelling the update.
		/// </summary>
		protected bool m_Success;

		protected IxDefinition m_Definition;

		/// <summary>
		/// When true, a property with no matching control throws ExControlNotFoundException on read
		/// or write; when false (the default) such properties are skipped.
		/// </summary>
		protected bool m_RaiseWhenControlNotFound;

		protected CxAbstractDialogController m_Controller;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		protected System.Windows.Forms.Panel pnBottom;
		protected System.Windows.Forms.Panel pnMain;
		protected System.Windows.Forms.Button btOk;
		protected System.Windows.Forms.Button btCancel;
		
		public CxAbstractDialog() : base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( m_Controller != null )
				{
					m_Controller.Dispose();
					// Nulled so a second Dispose call does not dispose the controller again.
					m_Controller = null;
				}

				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnBottom = new System.Windows.Forms.Panel();
			this.btCancel = new System.Windows.Forms.Button();
			this.btOk = new System.Windows.Forms.Button();
			this.pnMain = new System.Windows.Forms.Panel();
			this.pnBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnBottom
			// 
			this.pnBottom.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.btCancel,
																				   this.btOk});
			this.pnBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnBottom.Location = new System.Drawing.Point(0, 224);
			this.pnBottom.Name = "pnBottom";
			this.pnBottom.Size = new System.Drawing.Size(354, 39);
			this.pnBottom.TabIndex = 1;
			// 
			// btCancel
			// 
			this.btCancel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(273, 9);
			this.btCancel.Name = "btCancel";
			this.btCancel.TabIndex = 1;
			this.btCancel.Text = "Cancel";
			// 
			// btOk
			// 
			this.btOk.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btOk.Location = new System.Drawing.Point(194, 9);
			this.btOk.Name = "btOk";
			this.btOk.TabIndex = 0;
			this.btOk.Text = "OK";
			this.btOk.Click += new System.EventHandler(this.btOk_Click);
			// 
			// pnMain
			// 
			this.pnMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnMain.Name = "pnMain";
			this.pnMain.Size = new System.Drawing.Size(354, 224);
			this.pnMain.TabIndex = 0;
			// 
			// CxAbstractDialog
			// 
			this.AcceptButton = this.btOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(354, 263);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pnMain,
																		  this.pnBottom});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CxAbstractDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "CxAbstractDialog";
			this.pnBottom.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public virtual bool Success
		{
			get
			{
				return m_Success;
			}
			set
			{
				m_Success = value;
			}
		}

		private void btOk_Click(object sender, System.EventArgs e)
		{
			// A refusal (a name in use, an empty mandatory value) is reported and the dialog stays
			// open to be answered again. Under Mono an OK given with the Enter key would otherwise
			// carry the error out of the dialog's message loop, leaving its owner disabled.
			try
			{
				DoOnOkButtonClick();
			}
			catch (Exception ex)
			{
				Application.OnThreadException(ex);
			}
		}

		/// <summary>
		/// Controls are validated before anything is written, so a missing mandatory value leaves
		/// the definition untouched. An exception from any step skips Success and Close, so the
		/// form stays open with its update still pending and a later OK runs the whole sequence
		/// again.
		/// </summary>
		protected virtual void DoOnOkButtonClick()
		{
			ValidateControls();

			DoBeforeWriteActions();

			WriteDataToDefinition(this.Definition);

			DoAfterWriteActions();

			ValidateDefinition();

			ApplyUpdate();

			Success = true;

			Close();
		}

		protected virtual void DoBeforeEdit()
		{
			if ( Controller != null ) {
				Controller.DoBeforeEdit();
			}
		}

		protected virtual void DoAfterEdit()
		{
			if ( Controller != null ) {
				Controller.DoAfterEdit();
			}
		}

		#region Validation

		protected virtual void ValidateControls()
		{
			// A control is mandatory if either the control-based override or the controller's rule
			// for its name (as CxWinUtils.TrimPrefix returns it) says so. The first empty one
			// throws, so only one violation is reported per OK.
			foreach ( Control control in ValidatableControls ) {
				string name = CxWinUtils.TrimPrefix(control.Name);
				object value = GetControlValue(control);
				if ( IsMandatory(control) || IsMandatory(name) ) {
					if ( CxUtils.IsEmpty(value) ) {
						throw new ExMandatoryViolationException(control);
					}
				}
			}
		}

		/// <summary>
		/// Позволяет выполнить какие-либо операции с определением по окончании ввода (или редактирования) данных. 
		/// Если в процессе работы этого метода возникает ошибка, обработка данных прерывается.
		/// </summary>
		protected virtual void ValidateDefinition()
		{
		}

		protected virtual bool IsMandatory(string name)
		{
			bool res = false;
			// Without a controller no name is mandatory.
			if ( Controller != null ) {
				res = Controller.IsMandatory(name);
			}
			return res;
		}

		protected virtual bool IsMandatory(Control control)
		{
			return false;
		}

		#endregion

		#region ValidatableControls

		public IList ValidatableControls
		{
			get
			{
				// The list is rebuilt on every read, so it follows the current Enabled state of
				// each control.
				return GetValidatableControls();
			}
		}

		protected virtual IList GetValidatableControls()
		{
			ArrayList controlList = new ArrayList();
			IList controls = AllControls;
			foreach ( Control control in controls ) {
				// Disabled controls are never checked, so an empty disabled field passes even when
				// mandatory.
				if ( !control.Enabled ) {
					continue;
				}
				if ( IsValidatable(control) ) {
					// Only these input types are collected; any other control is ignored even when
					// IsValidatable accepts it.
					if ( (control is TextBox) || 
						 (control is CheckBox) ||
						 (control is RadioButton) ||
						 (control is ComboBox) ||
						 (control is DomainUpDown) ||
						 (control is NumericUpDown) ||
						 (control is RichTextBox) ||
						 (control is BaseEdit) ) {
						controlList.Add(control);
					}
				}
			}
			return controlList;
		}

		protected virtual bool IsValidatable(Control conrol)
		{
			return true;
		}

		#endregion

		#region Edit

		protected virtual void InitControls()
		{
			if ( Controller != null ) {
				Controller.InitControls();
			}
		}

		public virtual bool Edit()
		{
			// Controls are initialised before data is read into them, and the update is opened
			// before the form is shown. DoAfterEdit runs after ShowDialog returns whether or not
			// OK succeeded.
			InitControls();

			ReadDataFromDefinition();

			ChangeFormTitle();
			ChangeFormIcon();

			DoBeforeEdit();

			BeginUpdate();

			ShowDialog();

			DoAfterEdit();

			if ( !Success ) {
				DoCancelActions();
				CancelUpdate();
			}

			return Success;
		}

		public virtual bool Edit(IxDefinition definition)
		{
			this.Definition = definition;
			return Edit();
		}

		protected static bool RunDialog(Type dialogType, IxDefinition definition)
		{
			bool res = false;
			// The created type must derive from CxAbstractDialog or the cast throws; the dialog is
			// disposed in the finally block even when Edit throws.
			CxAbstractDialog dialog = (CxAbstractDialog)CxUtils.CreateInstance(dialogType);
			try {
				res = dialog.Edit(definition);
			}
			finally {
				dialog.Dispose();
			}		
			return res;
		}

		#endregion

		#region Definition

		protected virtual IxDefinition GetDefinition()
		{
			return m_Definition;
		}

		protected virtual void SetDefinition(IxDefinition value)
		{
			m_Definition = value;
		}

		public IxDefinition Definition
		{
			get
			{
				return GetDefinition();
			}
			set
			{
				SetDefinition(value);
			}
		}

		protected virtual void ReadDataFromDefinition(IxDefinition definition)
		{
			// Reading uses VisibleProperties while writing uses EditableProperties, so a property
			// that is visible but not editable is shown yet never written back.
			foreach ( string name in definition.VisibleProperties ) {
				ReadValueFromDefinition(definition, name);
			}
		} 

		protected virtual void ReadDataFromDefinition()
		{
			ReadDataFromDefinition(Definition);
		} 

		protected virtual void WriteDataToDefinition(IxDefinition definition)
		{
			foreach ( string name in definition.EditableProperties ) {
				WriteValueToDefinition(definition, name);
			}
		}

		protected virtual void WriteDataToDefinition()
		{
			WriteDataToDefinition(Definition);
		}

		protected virtual void ReadValueFromDefinition(IxDefinition definition, string name)
		{
			Control control = FindControl(name);
			if ( control != null ) {
				SetControlValue(control, definition[name]);
			}
			else if ( m_RaiseWhenControlNotFound ) {
				throw new ExControlNotFoundException(name);
			}
		}

		protected virtual void WriteValueToDefinition(IxDefinition definition, string name)
		{
			Control control = FindControl(name);
			if ( control != null ) {
				definition[name] = GetControlValue(control);
			}
			else if ( m_RaiseWhenControlNotFound ) {
				throw new ExControlNotFoundException(name);
			}
		}

		#endregion

		#region Focus

		protected override void DoBeforeShow()
		{
			base.DoBeforeShow ();

			SetFocusOnTheFirstControl();
		}

		protected virtual void SetFocusOnTheFirstControl()
		{
			// Picks the enabled, tab-stop, non-radio control with the smallest TabIndex; a control
			// on a tab page counts only if that page is selected. Candidates with TabIndex 3 and 1
			// give the one with 1, and on a tie the first one found is kept because the comparison
			// is strict.
			int firstTabIndex = int.MaxValue;
			Control firstControl = null;
			foreach ( Control control in AllControls ) {
				TabPage tabPage = (TabPage)CxWinUtils.FindTypedParent(control, typeof(TabPage));
				TabControl tabCtrl = tabPage != null ? (TabControl)tabPage.Parent : null;
				if ( !(control is RadioButton) &&
					control.TabStop && control.Enabled &&
					// если есть вкладка, проверяем выбрана ли она
					(tabPage != null && tabCtrl != null ? tabCtrl.SelectedTab == tabPage : true) &&
					control.TabIndex < firstTabIndex ) {
					firstTabIndex = control.TabIndex;
					firstControl = control;
				}
			}
			if ( firstControl != null ) {
				CxWinUtils.SetFocus(firstControl);
			}
		}

		#endregion

		#region Title

		public virtual string GetFormTitle()
		{
			// Definition must be set here, since its view title is read before the controller may
			// replace it.
			string title = this.Definition.GetViewTitle();
			if ( this.Controller != null ) {
				title = this.Controller.GetFormTitle(title);
			}
			return title;
		}

		protected virtual void ChangeFormTitle()
		{
			Text = GetFormTitle();
		}

		public void UpdateFormTitle()
		{
			ChangeFormTitle();
		}

		#endregion

		protected override void FixVsNetBugs()
		{
			base.FixVsNetBugs();

			// Right-aligns the buttons with 5-pixel gaps. With a 354-pixel panel and 75-pixel
			// buttons, btLeft starts at 349, Cancel goes to 269 and OK to 189; if Cancel is
			// hidden, OK goes to 269.
			if ( this.pnBottom.Dock == DockStyle.Bottom ) {
				int btLeft = pnBottom.Width - 5;
				if ( this.btCancel.Visible ) {
					btLeft = btLeft - this.btCancel.Width - 5;
					this.btCancel.Left = btLeft;
				}
				this.btOk.Left = btLeft - this.btOk.Width - 5;
			}
		}

		protected virtual void DoCancelActions()
		{
		}

		protected virtual void DoBeforeWriteActions()
		{
		}

		protected virtual void DoAfterWriteActions()
		{
		}

		#region Update Definition

		/// <summary>
		/// Opened in Edit, then ended by ApplyUpdate on a successful OK or by CancelUpdate when the
		/// dialog closes without Success.
		/// </summary>
		protected virtual void BeginUpdate()
		{
			Definition.BeginUpdate();
		}

		protected virtual void ApplyUpdate()
		{
			Definition.ApplyUpdate();
		}

		protected virtual void CancelUpdate()
		{
			Definition.CancelUpdate();
		}

		#endregion

		public override string FindCaption(Control control)
		{
			// The base caption is passed to the controller, which may replace it, together with
			// the control's field name.
			string caption = base.FindCaption(control);

			string fieldName = GetFieldName(control);
			if ( this.Controller != null ) {
				caption = this.Controller.GetControlCaption(control, fieldName, caption);
			}

			return caption;
		}

		protected virtual void ChangeFormIcon()
		{
			// Only sizable forms get an icon; the base layout uses FixedDialog, so this applies
			// only where a subclass changes the border style.
			if ( FormBorderStyle == FormBorderStyle.Sizable ) {
				SetIconFromImage(GetIconImage());
			}
		}

		protected virtual Image GetIconImage()
		{
			// Returns null without a controller.
			if ( this.m_Controller != null ) {
				return this.m_Controller.GetFormIcon();
			}
			return null;
		}

		public CxAbstractDialogController Controller
		{
			get
			{
				return m_Controller;
			}
			set
			{
				m_Controller = value;
			}
		}
	}
}
