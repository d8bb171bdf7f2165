using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using DalvoTra.Utils;


namespace DalvoTra.ScriptInstaller
{
	/// <summary>
	/// Base class for any setup frame derived class must inherit this.
	/// </summary>
	public class PrileRexSetupFrame : UserControl
	{
		/// <summary>
		/// Declare protected variables in such manner, in order to avoid name duplicates 
		/// with all classes derived from PrileRexForm 
		/// </summary>
		protected CxPage m_Page = null;
		/// <summary>
		/// Declare protected variables in such manner, in order to avoid name duplicates 
		/// with all classes derived from PrileRexForm 
		/// </summary>
		protected PrileRexSetupDialog m_SetupDialog = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PrileRexSetupFrame()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "PrileRexSetupFrame";
			this.Load += new System.EventHandler(this.PrileRexSetupFrame_Load);
		}
		#endregion

		/// <summary>
		/// Is called after the page is changed either PrevPage or NextPage click
		/// (i.e. the very next action after PrevPage/NextPage click).
		/// Similar to asp.net OnValidate event.
		/// Do nothing in the base class.
		/// </summary>
		public virtual void ValidatePage()
		{
		}

		/// <summary>
		/// Perform operations on frame loading.
		/// In the base class, get all control values from the storage
		/// </summary>
		protected virtual void FrameLoad()
		{
			// Controls are filled from the current variables when the frame loads, so variables
			// must be set before the frame is shown.
			InitControls();
		}


		/// <summary>
		/// This method lists all controls of the form, which should be included in 
		/// reading/saving form data from/to the storage
		/// </summary>
		/// <returns></returns>
		protected virtual IList GetAllControls()
		{
			ArrayList controlsList = new ArrayList();
			Form form = this.FindForm();
			// Only a PrileRexForm host knows how to list controls; on any other form, or before the
			// frame is parented, the list is empty and nothing is bound.
			if (form != null && form is PrileRexForm)
			{
				((PrileRexForm)form).ListAllControls(this, controlsList);
			}
			return controlsList;
		}

		/// <summary>
		/// This property returns all collected controls containing variables to save/restore
		/// from the storage.  Never call GetAllControls directly, use this property instead.
		/// </summary>
		public IList AllControls
		{
			// A fresh list is built on each access, so controls added after loading are included
			// the next time it is read.
			get { return GetAllControls(); }
		}


		/// <summary>
		/// Find a variable name associated with the given control.
		/// Returns null if no variable is found.
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		public string FindVarNameForControl(Control c)
		{
			if (c != null)
			{
				string[] varNames = CxSetup.Variables.AllKeys;
				string ctrlName = c.Name;
				// Lookup order matters: an exact name match wins, then the name without its
				// prefix, then the page control map.
				int varIndex = Array.IndexOf(varNames, ctrlName);
				if (varIndex < 0)
				{
					// Lets a control be named with a type prefix and still bind to the unprefixed
					// variable name.
					varIndex = Array.IndexOf(varNames, PrileRexForm.TrimPrefix(ctrlName)); 
				}
				if (varIndex < 0 && Page != null)
				{
					// Find variable name for ctrlName using map information
					string varName = Page.ControlMap[ctrlName];
					// A map entry naming a variable that does not exist still leaves the control
					// unbound.
					if (varName.NotEmpty())
					{
						varIndex = Array.IndexOf(varNames, varName); 
					}
				}
				if (varIndex >= 0)
				{
					return varNames[varIndex];
				}
			}
			return null;
		}


		/// <summary>
		/// Read all control values from storage and fill
		/// </summary>
		protected virtual void InitControls()
		{
			string varName;
			foreach (Control c in AllControls)
			{
				varName = FindVarNameForControl(c);
				// Controls with no matching variable are left untouched; they never create new
				// variables.
				if (varName.NotEmpty())
				{
					PrileRexForm.SetControlValue(c, CxSetup.Variables[varName]);
				}
			}
		}


		/// <summary>
		/// This method saves all control values to the storage.
		/// </summary>
		public virtual void ApplyChanges()
		{
			string varName;
			foreach (Control c in AllControls)
			{
				varName = FindVarNameForControl(c);
				if (varName.NotEmpty())
				{
					// Only existing variables are written, so ApplyChanges cannot add names that
					// SaveStorableVariables would skip anyway.
					CxSetup.Variables[varName] = PrileRexForm.GetControlValue(c);
				}
			}
		}

		/// <summary>
		/// This method is called when the setup dialog needs to know
		/// whether the cancel button must be enabled or disabled
		/// prior to showing the frame
		/// </summary>
		/// <returns></returns>
		public virtual bool GetIsCancelButtonEnabled()
		{
			return true;
		}

        /// <summary>
        /// This method is called when the setup dialog needs to know
        /// whether the previous button must be enabled or disabled
        /// prior to showing the frame
        /// </summary>
        /// <returns></returns>
        public virtual bool GetIsPrevButtonEnabled()
		{
			return true;
		}
	
		/// <summary>
		/// This method is called when the setup dialog needs to know
		/// whether the next button must be enabled or disabled
		/// prior to showing the frame
		/// </summary>
		/// <returns></returns>
		public virtual bool GetIsNextButtonEnabled()
		{
			return true;
		}

		/// <summary>
		/// This method is called when the setup dialog needs to know
		/// if the current frame may be closed (and the other frame - shown)
		/// </summary>
		/// <returns></returns>
		public virtual bool FrameCanClose()
		{
			return true;
		}

		/// <summary>
		/// This method is called after the frame is shown in the setup dialog.
		/// Do nothing in the base class
		/// </summary>
		public virtual void DoAfterShow()
		{
		}


		/// <summary>
		/// Page property.  Contains the link to the parent setup page for the frame. 
		/// </summary>
		public CxPage Page
		{
			get { return m_Page; }
			set { m_Page = value; }
		}
		

		/// <summary>
		/// SetupDialog property.  Contains the link to the parent setup dialog of the frame. 
		/// </summary>
		public PrileRexSetupDialog SetupDialog
		{
			get { return m_SetupDialog; }
			set
			{
				m_SetupDialog = value;
			}
		}

		/// <summary>
		/// Move to the Prev page
		/// </summary>
		public void LoadPrevPage()
		{
			// Navigation requests are silently dropped while the frame is not attached to a setup
			// dialog.
			if (SetupDialog != null)
			{
				SetupDialog.PostPrevPageMessage();
			}
		}

		/// <summary>
		/// Move to the Next page
		/// </summary>
		public void LoadNextPage()
		{
			if (SetupDialog != null)
			{
				SetupDialog.PostNextPageMessage();
			}
		}
		#region Event handlers


		/// <summary>
		/// The Load event fires once when the control is first shown, so FrameLoad does not re-read
		/// variables on later visits unless a subclass calls it.
		/// </summary>
		private void PrileRexSetupFrame_Load(object sender, System.EventArgs e)
		{
			FrameLoad();
		}

		#endregion
	}
}
