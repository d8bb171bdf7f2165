/*
 * Tests of window-message helpers and of modal dialogs. For a dialog, OnDialogShown arms a
 * WinForms timer before the blocking call. A modal dialog runs its own message loop, so the timer
 * still ticks, finds the dialog and drives it through Find.
 */
using System;
using System.Windows.Forms;
using DalvoTra.WinUtils;
using Xunit;

namespace DalvoTra.Tests
{
	public class WinUtilsTests
	{
		/// <summary>
		/// WM_USER (0x0400) plus an offset, which places it in the range Windows leaves to private
		/// window messages.
		/// </summary>
		private const int WM_TEST = 0x0400 + 77;

		private class CountingForm : Form
		{
			/// <summary>
			/// Counts WM_TEST messages and passes every message on to the base form.
			/// </summary>
			public int Received;

			protected override void WndProc(ref Message m)
			{
				if (m.Msg == WM_TEST)
					Received++;
				base.WndProc(ref m);
			}
		}

		/// <summary>
		/// Runs act on the modal dialog once it shows.
		/// </summary>
		internal static void OnDialogShown(Action<Form> act)
		{
			// A WinForms timer ticks on the UI thread's message loop, so it can touch the dialog
			// directly.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
					if (form.Modal && form.Visible && !form.InvokeRequired)
					{
						// The timer is disposed before the action runs, so the action runs once.
						timer.Dispose();
						act(form);
						return;
					}
			};
			timer.Start();
		}

		internal static Control Find(Control parent, Type type, string text)
		{
			// A depth-first search in which each control is checked before its children. A null
			// text matches any text, and the first match or null is returned.
			foreach (Control control in parent.Controls)
			{
				if (type.IsInstanceOfType(control) && (text == null || control.Text == text))
					return control;
				Control found = Find(control, type, text);
				if (found != null)
					return found;
			}
			return null;
		}

		[Fact]
		public void MessagePostedTwiceAsUniqueArrivesAtItsWindowOnceAndLater()
		{
			using (CountingForm form = new CountingForm())
			{
				CxWinUtils.PostUniqueMessage(form.Handle, WM_TEST);
				CxWinUtils.PostUniqueMessage(form.Handle, WM_TEST);
				// Posted messages wait in the queue until the loop is pumped.
				Assert.Equal(0, form.Received);
				Assert.True(CxWinUtils.GetIsMessageInQueue(form.Handle, WM_TEST));
				for (int i = 0; i < 20; i++)
					Application.DoEvents();
				// Two posts arrived as one, so the second post added nothing while the first was
				// still queued.
				Assert.Equal(1, form.Received);
				Assert.False(CxWinUtils.GetIsMessageInQueue(form.Handle, WM_TEST));
			}
		}

		[Fact]
		public void MessageDialogReturnsThePressedButton()
		{
			// The action must be armed before the call, because MessageBox blocks until the dialog
			// closes.
			OnDialogShown(delegate(Form dialog) { ((Button)Find(dialog, typeof(Button), "No")).PerformClick(); });
			Assert.Equal(DialogResult.No, CxMessageDialog.MessageBox("Save the changes?", "Close", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question));
		}

		[Fact]
		public void InputBoxReturnsWhatWasTyped()
		{
			OnDialogShown(delegate(Form dialog)
			{
				Find(dialog, typeof(TextBox), null).Text = " Orders 2 ";
				((Button)Find(dialog, typeof(Button), "OK")).PerformClick();
			});
			string value = "Orders";
			// True means OK was pressed; the typed text comes back without its surrounding spaces.
			Assert.True(CxWinUtils.InputBox("Rename", "New name:", ref value, true));
			Assert.Equal("Orders 2", value);
		}
	}
}
