using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DalvoTra.Utils;
using DalvoTra.WinUtils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole.Wizards.CreateNewConnection
{
	/// <summary>
	/// UI for wizard AbstractWizard for connection creating
	/// </summary>
	public class CxCreateConnectionWizard:CxAbstractWizard
	{
		#region Contstants

		/// <summary>
		/// Index of first page
		/// </summary>
		private const int WELCOME_PAGE_INDEX = 0;

		/// <summary>
		/// Index of page with available OLE DB providers
		/// </summary>
		private const int ADO_PAGE_INDEX = 1;

		/// <summary>
		/// Index of page for final options entering
		/// </summary>
		private const int PROPERTIES_PAGE_INDEX = 2;

	    /// <summary>
	    /// String that is default connection string.
	    /// </summary>
	    private const string DEFAULT_CONNECTION_STRING = @"Provider=SQLOLEDB.1;Data Source=;Initial Catalog=;User ID=;Password=;Persist Security Info=True;";

		#endregion
		#region Private attributes

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// First step at the construct time
        /// </summary>
        private int m_FirstStep;
        /// <summary>
        /// Parent form reference used if property ParentForm has not value but it's need  
        /// during wizard's running (when DefineConnection() is called).
        /// </summary>
        private Form m_ParentForm;

        /// <summary>
        /// Name at the start of editing; Finish checks for duplicates only when the name changed.
        /// </summary>
        private string m_OldConnectionName;
		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public CxCreateConnectionWizard(bool isEdit)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			//
			if (isEdit)
				m_FirstStep = WELCOME_PAGE_INDEX + 1;
			else			
				m_FirstStep = WELCOME_PAGE_INDEX;
           //
            ShowInTaskbar = CxConsoleMainForm.Instance == null;
  		}

        /// <summary>
        /// Constructor with particular parent form
        /// </summary>
        /// <param name="parentForm">Form to set as owner during wizard's runing</param>
        /// <param name="isEdit"></param>
        public CxCreateConnectionWizard(Form parentForm, bool isEdit) : this(isEdit)
        {
            m_ParentForm = parentForm;
        }

		#endregion
				
		#region Locale events and methods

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

		/// <summary>
		/// Метод виртуальный определяет индекс первой страницы
		/// </summary>
		/// <returns></returns>
		protected override int GetFirstStepIndex()
		{
			return m_FirstStep;
		}

		/// <summary>
		/// Создание шагов мастера
		/// </summary>
		protected override void InitWizard()
		{
            //Виртуальный метод AbstractWizard - InitWizard
			AddStep("Create Repository Connection", null, null, null);
 			// The second step has no page of its own; its call point opens the provider dialog and
 			// moves on by itself.
 			AddStep(null, null, null, new DxStepCallPoint(DefineConnection));
			AddStep("Connection Options", "Repository Connection Name and Options", "Review repository connection options, specify name for the connection", null);
		}

		/// <summary>
		/// Возвращает страницу для текущей вкладки по индексу вкладки
		/// </summary>
		/// <param name="stepIndex"></param>
		/// <returns></returns>
		protected override CxAbstractWizardFrame GetStepControl(int stepIndex)
		{
			switch(stepIndex)
			{
				case WELCOME_PAGE_INDEX: 
					// Page0 and Page1 are shown for steps 0 and 2, so the default page-name lookup
					// by index is not used.
					return new CxCreateConnectionWizardPage0();
				case ADO_PAGE_INDEX: 
					return new CxAbstractWizardFrame();
				case PROPERTIES_PAGE_INDEX: 
					return new CxCreateConnectionWizardPage1(Definition);
				default: 
					return null;
			}
		}

		/// <summary>
		/// Changes icon according to current step
		/// then changes icon of wizard.
		/// </summary>
		/// <param name="nextStepIndex"></param>
		protected override void DoAfterNext(int nextStepIndex)
		{
			base.DoAfterNext(nextStepIndex);
			//
			switch(nextStepIndex)
			{
				case WELCOME_PAGE_INDEX: 
					System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxCreateConnectionWizard));
					this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
					break;
				case ADO_PAGE_INDEX:
					break;
				case PROPERTIES_PAGE_INDEX:
					this.Icon = null;
					break;
			}
		}

		/// <summary>
		/// Вызов стандартного диалога создания подключения
		/// </summary>
		/// <param name="newDefinitionData"></param>
		/// <returns></returns>
		private bool DefineConnection(IxDefinition newDefinitionData)
		{
			bool res = true;

			//Если мы вызвали диалог выбора ADO провайдера
			//то мы скрываем текущий диалог
			//и отображаем его только в том случае
			//если был введен новый валидный
			//ADO строка подключения
			//В остальных случаях мастер закрывается и статус
			//операции выставляется в Cancel
			bool b_isWizardWasHide = false;

			// The wizard is hidden while the provider dialog is open and shown again only if a
			// connection string was accepted.
			if (Visible)
			{
				b_isWizardWasHide = true;
				Hide();
			}

			string connectionString =  (string)newDefinitionData["FullConnectionString"];

			Form parentForm;

			// ParentForm is null for a dialog without a container, so the form passed to the
			// constructor is used as owner.
			if (ParentForm == null)
				parentForm = m_ParentForm;
			else
				parentForm = ParentForm;
            //
            if (CxUtils.IsEmpty(connectionString))
                connectionString = DEFAULT_CONNECTION_STRING;
			// On false the call point returns false, and LoadStepExternalFunction then cancels the
			// wizard.
			res = CxWinUtils.PromptADOConnection(parentForm, ref connectionString);
			//
			Activate();
			//
			if ( res == true)
			{
				newDefinitionData["ConnectionString"] = connectionString;
				// Advances to the properties step straight from the call point, so the user does
				// not have to press Next on the empty step.
				Next();
				//

				if (b_isWizardWasHide && !Visible)
					Show();
			}

			return res;
		}

        protected override bool IsMandatory(Control control)
        {
            return control.Name == "edConnectionName";
        }

        protected override void DoBeforeEdit()
        {
            m_OldConnectionName = (string)Definition["ConnectionName"];
            //
            base.DoBeforeEdit();
        }

        /// <summary>
		/// На странице свойств записывает значения контролов страницы в Definition через WriteDataToDefinition
		/// и сбрасывает имя подключения, если пользователь его не менял
		/// </summary>
		protected override bool DoBeforePrevious()
		{
			if (base.DoBeforePrevious())
			{
                //
                int currentStepIndex = GetCurrentStepIndex();
                //
                if (currentStepIndex == PROPERTIES_PAGE_INDEX)
                {
                    // Values are saved before going back; the name is cleared when the user left
                    // it unchanged, so a new one can be offered later.
                    WriteDataToDefinition();
                    //
                    CxCreateConnectionWizardPage1 page = GetCurrentStepControl() as CxCreateConnectionWizardPage1;
                    if (page != null && !page.IsConnectionNameChanged)
                        Definition["ConnectionName"] = null;
                }
                //
                return true;
			}
            //
            return false;
        }

        protected override bool DoBeforeFinish()
        {
            //
            bool res = base.DoBeforeFinish();
            //
            string cName = (string)Definition["ConnectionName"];
            //
            if ((m_OldConnectionName == null) || (m_OldConnectionName == "") || (m_OldConnectionName.ToUpper() != cName.ToUpper()))
            {
                if (res)
                {
                    res = CxRepositoryConnectionDefinitionList.Get(cName) == null;
                    if (!res)
                    {
                        CxConnectionManagerDialog.ShowUniqueValidationError();
                    }
                }
            }
            //
            return res;
        }

		#endregion

		#region Without designer customized code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxCreateConnectionWizard));
            this.pnBottom.SuspendLayout();
			this.pnMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// btPrevious
			// 
			this.btPrevious.Visible = true;
			// 
			// pnBottom
			// 
			this.pnBottom.Visible = true;
			// 
			// pnMain
			// 
			this.pnMain.Visible = true;
			// 
			// btOk
			// 
			this.btOk.Visible = true;
			// 
			// btCancel
			// 
			this.btCancel.Visible = true;
			// 
			// CxCreateConnectionWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(466, 295);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                           this.pnMain,
                                                                           this.pnBottom});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "CxCreateConnectionWizard";
			this.Text = "Create new connection";
			this.pnBottom.ResumeLayout(false);
			this.pnMain.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
