/*
 * Base controller for a dialog: it keeps the dialog passed to its constructor and exposes it
 * through Dialog. Its virtual hooks do nothing or pass their input through, so a subclass
 * overrides only the ones it needs: the title and caption come back unchanged, no field is
 * mandatory, and no icon is supplied.
 */
using System.Windows.Forms;
using DalvoTra.Repository;
using System.Drawing;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Summary description for CxAbstractDialogController.
	/// </summary>
	public class CxAbstractDialogController
	{
		//=====================================================================
		protected CxAbstractDialog m_Dialog;

		//=====================================================================
		public CxAbstractDialogController(CxAbstractDialog dialog)
		{
			// The reference is stored as given, with no null check, and is readable only through
			// Dialog.
			m_Dialog = dialog;
		}

		//=====================================================================
		public virtual void Dispose()
		{
		}

		//=====================================================================
		public virtual void InitControls()
		{
		}

		//=====================================================================
		public virtual void InitControl(Control control)
		{
		}

		//=====================================================================
		public virtual void DoBeforeEdit()
		{
		}

		//=====================================================================
		public virtual void DoAfterEdit()
		{
		}

		//=====================================================================
		public virtual string GetFormTitle(string currentTitle)
		{
			// By default the dialog keeps whatever title it already has.
			return currentTitle;
		}

		//=====================================================================
		public virtual bool IsMandatory(string fieldName)
		{
			// By default no field is mandatory, whatever name is asked about.
			return false;
		}

		//=====================================================================
		public virtual string GetControlCaption(Control control, string fieldName,
			string currentCaption)
		{
			// The control and field name are ignored here, so every caption stays as it is.
			return currentCaption;
		}

		//=====================================================================
		public virtual Image GetFormIcon()
		{
			// A null result means the controller supplies no icon.
			return null;
		}

		//=====================================================================
		public CxAbstractDialog Dialog
		{
			get
			{
				return m_Dialog;
			}
		}
	}
}
