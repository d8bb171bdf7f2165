using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DalvoTra.Utils;
using DalvoTra.WinUtils;
using DevExpress.Utils;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Exception that will be shown in a dialog on its own. Dialog also displays
	/// a Button that can open the Dialog for allowing the user to correct its input.
	/// </summary>
	public class ExPlannedException : ExException
	{
		protected CxFixingDeedDelegate m_FixingDeed;
		/// <summary>
		/// Default caption for the fix button; it can be replaced through ButtonText.
		/// </summary>
		protected string m_ButtonText = "Fix...";

		public ExPlannedException(string message) 
			: base(message) {}

		public string Title
		{
			get {return GetTitle();}
		}

		/// <summary>
		/// Title reads through this virtual method so subclasses can change the dialog heading
		/// without a setter.
		/// </summary>
		protected virtual string GetTitle()
		{
			return "Error";
		}

		/// <summary>
		/// Empty by default; subclasses override it to react after the error, such as refocusing a
		/// control.
		/// </summary>
		public virtual void DoOnError() {}

		public CxFixingDeedDelegate FixingDeed
		{
			get {return m_FixingDeed;}
			set {m_FixingDeed = value;}
		}

		public string ButtonText
		{
			get {return m_ButtonText;}
			set {m_ButtonText = value;}
		}
	}

	public class ExValidationException : ExPlannedException
	{
		protected Control m_Control;

		public ExValidationException(string message, Control control) : base(message)
		{
			m_Control = control;
		}

		public ExValidationException(string message) : this(message, null) {}

		public Control Control
		{
			get {return m_Control;}
		}

		protected override string GetTitle()
		{
			return "Validation Error";
		}

		public override void DoOnError()
		{
			// Null when built with the message-only constructor, so focus is moved only when a
			// control was given.
			if (Control != null) CxWinUtils.SetFocus(Control);
		}
	}
}
