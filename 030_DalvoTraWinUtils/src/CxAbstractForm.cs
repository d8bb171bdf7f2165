/*
 * Base form that tracks open forms in a static stack shared by every subclass: loading pushes the
 * form unless it is already on top, and closing pops it only when it is on top. When the
 * application is reactivated, the form on top of the stack is brought forward. None of this runs
 * in designer mode.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

namespace DalvoTra.WinUtils
{
	public class CxAbstractForm : System.Windows.Forms.Form
	{
		protected static Stack m_FormStack = new Stack();
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CxAbstractForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Without this style OnNotifyMessage is never called, so reactivating the application
			// would not restore the top form.
			if( !CxWinUtils.IsDesignerMode )
				this.SetStyle( ControlStyles.EnableNotifyMessage, true );
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Name = "CxAbstractForm";
			this.Text = "CxAbstractForm";
			this.Load += new System.EventHandler(this.CxAbstractForm_Load);
			this.Closed += new System.EventHandler(this.CxAbstractForm_Closed);

		}
		#endregion

		protected void AddToFormStack()
		{
			if( TopForm != this )
				m_FormStack.Push( this );
		}

		protected void RemoveFromFormStack()
		{
			// A form closed while another form sits above it stays in the stack.
			if( TopForm == this )
				m_FormStack.Pop( );
		}

		public static CxAbstractForm TopForm
		{
			get
			{
				if( m_FormStack.Count > 0 )
				{
					object obj = m_FormStack.Peek();
					// An entry that is not a CxAbstractForm makes TopForm return null.
					if( obj is CxAbstractForm )
						return (CxAbstractForm)obj;
				}
				return null;
			}
		}

		public static void UpdateTopForm()
		{
			CxWinUtils.UpdateForm( TopForm );
		}

		protected override void OnNotifyMessage(Message m)
		{
			base.OnNotifyMessage (m);
			switch (m.Msg)
			{
				case 0x001C : // WM_ACTIVATEAPP 
					// A nonzero wParam means the application is being activated rather than
					// deactivated.
					if( m.WParam.ToInt32() != 0 )
						if( TopForm != null )
							TopForm.Activate();
					break;
			}

		}

		private void CxAbstractForm_Load(object sender, System.EventArgs e)
		{
			if( !CxWinUtils.IsDesignerMode )
				this.AddToFormStack();
		}

		private void CxAbstractForm_Closed(object sender, System.EventArgs e)
		{
			if( !CxWinUtils.IsDesignerMode )
				this.RemoveFromFormStack();
		}
	}
}
