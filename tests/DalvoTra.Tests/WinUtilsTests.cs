using System.Windows.Forms;
using DalvoTra.Utils;
using Xunit;

namespace DalvoTra.Tests
{
	public class WinUtilsTests
	{
		private const int WM_TEST = 0x0400 + 77;

		private class CountingForm : Form
		{
			public int Received;

			protected override void WndProc(ref Message m)
			{
				if (m.Msg == WM_TEST)
					Received++;
				base.WndProc(ref m);
			}
		}

		private static void Pump()
		{
			for (int i = 0; i < 20; i++)
				Application.DoEvents();
		}

		[Fact]
		public void PostedMessageArrivesAtItsWindowOnceAndLater()
		{
			using (CountingForm form = new CountingForm())
			{
				CxImports.MSG pending;
				Assert.True(CxImports.PostMessage(form.Handle, WM_TEST, 0, 0));
				Assert.Equal(0, form.Received);
				Assert.True(CxImports.PeekMessage(out pending, form.Handle, WM_TEST, WM_TEST, 0));
				Pump();
				Assert.Equal(1, form.Received);
				Assert.False(CxImports.PeekMessage(out pending, form.Handle, WM_TEST, WM_TEST, 0));
			}
		}
	}
}
