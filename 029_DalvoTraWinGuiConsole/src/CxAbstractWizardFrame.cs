/*
 * Base page for a wizard hosted inside a CxAbstractWizard: the frame itself only sets its size and
 * holds empty virtual hooks that subclasses override to react to page selection, showing,
 * validation, activation, stepping back and unloading. GetWizard finds the hosting wizard by
 * walking the control tree.
 */
namespace DalvoTra.WinGuiConsole {
	public class CxAbstractWizardFrame	: DalvoTra.WinGuiConsole.PrileRexFrame {
		private System.ComponentModel.IContainer components = null;

		public CxAbstractWizardFrame () {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent ();
		}

		protected override void Dispose (bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose ();
				}
			}
			base.Dispose (disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent () {
			this.Name = "CxAbstractWizardFrame";
			this.Size = new System.Drawing.Size (466, 196);
			this.Load += new System.EventHandler (this.CxAbstractWizardFrame_Load);
		}

		#endregion

		private void CxAbstractWizardFrame_Load (object sender, System.EventArgs e) {

		}

		/// <summary>
		/// Returns a new plain CxAbstractWizardFrame; subclasses override this to hand back a new
		/// instance of their own page type.
		/// </summary>
		public virtual CxAbstractWizardFrame Instance () {
			return new CxAbstractWizardFrame ();
		}

		public virtual void DoAfterSelect (bool next) {
		}

		public virtual void DoAfterShow (bool next) {
		}

		public virtual void DoValidatePage () {
		}

		/// <summary>
		/// Climbs Parent links until it reaches a CxAbstractWizard; returns null when the frame
		/// sits in no wizard.
		/// </summary>
		protected CxAbstractWizard GetWizard () {
			System.Windows.Forms.Control parent = this.Parent;
			while (parent != null && !(parent is CxAbstractWizard))
				parent = parent.Parent;
			return parent as CxAbstractWizard;
		}

		public virtual void DoOnFormActivated () {
		}

		public virtual void DoBeforePrevious () {
		}

		public virtual void DoBeforeUnload () {
		}

	}
}
