using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DalvoTra.Utils
{
	/// <summary>
	/// Window functions of the Windows API, done in managed code: a window handle stands for
	/// the control that owns it, and a message is handed to that control's WndProc.
	/// </summary>
	public class CxImports
	{
		public const int EM_GETLINECOUNT = 0x00BA;
		private const int WM_SETREDRAW = 0x000B;
		private const uint PM_REMOVE = 1;

		[StructLayout(LayoutKind.Sequential)]
		public struct MSG
		{
			public IntPtr hwnd;
			public int message;
			public IntPtr wParam;
			public IntPtr lParam;
			public int time;
			public int pt_x;
			public int pt_y;
		}

		private delegate void DxWndProc(ref Message m);

		/// <summary>
		/// Posted messages not delivered yet, in the order they were posted.
		/// </summary>
		private static List<MSG> m_PostedMessages = new List<MSG>();
		private static MethodInfo m_WndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>
		/// Hands the message to the window's WndProc at once and returns its result. The line
		/// count of a text box and redraw on/off are answered by the control itself.
		/// </summary>
		public static int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			Control control = Control.FromHandle(hWnd);
			if (control == null)
				return 0;
			if (msg == EM_GETLINECOUNT && control is TextBoxBase)
			{
				TextBoxBase textBox = (TextBoxBase)control;
				return textBox.GetLineFromCharIndex(textBox.TextLength) + 1;
			}
			if (msg == WM_SETREDRAW)
			{
				if (wParam == IntPtr.Zero)
					control.SuspendLayout();
				else
					control.ResumeLayout();
				return 0;
			}
			Message m = Message.Create(hWnd, msg, wParam, lParam);
			((DxWndProc)Delegate.CreateDelegate(typeof(DxWndProc), control, m_WndProc))(ref m);
			return m.Result.ToInt32();
		}

		public static int SendMessage(IntPtr hWnd, int msg, uint wParam, uint lParam)
		{
			return SendMessage(hWnd, msg, new IntPtr(unchecked((int)wParam)), new IntPtr(unchecked((int)lParam)));
		}

		/// <summary>
		/// Queues the message: it reaches the window's WndProc later on the window's own thread,
		/// once, unless PeekMessage removes it first.
		/// </summary>
		public static bool PostMessage(IntPtr hWnd, int msg, uint wParam, uint lParam)
		{
			Control control = Control.FromHandle(hWnd);
			if (control == null)
				return false;
			MSG posted = new MSG();
			posted.hwnd = hWnd;
			posted.message = msg;
			posted.wParam = new IntPtr(unchecked((int)wParam));
			posted.lParam = new IntPtr(unchecked((int)lParam));
			posted.time = Environment.TickCount;
			lock (m_PostedMessages)
				m_PostedMessages.Add(posted);
			control.BeginInvoke(new MethodInvoker(delegate
			{
				lock (m_PostedMessages)
					if (!m_PostedMessages.Remove(posted))
						return;
				if (!control.IsDisposed)
					SendMessage(posted.hwnd, posted.message, posted.wParam, posted.lParam);
			}));
			return true;
		}

		/// <summary>
		/// Finds the first posted message still pending for the window (any window when hWnd is
		/// zero) within the message range (all when both bounds are 0); PM_REMOVE takes it out.
		/// </summary>
		public static bool PeekMessage(out MSG msg, IntPtr hWnd, int filterMin, int filterMax, uint removeMsg)
		{
			lock (m_PostedMessages)
				foreach (MSG posted in m_PostedMessages)
					if ((hWnd == IntPtr.Zero || posted.hwnd == hWnd) &&
						(filterMin == 0 && filterMax == 0 || posted.message >= filterMin && posted.message <= filterMax))
					{
						msg = posted;
						if ((removeMsg & PM_REMOVE) != 0)
							m_PostedMessages.Remove(posted);
						return true;
					}
			msg = new MSG();
			return false;
		}

		public static bool InvalidateRect(IntPtr hWnd, int rect, int erase)
		{
			Control control = Control.FromHandle(hWnd);
			if (control != null)
				control.Invalidate();
			return control != null;
		}

		public static int GetNumberOfProcessors()
		{
			return Environment.ProcessorCount;
		}
	}
}
