using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using DalvoTra.Utils;
using DalvoTra.WinUtils;

namespace DalvoTra.WinGuiConsole
{
    /// <summary>
    /// Base class for any wizard dialog.
    /// </summary>
    public class CxAbstractWizard : CxAbstractDialog
	{
		#region Wizard Step class
		///<summary>
		/// Represents internal wizard step object.
		///</summary>
		protected class CxWizardStep
		{
			#region Private fields

			/// <summary>
			/// Immutable description of one step; null text fields mean LoadStep leaves the
			/// matching label or title as it was.
			/// </summary>
			private string m_WizardCaption;
			private string m_StepCaption;
			private string m_StepDescription;
			private DxStepCallPoint m_StepCallPoint;

			#endregion

			#region Constructor

			/// <summary>
			/// Any of the three texts may be null; the call point may also be null, in which case
			/// no external function runs for the step.
			/// </summary>
			public CxWizardStep(string wizardCaption, string stepCaption, string stepDescription, DxStepCallPoint stepCallPoint)
			{
				m_WizardCaption = wizardCaption;
				m_StepCaption = stepCaption;
				m_StepDescription = stepDescription;
				m_StepCallPoint = stepCallPoint;
			}

			#endregion

			#region Properties

			/// <summary>
			/// Title of wizard dialog (if null then wizard caption is not changed)
			/// </summary>
			public string WizardCaption
			{
				get { return m_WizardCaption; }
			}
			/// <summary>
			/// Caption of step (if null then step caption is not changed)
			/// </summary>
			public string StepCaption
			{
				get { return m_StepCaption; }
			}
			/// <summary>
			/// Description of step (if null then step description is not changed)
			/// </summary>
			public string StepDescription
			{
				get { return m_StepDescription; }
			}
			/// <summary>
			/// Call point while this step loaded
			/// </summary>
			public DxStepCallPoint StepCallPoint
			{
				get { return m_StepCallPoint; }
			}
			#endregion			
		}
		#endregion

		#region Public constants

		/// <summary>
		/// Identifies windows message for executing wizard's commands
		/// </summary>
		public const int WM_WIZARD_COMMAND = 1238;
		/// <summary>
		/// Step caption identification. Means that text must be invisible.
		/// </summary>
		public const string HIDDEN_STEP_CAPTION = "none";

        #endregion

        #region Designer component objects

        protected System.Windows.Forms.Panel pnHeader;
		protected System.Windows.Forms.GroupBox gbBottomLine;
		protected System.Windows.Forms.GroupBox gbTopLine;
		protected System.Windows.Forms.Button btPrevious;
		protected System.Windows.Forms.Label lbStepCaption;
		protected System.Windows.Forms.Label lbStepDescription;
        protected System.Windows.Forms.ImageList ilStepImages;
		protected System.Windows.Forms.Panel pnControl;
        protected System.Windows.Forms.Button btTemp;
        protected System.Windows.Forms.Button btFinish;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        #endregion

        #region Protected attributes and properties

        /// <summary>
		/// Determines whether dialog is closed by escape key (form cancels automatically)
		/// </summary>
		private bool m_CloseOnEscape = true;
		/// <summary>
		/// Determines whether dialog cancels automatically
		/// </summary>
		protected bool CloseOnEscape
		{
			get { return m_CloseOnEscape; }
			set { m_CloseOnEscape = value; }
		}
		#endregion

		#region Private field members
		
		/// <summary>
		/// Collection of wizard steps
		/// </summary>
		private ArrayList m_StepsList = new ArrayList();
        /// <summary>
        /// Index of current step
        /// </summary>
        private int m_CurrentStepIndex;
		/// <summary>
		/// Current wizard control
		/// </summary>
		private CxAbstractWizardFrame m_CurrentControl;

		#endregion

		#region Private designer variables
        
		/// <summary>
		/// Saved bounds of the step description label
		/// </summary>
		System.Drawing.Rectangle m_StepDescBounds = System.Drawing.Rectangle.Empty;

		#endregion

		#region Constructors and destructors

		/// <summary>
		/// Notify messages are enabled only outside the designer, so posted wizard commands reach
		/// OnNotifyMessage only at run time.
		/// </summary>
		public CxAbstractWizard()
		{
			//
			// Required for Windows Form Designer support
			//
            InitializeComponent();

			if (!CxWinUtils.IsDesignerMode)
			{
				SetStyle( ControlStyles.EnableNotifyMessage, true);
			}
		}

		#endregion
		
		#region Properties

		/// <summary>
		/// mechanism for cancel wizard
		/// </summary>
		private bool m_Cancel = false;
		/// <summary>
		/// mechanism for cancel wizard
		/// </summary>
		protected bool Cancel
		{
			get { return m_Cancel; }
			// Setting true closes the dialog at once through CancelWizard; setting false only
			// clears the flag.
			set
			{
				m_Cancel = value;
				if (m_Cancel)
				{
					CancelWizard();
				}
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Edit wizard context
		/// </summary>
		/// <returns>'False' - if Definition is invalid or operation has been cancelled</returns>
		public override bool Edit()
		{
			//Save stepdescription bounds
			m_StepDescBounds = lbStepDescription.Bounds;
			//Init
			InitWizard();
			//
			DoBeforeEdit();
            // The update is begun before Start and is applied or cancelled below by the final
            // Success value, even when an exception was raised.
            BeginUpdate();
            //
			try
			{
                // Start may set Cancel through a step call point, in which case the dialog is
                // never shown.
                Start();
                //
				if (!Cancel)
				{
					// ShowDialog requires the form to be hidden, so a form already made visible is
					// hidden first.
					if(Visible)
						Visible = false;

					ShowDialog();
				}
				//
				DoAfterEdit();
				//
				if (!Success)
					DoCancelActions();
			}
			catch (Exception ex)
			{
				// The exception is reported, not rethrown, and the edit is treated as failed.
				Success = false;
                Application.OnThreadException(ex);
            }
            //
            if (!Success)
                CancelUpdate();
            else
                ApplyUpdate();
			//
			return Success;
		}

        /// <summary>
        /// Sets title of previous button.
        /// </summary>
        /// <param name="stepIndex">Current step index</param>
        /// <returns>Title of button</returns>
        protected virtual string GetPreviousButtonText(int stepIndex)
        {
            return "<< Previous";
        }

        /// <summary>
        /// Sets title of next button.
        /// </summary>
        /// <param name="stepIndex">Current step index</param>
        /// <returns>Title of button</returns>
        protected virtual string GetNextButtonText(int stepIndex)
        {
            return "Next >>";
        }

        /// <summary>
        /// Sets title for finish button.
        /// </summary>
        /// <param name="stepIndex">Current step index</param>
        /// <returns>Title of button</returns>
        protected virtual string GetFinishButtonText(int stepIndex)
        {
            return "Finish";
        }

        /// <summary>
        /// Sets title for cancel button.
        /// </summary>
        /// <param name="stepIndex">Current step index</param>
        /// <returns>Title of button</returns>
        protected virtual string GetCancelButtonText(int stepIndex)
        {
            return "Cancel";
        }

        /// <summary>
        /// Sets accessibility of previous button.
        /// </summary>
        /// <param name="stepIndex">Current step index</param>
        /// <returns>True if previous button must be enabled, False if button must be disabled</returns>
        protected virtual bool IsPreviousButtonEnabled(int stepIndex)
        {
            // Enabled only while there is a step on the back stack, so the first step shown can
            // never go back.
            return m_PreviousStepIndexes.Count > 0;
        }

        /// <summary>
        /// Sets visibility of previous button
        /// </summary>
        /// <param name="stepIndex">Current step index</param>
        /// <returns>True if previous button must be visibled</returns>
        protected virtual bool IsPreviousButtonVisible(int stepIndex)
        {
            return true;
        }

        /// <summary>
        /// Sets accessibility of next button.
        /// By default: button is disabled on the last page when finish button is visible. 
        /// </summary>
        /// <param name="stepIndex">Current step index</param>
        /// <returns>True - button is enabled, False - button is disabled</returns>
        protected virtual bool IsNextButtonEnabled(int stepIndex)
        {
            // Next stays enabled unless this is the last step and a separate Finish button is
            // shown.
            return !IsFinishButtonVisible(stepIndex) || !IsLastStep(stepIndex);
        }

        /// <summary>
        /// Sets visibility of next button
        /// </summary>
        /// <param name="stepIndex">Current step index</param>
        /// <returns>True if next button must be visible, False if button must be hidden</returns>
        protected virtual bool IsNextButtonVisible(int stepIndex)
        {
            return true;
        }

        protected virtual bool IsCancelButtonEnabled(int stepIndex)
        {
            return true;
        }

        protected virtual bool IsCancelButtonVisible(int stepIndex)
        {
            return true;
        }

        /// <summary>
        /// Sets accessibility of finish button.
        /// By default: disabled.
        /// </summary>
        /// <param name="stepIndex">Current step index</param>
        /// <returns> True - button is enabled, False - button is disabled. </returns>
        protected virtual bool IsFinishButtonEnabled(int stepIndex)
        {
            return false;
        }

        /// <summary>
        /// Sets visibility of finish button.
        /// By default: hidden.
        /// </summary>
        /// <param name="stepIndex">Current step index</param>
        /// <returns>True - button is visible, False - button is hiden</returns>
        protected virtual bool IsFinishButtonVisible(int stepIndex)
        {
            return false;
        }

        /// <summary>
        /// Returns first page index.
        /// By default: 0.
        /// </summary>
        /// <returns>
        ///Returns first page index. Default value is 0
        ///</returns>
        protected virtual int GetFirstStepIndex()
        {
            return 0;
        }

        /// <summary>
        /// Returns next step index.
        /// By default: simple increment of currentStepIndex.
        /// </summary>
        /// <param name="currentStepIndex">Current step index</param>
        protected virtual int GetNextStepIndex(int currentStepIndex)
        {
            // On the last step the same index is returned, so Next never moves past the end of the
            // list.
            return IsLastStep(currentStepIndex) ? currentStepIndex : ++currentStepIndex;
        }

        /// <summary>
        /// Indetifies whether stepIndex references to last page or not.
        /// By default: true, if page's index has max value.
        /// </summary>
        /// <param name="currentStepIndex">Current step index</param>
        /// <returns>true - last step, false - not last step</returns>
        protected virtual bool IsLastStep(int currentStepIndex)
        {
            // With an empty step list, Count - 1 is -1, so every index counts as the last step.
            return currentStepIndex >= m_StepsList.Count - 1;
        }

        /// <summary>
        /// Is called when wizard is loading page's control. 
        /// By default an instance of the class named as the wizard class plus "Page" and the step index
        /// is created from the wizard's assembly.
        /// If attempt is unsucceed then CxAbstractWizardFrame instance is created.
        /// </summary>
        /// <param name="nextStepIndex">Step index of page</param>
        /// <returns>Object of AbstractWizardFrame type, standart: inherited from AbstractWizardFrame</returns>
        protected virtual CxAbstractWizardFrame GetStepControl(int nextStepIndex)
        {
            // Looks up a type named after the wizard plus "Page" and the index, e.g. "Ns.MyWizard"
            // and step 2 give "Ns.MyWizard.Page2"; a missing type yields a plain empty frame.
            CxAbstractWizardFrame res = GetType().Assembly.CreateInstance(GetType().FullName + "Page" + nextStepIndex.ToString()) as CxAbstractWizardFrame;
            return (res == null ? new CxAbstractWizardFrame() : res);
        }

        protected virtual void DoBeforeStepChange(bool IsNext)
        {
            // Nothing by default
        }

        /// <summary>
        /// Is called before moving to the previous step
        /// </summary>
        protected virtual bool DoBeforePrevious()
		{
            return true;
        }

        protected virtual void DoAfterPrevious()
        {
        }

        protected virtual void DoOnPreviousButtonClick()
		{
			Previous();
		}

        /// <summary>
        /// Validates current page
        /// </summary>
        protected virtual void ValidateCurrentPage()
        {
            GetCurrentStepControl().DoValidatePage();
        }

        protected virtual bool DoBeforeNext(int nextStepIndex)
        {
            // Order matters: the page validates first, then the data is written to the definition
            // and the whole definition is validated. Validation methods are expected to throw to
            // stop the step change, since this always returns true.
            ValidateCurrentPage();
			//
			ValidateControls();
			//
			DoBeforeWriteActions();
			//
			//Save all from particular page
			//
			WriteDataToDefinition();

            DoAfterWriteActions();
	
			//CSDefinition Definition Validation Call point (validation via papams)
			ValidateDefinition();

			return true;
		}

        protected virtual void DoAfterNext(int nextStepIndex)
        {
        }

        protected virtual void DoOnNextButtonClick()
		{
			Next();
		}

        /// <summary>
		/// Event handler for pressing 'Finish' button
		/// </summary>
		protected virtual void DoOnFinishButtonClick()
		{
			if (DoBeforeFinish())
			{
				DoOnFinish();
				DoAfterFinish();
			}
		}

        protected virtual bool DoBeforeFinish()
        {
            ValidateCurrentPage();
			//
			ValidateControls();
			//
			DoBeforeWriteActions();
			//
			//Save all from particular page
			//
			WriteDataToDefinition();

            DoAfterWriteActions();

			//CSDefinition Definition Validation Call point (validation via papams)
			ValidateDefinition();
			return true;
        }

        protected virtual void DoOnFinish()
		{
			// Success must be set before Close so Edit applies the update instead of cancelling
			// it.
			Success=true;
			DialogResult = DialogResult.OK;
			Close();
        }

        protected virtual void DoAfterFinish()
        {
        }

        protected virtual bool DoBeforeStart()
        {
            return true;
        }

		/// <summary>
		/// Virtial method is called when OK button has been clicked.
		/// By default is called:
		/// Next() - if stepIndex has diffrent index)
		/// DoOnFinishButtonClick() - if stepIndex has max index)
		/// </summary>
		protected override void DoOnOkButtonClick()
		{
			// Enter on a middle step moves next; on the last step it finishes only when the OK
			// button itself acts as Finish, because a visible Finish button handles that instead.
			if (!IsLastStep(GetCurrentStepIndex()))
			{
				DoOnNextButtonClick();
			}
			else if (!btFinish.Visible) 
			{
				DoOnFinishButtonClick();
			}
		}

        /// <summary>
        /// Dtermines whether header of the wizard is visible or not at the step.
        /// </summary>
        /// <param name="stepIndex">Step index to check</param>
        /// <returns>This function returns false when step index is 0, else returns true.</returns>
        protected virtual bool IsHeaderVisible(int stepIndex)
		{
			return stepIndex != 0;
		}

		/// <summary>
		/// Set Step Caption, Take into account HIDDENT_STEP_CAPTION as argument.
		/// If text equals to HIDDENT_STEP_CAPTION string constant,
		/// Step Caption won't appear.
		/// </summary>
		/// <param name="text">Step Caption text</param>
		public void SetStepCaption( string text)
		{
			if (text == HIDDEN_STEP_CAPTION)
			{
				// The gap between the caption and description labels; a negative gap is treated as
				// 0 when growing the description.
				int base_rect_width = lbStepDescription.Left - lbStepCaption.Left;
				int base_rect_height = lbStepDescription.Top - lbStepCaption.Top;

				// With the caption hidden, the description takes its place and grows by the freed
				// gap, e.g. from (56,32) size 400x16 to (24,8) size 432x40.
				lbStepDescription.Location = new Point(lbStepCaption.Left, lbStepCaption.Top);
				lbStepDescription.Size = new Size(lbStepDescription.Width + (base_rect_width > 0 ? base_rect_width : 0), lbStepDescription.Height + (base_rect_height > 0 ? base_rect_height : 0));
			}
			else
			{
				// Restores the bounds saved in Edit, undoing any earlier hidden-caption layout.
				lbStepDescription.Bounds = m_StepDescBounds;
			}
			
			lbStepCaption.Text = text;
		}

		/// <summary>
		/// Set Step Description
		/// </summary>
		/// <param name="text">Step descriprion text</param>
		public void SetStepDescription(string text)
		{
			lbStepDescription.Text = text;
		}

		/// <summary>
		/// Sets cursor before update control. Used to change cursor when
		/// wizard dialog goes to perform update control task.
		/// </summary>
		/// <param name="stepIndex">Step index to set cursor for</param>
		/// <returns>Returns cursor object for specific wizard step</returns>
		protected virtual Cursor GetCursorBeforeStepLoad(int stepIndex)
		{
			return Cursors.WaitCursor;
		}

		/// <summary>
		/// Sets cursor after update control. Used to change cursor when
		/// wizard dialog goes to perform update control task.
		/// </summary>
		/// <param name="stepIndex">Step index to set cursor for</param>
		/// <returns>Returns cursor object for specific wizard step</returns>
		protected virtual Cursor GetCursorAfterStepLoad(int stepIndex)
		{
			return Cursors.Default;
		}

		#endregion

		#region Private methods		

		/// <summary>
		/// Disable all buttons and reset button.TabStop
		/// propertie to true
		/// </summary>
		private void DisableButtons()
		{
			// btTemp is a zero-sized button that takes tab stops while all real buttons are
			// disabled; SetButtons turns this off again.
			btTemp.TabStop = true;
			btOk.Enabled = false;
			btCancel.Enabled = false;
            btPrevious.Enabled = false;
			btFinish.Enabled = false;            
		}

        #region Set Buttons

        /// <summary>
        /// Initializes visibility and accessibility of buttons.
        /// </summary>
        /// <param name="stepIndex">Step index to state buttons at</param>
		protected void SetButtons(int stepIndex)
		{   //Buttons
            // Visibility is set first, and enabled state is then set only for visible buttons;
            // hidden buttons keep their earlier state.
            btPrevious.Visible = IsPreviousButtonVisible(stepIndex);
            btOk.Visible = IsNextButtonVisible(stepIndex);
			btCancel.Visible = IsCancelButtonVisible(stepIndex);
			btFinish.Visible = IsFinishButtonVisible(stepIndex);
            //enabled
            if (IsPreviousButtonVisible(stepIndex))
                btPrevious.Enabled = IsPreviousButtonEnabled(stepIndex);
            if (IsNextButtonVisible(stepIndex))
                btOk.Enabled = IsNextButtonEnabled(stepIndex);
			if (IsCancelButtonVisible(stepIndex))
				btCancel.Enabled = IsCancelButtonEnabled(stepIndex);
			if (IsFinishButtonVisible(stepIndex))
				btFinish.Enabled = IsFinishButtonEnabled(stepIndex);
			// Enter goes to Finish only on the last step with a visible Finish button; otherwise
			// OK handles it.
			if (IsLastStep(stepIndex) && IsFinishButtonVisible(stepIndex))
                AcceptButton = btFinish;
			else 
                AcceptButton = btOk;
			btTemp.TabStop = false;
		}
		#endregion

		#region Virtual methods

		/// <summary>
		/// Virual initialization of the dialog.
		/// Here the wizard is initialized.
		/// </summary>
		virtual protected void InitWizard()
		{
			//Initialize the steps in this procedure.
		}
		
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
        #endregion

        #region Overloaded methods

        protected override void FixVsNetBugs()
        {
            base.FixVsNetBugs();
            //
            if (pnBottom.Dock == DockStyle.Bottom)
            {
                // Buttons are laid out right to left from a 5 pixel margin: Cancel, then Finish,
                // then OK with a 10 pixel gap, and Previous just left of whatever was placed last.
                int roffset = pnBottom.Width - 5;
                if (btCancel.Visible)
                {
                    roffset -= btCancel.Width + 5;
                    btCancel.Left = roffset;
                }
                if (btFinish.Visible)
                {
                    roffset -= btFinish.Width + 5;
                    btFinish.Left = roffset;
                }
                if (btOk.Visible)
                {
                    roffset -= btOk.Width + 10;
                    btOk.Left = roffset;
                }

                btPrevious.Left = roffset - btPrevious.Width;
            }
        }
        #endregion

		#region Old Code
        #region Process Steps
        /// <summary>
		/// This procedure loads the step <B>stepIndex</B> onto the pnControlFrame panel
		/// </summary>
		/// <param name="stepIndex"></param>
		protected void LoadStep(int stepIndex)
		{	
			// A null step here throws below, so stepIndex must be inside the step list.
			CxWizardStep step = GetStepAt(stepIndex);
            //
            pnHeader.Visible = IsHeaderVisible(stepIndex);
			gbTopLine.Visible = IsHeaderVisible(stepIndex);
			//
			if (step.WizardCaption != null)
				Text = step.WizardCaption;
			if (step.StepCaption != null)
				SetStepCaption(step.StepCaption);
			if (step.StepDescription != null)
				lbStepDescription.Text = step.StepDescription;

			//
			if (m_CurrentControl != null)
			{
				// The old page is notified and disposed before the new one is created, so only one
				// page control is alive at a time.
				m_CurrentControl.DoBeforeUnload();
				m_CurrentControl.Enabled = false;
				m_CurrentControl.Dispose();
			}
			//
			CxAbstractWizardFrame control = GetStepControl(stepIndex);
            // GetStepControl overrides may return null; the previous, already disposed control
            // then stays current.
            if (control != null)
            {
                m_CurrentControl = control;
                m_CurrentControl.Dock = DockStyle.Fill;
                m_CurrentControl.AddToParent(pnControl);
            }
            //
			btPrevious.Text = GetPreviousButtonText(stepIndex);
			// Without a separate Finish button the OK button shows the finish text on the last
			// step.
			btOk.Text = IsLastStep(stepIndex) && !IsFinishButtonVisible(stepIndex) ? GetFinishButtonText(stepIndex) : GetNextButtonText(stepIndex); 
			btFinish.Text = GetFinishButtonText(stepIndex);
			btCancel.Text = GetCancelButtonText(stepIndex);
			//Init controls on the particular page
			InitControls();
            //
            ReadDataFromDefinition();
            //
            DoAfterLoadStep(stepIndex);
		}

        protected virtual void DoAfterLoadStep(int stepIndex)
        {
        }

		/// <summary>
		/// Calls the external function of the step <B>stepIndex</B>
		/// </summary>
		/// <param name="stepIndex">Step index to load external function for</param>
		protected void LoadStepExternalFunction(int stepIndex)
		{	
			CxWizardStep step = GetStepAt(stepIndex);
			//
			if (step.StepCallPoint != null)
				Cancel = !step.StepCallPoint(Definition);
		}
		#endregion
		#region Get/Set Wizard states

		/// <summary>
		/// Returns step with <B>stepIndex</B> index.
		/// </summary>
		/// <param name="stepIndex">Index of step</param>
		/// <returns>Instance CxWizardStep corresponding to <B>stepIndex</B> or null if there is no step at <B>stepIndex</B></returns>
		protected CxWizardStep GetStepAt(int stepIndex)
		{
            return (stepIndex >= 0 && stepIndex < m_StepsList.Count) ? (CxWizardStep)m_StepsList[stepIndex] : null; 
		}


		/// <summary>
		/// Дать индекс предыдущего шага
		/// </summary>
		/// <returns></returns>
		protected int GetPreviousStepIndex()
		{
			// Returns 0 when the back stack is empty.
			return m_PreviousStepIndexes.Count > 0 ? (int)m_PreviousStepIndexes.Peek() : 0;
		}

		/// <summary>
		/// Дать индекс текущего шага
		/// </summary>
		/// <returns></returns>
		protected int GetCurrentStepIndex()
		{
			return m_CurrentStepIndex;
		}
        #region Manage previous stack steps
        protected Stack m_PreviousStepIndexes = new Stack();
		#endregion
		#endregion

		#region Step Steppers
		
		protected void AddStep(string wizardCaption, string stepCaption, string stepDescription, DxStepCallPoint stepCallPoint)
		{
			m_StepsList.Add(new CxWizardStep(wizardCaption, stepCaption, stepDescription, stepCallPoint));
		}
		
		/// <summary>
		/// This Procedure loads the next step, relative to the current one.
		/// 
		/// Если в DoBeforeNext возвращает False - не производит переход. Остается на текущей странице
		/// </summary>
		/// <returns>True - переход удался, переход не был прерван, False - - переход не удался по каким либо причинам</returns>
		protected bool Next()
		{
			int currentStepIndex = GetCurrentStepIndex();
			//
			bool res = true;
            //
            DoBeforeStepChange(true);
            //
			if (res = !IsLastStep(currentStepIndex))
			{
				int	nextStepIndex = GetNextStepIndex(currentStepIndex);
				//
				DisableButtons();
				//
				Cursor = GetCursorBeforeStepLoad(nextStepIndex);
				try
				{
					//У потомка DoBeforeNext запрашивает информацию со страницы (текущей), если введено недостаточно - возвращает False
					if (res = DoBeforeNext(nextStepIndex))
					{
						// Redraw is blocked while the page is swapped; the external function,
						// focus and DoAfterShow run after redraw resumes so the new page is on
						// screen.
						using (new PrileRexForm.CxBlockRedraw(pnControl))
						{
							LoadStep(nextStepIndex);
						
							// Pushes the old index before the current index moves, which is what
							// Previous pops.
							SetNextStepIndex(nextStepIndex);

							DoAfterNext(nextStepIndex);

							GetCurrentStepControl().DoAfterSelect(true);
						}
						LoadStepExternalFunction(nextStepIndex);
					
						GetCurrentStepControl().Focus();

                        GetCurrentStepControl().DoAfterShow(true);
                    }
					else
						nextStepIndex = currentStepIndex;
				}
				catch (Exception ex)
				{
					// On failure the buttons and cursor in the finally block are set for the step
					// that stays current.
					nextStepIndex = currentStepIndex;
					//rethrow - не делаем
                    Application.OnThreadException(new ExIncapsulatedException(ex.Message, ex));
                }
                finally
                {
                    Cursor = GetCursorAfterStepLoad(nextStepIndex);
                    SetButtons(nextStepIndex);
                }
            }

			return res;
		}

		/// <summary>
		/// This Procedure loads the previoius step, relative to the current one
		/// </summary>
		/// <returns>True - переход удался, False - не удался</returns>
		protected bool Previous()
		{
			bool res = true;
			//
			DoBeforeStepChange(false);
			//
			if (res = m_PreviousStepIndexes.Count > 0)
			{
				// The target is the top of the back stack, not the current index minus one, so
				// skipped steps are not revisited.
				int stepIndexFrom = GetPreviousStepIndex();
				Cursor = GetCursorBeforeStepLoad(stepIndexFrom);
				//
				DisableButtons();
				//
				try
				{
					if (res =  DoBeforePrevious())
					{
                        CxAbstractWizardFrame control = GetCurrentStepControl();
                        if (control != null)
                            control.DoBeforePrevious();

                        using (new PrileRexForm.CxBlockRedraw(pnControl))
						{
							LoadStep(stepIndexFrom);

							// The stack is popped only after the page has loaded; a throw in
							// LoadStep leaves the stack unchanged.
							SetPreviousStepIndex();

							DoAfterPrevious();

							GetCurrentStepControl().DoAfterSelect(false);
						}
                        LoadStepExternalFunction(stepIndexFrom);

                        GetCurrentStepControl().Focus();

                        GetCurrentStepControl().DoAfterShow(false);
					}
				}
				finally
				{
					Cursor = GetCursorAfterStepLoad(stepIndexFrom);
					//
					SetButtons(stepIndexFrom);
				}
			}
		
			return res;
		}

		/// <summary>
		/// Старт Мастера - создает PageFrame для первой страницы мастера и отображает его
		/// Если в DoBeforeStart возвращает False - не запускает мастер, 
		/// вход в мастер заблокирован. Для нормальной работы этого функционала целесообразно переопределить метод DoBeforeStart
		/// </summary>
		/// <returns>True - мастер запущен, False - нет</returns>
		protected bool Start()
		{
            bool res = true;
			//
            SetCurrentStepIndex(GetFirstStepIndex());
            //
            if (res = DoBeforeStart())
            {
				ChangeFormTitle();
                //
                ChangeFormIcon();
                //
				if (m_StepsList.Count > 0)
				{
                    using (new PrileRexForm.CxBlockRedraw(pnControl))
					{
						LoadStep(GetFirstStepIndex());

						SetButtons(GetFirstStepIndex());

						// The first step is handled as if reached by Next, so DoAfterNext runs for
						// it too; nothing is pushed on the back stack.
						DoAfterNext(GetFirstStepIndex());

						GetCurrentStepControl().DoAfterSelect(true);
					}

					LoadStepExternalFunction(GetFirstStepIndex());
					
					GetCurrentStepControl().Focus();

                    GetCurrentStepControl().DoAfterShow(true);
                }
            }
            //
			return res;
		}
		#endregion

		/// <summary>
		/// Close Wizard and sets Cansel dialog result code needed for function Edit()
		/// </summary>

		protected void CancelWizard()
		{
			// Close with a Cancel result, so Edit reports failure unless Success was already set.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Дать текущий контрол для текущего индекса страниц
		/// Контролы мастера - USER контролы содержат PageFrame
		/// </summary>
		/// <returns></returns>
		protected CxAbstractWizardFrame GetCurrentStepControl()
		{
			return m_CurrentControl;
		}

        protected override void DoBeforeShow()
        {
            base.DoBeforeShow();
            //
            if (GetCurrentStepControl() != null)
                GetCurrentStepControl().DoOnFormActivated();
        }
        #endregion

		#region Step Navigation support

		/// <summary>
		/// Remove previous step for navigation
		/// </summary>
		protected void SkipPreviousStep()
		{
			// Throws if the back stack is empty. Removing the top entry makes Previous jump one
			// step further back.
			m_PreviousStepIndexes.Pop();
		}
		#endregion

		#region Step manage private functions

		/// <summary>
		/// This function sets m_CurrentStepIndex to <B>currentStepIndex</B>
		/// </summary>
		private void SetCurrentStepIndex(int currentStepIndex)
		{
			m_CurrentStepIndex = currentStepIndex;
		}

		/// <summary>
		/// This function manages the previous steps and sets m_CurrentStepIndex to <B>currentStepIndex</B>
		/// </summary>
        private void SetNextStepIndex(int currentStepIndex)
        {
            m_PreviousStepIndexes.Push(GetCurrentStepIndex());
            //
            SetCurrentStepIndex(currentStepIndex);
        }

		/// <summary>
		/// This function manages the previous steps and sets m_CurrentStepIndex
		/// to the last one previously set by <B>SetNextStepIndex(int currentStepIndex)</B>
		/// </summary>
		private void SetPreviousStepIndex()
		{
            SetCurrentStepIndex(GetPreviousStepIndex());
            //
			m_PreviousStepIndexes.Pop();
		}
		#endregion
		#region CommandEvents
        /// <summary>
        /// Реализация команд мастера со стандартными клавишами
        /// </summary>
        /// <param name="cmd">Команда мастера</param>
        public void PerformCommand(NxWizardCommand cmd)
        {
            switch (cmd)
            {
                case NxWizardCommand.Previous:
                    DoOnPreviousButtonClick();
                    break;
                case NxWizardCommand.Next:
                    DoOnOkButtonClick();
                    break;
                case NxWizardCommand.Finish:
                    DoOnFinishButtonClick();
                    break;
                case NxWizardCommand.Cancel:
                    // Close only, so Success stays unchanged and Edit then runs the cancel path.
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Post запроса комманды мастра в оконную подсистему
        /// </summary>
        /// <param name="cmd">Команда для выполнения</param>
        public void PostCommand(NxWizardCommand cmd)
        {
            // Posted rather than performed directly, so the command runs later from the message
            // queue, after the current handler returns.
            CxImports.PostMessage(Handle, WM_WIZARD_COMMAND, (uint)(int)cmd, 0);
        }
        #endregion
        #region Message handlers

        /// <summary>
        /// переопределен для внутреннего поиска WM_NOTIFY сообщений
        /// </summary>
        /// <param name="m">Структура сообщения</param>
        protected override void OnNotifyMessage(Message m)
        {
            base.OnNotifyMessage(m);
            //
            switch (m.Msg)
            {
                case WM_WIZARD_COMMAND:
                    PerformCommand((NxWizardCommand)m.WParam.ToInt32());
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Override method. 
        /// </summary>
        /// <returns>Returns current step control</returns>
        protected override Control GetHelpContextControl()
        {
            CxAbstractWizardFrame frame = GetCurrentStepControl();
            if (frame != null)
                return frame;
            //
            return base.GetHelpContextControl();
        }
        /// <summary>
        /// Override to set focus into current step control during calling help topic.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void HelpButtonClick(object sender, EventArgs e)
        {
            // The focused control is saved so that focus returns to it after help is shown for the
            // current page.
            Control clef = PrileRexForm.ActiveFocusedControl;

            CxAbstractWizardFrame wFrame = GetCurrentStepControl();
            if (wFrame != null)
                wFrame.Focus();

            base.HelpButtonClick(sender, e);

            if (clef !=  null)
                clef.Focus();
        }

		#region Nested type: DxStepCallPoint
		protected delegate bool DxStepCallPoint(IxDefinition definition);
		#endregion

        #region Без использования компоновщика исходного текста

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnHeader = new System.Windows.Forms.Panel();
            this.lbStepDescription = new System.Windows.Forms.Label();
            this.lbStepCaption = new System.Windows.Forms.Label();
            this.pnControl = new System.Windows.Forms.Panel();
            this.gbTopLine = new System.Windows.Forms.GroupBox();
            this.gbBottomLine = new System.Windows.Forms.GroupBox();
            this.btPrevious = new System.Windows.Forms.Button();
            this.ilStepImages = new System.Windows.Forms.ImageList(this.components);
            this.btTemp = new System.Windows.Forms.Button();
            this.btFinish = new System.Windows.Forms.Button();
            this.pnBottom.SuspendLayout();
            this.pnMain.SuspendLayout();
            this.pnHeader.SuspendLayout();
            this.pnControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnBottom
            // 
            this.pnBottom.Controls.Add(this.btFinish);
            this.pnBottom.Controls.Add(this.btTemp);
            this.pnBottom.Controls.Add(this.btPrevious);
            this.pnBottom.Location = new System.Drawing.Point(0, 256);
            this.pnBottom.Size = new System.Drawing.Size(466, 39);
            this.pnBottom.Visible = true;
            // 
            // pnMain
            // 
            this.pnMain.Controls.Add(this.pnControl);
            this.pnMain.Controls.Add(this.pnHeader);
            this.pnMain.Size = new System.Drawing.Size(466, 256);
            this.pnMain.Visible = true;
            // 
            // btOk
            // 
            this.btOk.Location = new System.Drawing.Point(2064, 8);
            this.btOk.Visible = true;
            // 
            // btCancel
            // 
            this.btCancel.Location = new System.Drawing.Point(2144, 8);
            this.btCancel.Visible = true;
            // 
            // pnHeader
            // 
            this.pnHeader.BackColor = System.Drawing.Color.White;
            this.pnHeader.Controls.Add(this.lbStepDescription);
            this.pnHeader.Controls.Add(this.lbStepCaption);
            this.pnHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnHeader.Name = "pnHeader";
            this.pnHeader.Size = new System.Drawing.Size(466, 60);
            this.pnHeader.TabIndex = 0;
            // 
            // lbStepDescription
            // 
            this.lbStepDescription.Location = new System.Drawing.Point(56, 32);
            this.lbStepDescription.Name = "lbStepDescription";
            this.lbStepDescription.Size = new System.Drawing.Size(400, 16);
            this.lbStepDescription.TabIndex = 1;
            this.lbStepDescription.Text = "Step Description";
            // 
            // lbStepCaption
            // 
            this.lbStepCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbStepCaption.Location = new System.Drawing.Point(24, 8);
            this.lbStepCaption.Name = "lbStepCaption";
            this.lbStepCaption.Size = new System.Drawing.Size(432, 16);
            this.lbStepCaption.TabIndex = 0;
            this.lbStepCaption.Text = "Step Caption";
            // 
            // pnControl
            // 
            this.pnControl.BackColor = System.Drawing.SystemColors.Control;
            this.pnControl.Controls.Add(this.gbTopLine);
            this.pnControl.Controls.Add(this.gbBottomLine);
            this.pnControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnControl.Location = new System.Drawing.Point(0, 60);
            this.pnControl.Name = "pnControl";
            this.pnControl.Size = new System.Drawing.Size(466, 196);
            this.pnControl.TabIndex = 1;
            // 
            // gbTopLine
            // 
            this.gbTopLine.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbTopLine.Name = "gbTopLine";
            this.gbTopLine.Size = new System.Drawing.Size(466, 2);
            this.gbTopLine.TabIndex = 1;
            this.gbTopLine.TabStop = false;
            this.gbTopLine.Text = "groupBox1";
            // 
            // gbBottomLine
            // 
            this.gbBottomLine.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gbBottomLine.Location = new System.Drawing.Point(0, 194);
            this.gbBottomLine.Name = "gbBottomLine";
            this.gbBottomLine.Size = new System.Drawing.Size(466, 2);
            this.gbBottomLine.TabIndex = 0;
            this.gbBottomLine.TabStop = false;
            // 
            // btPrevious
            // 
            this.btPrevious.Location = new System.Drawing.Point(292, 8);
            this.btPrevious.Name = "btPrevious";
            this.btPrevious.TabIndex = 2;
            this.btPrevious.Text = "<< Previous";
            this.btPrevious.Click += new System.EventHandler(this.btPrevious_Click);
            // 
            // ilStepImages
            // 
            this.ilStepImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.ilStepImages.ImageSize = new System.Drawing.Size(16, 16);
            this.ilStepImages.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // btTemp
            // 
            this.btTemp.Location = new System.Drawing.Point(8, 4);
            this.btTemp.Name = "btTemp";
            this.btTemp.Size = new System.Drawing.Size(0, 0);
            this.btTemp.TabIndex = 3;
            this.btTemp.TabStop = false;
            this.btTemp.Text = "button1";
            // 
            // btFinish
            // 
            this.btFinish.Location = new System.Drawing.Point(376, 8);
            this.btFinish.Name = "btFinish";
            this.btFinish.TabIndex = 4;
            this.btFinish.Text = "Finish";
            this.btFinish.Click += new System.EventHandler(this.btFinish_Click);
            // 
            // CxAbstractWizard
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = null;
            this.ClientSize = new System.Drawing.Size(466, 295);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                        this.pnMain,
                                                                        this.pnBottom});
            this.KeyPreview = true;
            this.Name = "CxAbstractWizard";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CxAbstractWizard_KeyDown);
            this.Load += new System.EventHandler(this.CxAbstractWizard_Load);
            this.pnBottom.ResumeLayout(false);
            this.pnMain.ResumeLayout(false);
            this.pnHeader.ResumeLayout(false);
            this.pnControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private void CxAbstractWizard_Load(object sender, System.EventArgs e)
        {
            if (CxWinUtils.IsDesignerMode)
                return;
		}

		private void btPrevious_Click(object sender, System.EventArgs e)
		{
			DoOnPreviousButtonClick();
		}

		private void CxAbstractWizard_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Escape cancels through the Cancel property, which closes the dialog at once;
			// CancelButton is null so this is the only Escape path.
			if (e.KeyCode == Keys.Escape && CloseOnEscape)
			{
				Cancel = true;
			}
		}

		private void btFinish_Click(object sender, System.EventArgs e)
		{
			DoOnFinishButtonClick();
		}
        #endregion
    }
}
