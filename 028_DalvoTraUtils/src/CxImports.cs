using System;
using System.Runtime.InteropServices;

namespace DalvoTra.Utils
{
	/// <summary>
	/// Window functions of the Windows API.
	/// </summary>
	public class CxImports
	{
		public const int EM_GETLINECOUNT = 0x00BA;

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

		[DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int msg, uint wParam, uint lParam);

		[DllImport("user32.dll")]
		public static extern bool PostMessage(IntPtr hWnd, int msg, uint wParam, uint lParam);

		[DllImport("user32.dll")]
		public static extern bool PeekMessage(out MSG msg, IntPtr hWnd, int filterMin, int filterMax, uint removeMsg);

		[DllImport("user32.dll")]
		public static extern bool InvalidateRect(IntPtr hWnd, int rect, int erase);

		public static int GetNumberOfProcessors()
		{
			return Environment.ProcessorCount;
		}
	}
}
