/*
 * Base form that turns the Load, Closing and Closed events into overridable hooks, walks the
 * nested control tree, and offers static helpers that read and write a control's value as a
 * string. A nested disposable shows the wait cursor for the span of a using block and restores the
 * earlier cursor on dispose. A static counter shared by every instance switches that cursor change
 * off while it is above zero.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Security.Principal;
using System.Windows.Forms;
using DalvoTra.Utils;
using Microsoft.Win32;

namespace DalvoTra.ScriptInstaller
{
	public class PrileRexForm : Form
	{
		private System.ComponentModel.Container components = null;

		#region Class CxWaitCursor
		public class CxWaitCursor : IDisposable
		{	
			private Cursor m_Cursor;
			private static Cursor m_CurrentCursor;
			/// <summary>
			/// Shared by all CxWaitCursor instances, so IncDisable and DecDisable calls nest;
			/// DecDisable never lets it fall below zero.
			/// </summary>
			protected static int m_DisableCount = 0;

			public static void IncDisable()
			{
				m_DisableCount++;
			}

			public static void DecDisable()
			{
				if (m_DisableCount > 0)
					m_DisableCount--;
			}

			/// <summary>
			/// Gets the current cursor being displayed by the application.
			/// Sets the new cursor to be displayed by the application.
			/// </summary>
			public static Cursor CurrentCursor
			{
				get {return m_CurrentCursor;}
				set
				{
					// A null value is ignored, leaving both the shown cursor and the stored one
					// unchanged.
					if (value != null)
					{
						Cursor.Current = value;
						m_CurrentCursor = value;
					}
				} 
			}
				
			public CxWaitCursor()
			{
				if (m_DisableCount == 0)
				{
					// The cursor shown before this instance is saved so Dispose can put it back.
					m_Cursor = Cursor.Current; CurrentCursor = Cursors.WaitCursor;
				}
			}

			#region IDisposable Members

			public virtual void Dispose()
			{
				// The counter is read again here, when Dispose runs, rather than the value it had
				// at construction.
				if (m_DisableCount == 0)	
					CurrentCursor = m_Cursor;
			}
		}

			#endregion
		#endregion

		public PrileRexForm()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Name = "PrileRexForm";
			this.Text = "PrileRexForm";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PrileRexForm_Closing);
			this.Load += new System.EventHandler(this.PrileRexForm_Load);
			this.Closed += new System.EventHandler(this.PrileRexForm_Closed);

		}

		protected virtual void FixVsNetBugs()
		{
		}

		protected virtual void FormLoad()
		{

		}
		protected virtual bool FormCanClose()
		{
			return true;
		}

		protected virtual void FormIsClosed()
		{
		}

		/// <summary>
		/// Each read builds a fresh list.
		/// </summary>
		public IList AllControls { get{return this.GetAllControls();} }
			
		protected virtual IList GetAllControls()
		{
			ArrayList ResultList = new ArrayList();
			this.ListAllControls(this, ResultList);
			return ResultList;

		}

		public virtual void ListAllControls(Control parent, IList list)
		{
			// Depth-first: each control is added before its own children, so a panel comes ahead
			// of the text boxes inside it.
			foreach (Control control in parent.Controls)
			{
				list.Add(control);
				this.ListAllControls(control, list);
			}
		}


		public static string GetControlValue(Control control)
		{
			if (control is CheckBox)
			{
				// An indeterminate check box counts as unchecked and yields "False".
				bool IsChecked = (((CheckBox)control).CheckState == CheckState.Checked) ? true : false;
				return IsChecked.ToString();
			}
			else if (control is RadioButton)
			{
				bool IsChecked = ((RadioButton)control).Checked;
				return IsChecked.ToString();
			}
			else
				return CxUtils.TrimSpace(control.Text);
		}

		public static void SetControlValue(Control control, string value)
		{
			if (control is CheckBox)
				((CheckBox)control).CheckState = (CxUtils.ParseBool(value)) ? CheckState.Checked : CheckState.Unchecked;
			else if (control is RadioButton)
				((RadioButton)control).Checked = CxUtils.ParseBool(value);
			else if ((control is ComboBox) && ((ComboBox)control).DropDownStyle == ComboBoxStyle.DropDownList)
			{
				ComboBox comboBox = (ComboBox)control;
				object foundObject = FindComboBoxItemByString(comboBox, value);

				if (foundObject != null)
					comboBox.SelectedItem = foundObject;
				else
					comboBox.SelectedIndex = -1;
			}
			else
				control.Text = CxUtils.Nvl(value, "");		
		}

		public static object FindComboBoxItemByString(ComboBox comboBox, string name)
		{
			// Returns the first item whose ToString exactly equals name; null items are skipped,
			// and null is returned when nothing matches.
			foreach (object obj in comboBox.Items)
				if (obj != null && obj.ToString() == name)
					return obj;
			return null;
		}


		public static string TrimPrefix(string controlName)
		{
			// Drops the first two characters, so "edServer" gives "Server" and "lb_Password" gives
			// "_Password"; names of two characters or fewer come back unchanged.
			if (controlName.Length > 2)
				return controlName.Substring(2);
			else
				return controlName;
		}

		private void PrileRexForm_Load(object sender, EventArgs e)
		{
			// FixVsNetBugs always runs before FormLoad on each Load event.
			this.FixVsNetBugs();
			this.FormLoad();
		}

		private void PrileRexForm_Closing(object sender, CancelEventArgs e)
		{
			// Closing is cancelled whenever FormCanClose returns false.
			e.Cancel = !FormCanClose();	
		}

		private void PrileRexForm_Closed(object sender, EventArgs e)
		{
			this.FormIsClosed();
		}
	}

}
