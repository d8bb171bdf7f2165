// Stand-in for the OLE DB service components' data-link dialog (MSDASC.DataLinks).
using System;
using System.Windows.Forms;
using ADODB;

namespace MSDASC
{
	/// <summary>
	/// Shows the data-link dialog over the window hWnd and hands back the connection string
	/// the user put together.
	/// </summary>
	public class DataLinksClass
	{
		private int m_hWnd;

		/// <summary>
		/// The owner window's handle, 0 for none.
		/// </summary>
		public int hWnd
		{
			get { return m_hWnd; }
			set { m_hWnd = value; }
		}

		/// <summary>
		/// Lets the user make a new connection string; returns a Connection holding it, or null
		/// when the user cancels.
		/// </summary>
		public object PromptNew()
		{
			string connectionString = Prompt("");
			if (connectionString == null)
				return null;
			Connection connection = new Connection();
			connection.ConnectionString = connectionString;
			return connection;
		}

		/// <summary>
		/// Lets the user edit the Connection's string; false when the user cancels, and then the
		/// Connection is left as it was.
		/// </summary>
		public bool PromptEdit(ref object connection)
		{
			Connection adoConnection = (Connection)connection;
			string connectionString = Prompt(adoConnection.ConnectionString);
			if (connectionString == null)
				return false;
			adoConnection.ConnectionString = connectionString;
			return true;
		}

		private string Prompt(string connectionString)
		{
			using (DataLinkForm form = new DataLinkForm(connectionString))
			{
				IWin32Window owner = Control.FromHandle(new IntPtr(m_hWnd));
				return form.ShowDialog(owner) == DialogResult.OK ? form.ConnectionString : null;
			}
		}
	}
}
