// Stand-in for the OLE DB service components' data-link dialog (MSDASC): the dialog window.
using System;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;

namespace MSDASC
{
	/// <summary>
	/// "Data Link Properties": one row a part of the connection string (name and value).
	/// Rows can be edited, added and deleted; a row with an empty name or value is left out.
	/// </summary>
	public class DataLinkForm : Form
	{
		private DataGridView m_Grid = new DataGridView();

		public DataLinkForm(string connectionString)
		{
			Text = "Data Link Properties";
			ClientSize = new Size(440, 300);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;

			m_Grid.Columns.Add("Name", "Name");
			m_Grid.Columns.Add("Value", "Value");
			m_Grid.Columns[0].Width = 150;
			m_Grid.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			m_Grid.SetBounds(8, 8, 424, 248);
			m_Grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			if (!builder.ContainsKey("Provider"))
				m_Grid.Rows.Add("Provider", "");
			foreach (string key in builder.Keys)
				m_Grid.Rows.Add(key, builder[key]);

			Button btOK = new Button();
			btOK.Text = "OK";
			btOK.DialogResult = DialogResult.OK;
			btOK.SetBounds(276, 266, 75, 24);
			Button btCancel = new Button();
			btCancel.Text = "Cancel";
			btCancel.DialogResult = DialogResult.Cancel;
			btCancel.SetBounds(357, 266, 75, 24);
			btOK.Anchor = btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Controls.AddRange(new Control[] { m_Grid, btOK, btCancel });
			AcceptButton = btOK;
			CancelButton = btCancel;
		}

		/// <summary>
		/// The connection string made of the rows.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				m_Grid.EndEdit();
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				foreach (DataGridViewRow row in m_Grid.Rows)
				{
					string name = Convert.ToString(row.Cells[0].Value).Trim();
					string value = Convert.ToString(row.Cells[1].Value);
					if (name != "" && value != "")
						builder[name] = value;
				}
				return builder.ConnectionString;
			}
		}
	}
}
