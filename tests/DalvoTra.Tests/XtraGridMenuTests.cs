using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DalvoTra.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

namespace DalvoTra.Tests
{
	public class XtraGridMenuTests
	{
		private const int WM_RBUTTONDOWN = 0x0204;
		private const int MK_RBUTTON = 0x0002;

		[Fact]
		public void ColumnMenuSortsTheGridByTheRightClickedColumn()
		{
			using (Form form = new Form())
			{
				GridControl grid = new GridControl();
				GridView view = new GridView();
				GridColumn count = new GridColumn();
				GridColumn name = new GridColumn();
				count.FieldName = "Count";
				name.FieldName = "Name";
				view.Columns.AddRange(new GridColumn[] { count, name });
				grid.MainView = view;
				count.VisibleIndex = 0;
				name.VisibleIndex = 1;
				grid.Dock = DockStyle.Fill;
				form.Controls.Add(grid);
				DataTable table = new DataTable();
				table.Columns.Add("Count", typeof(int));
				table.Columns.Add("Name", typeof(string));
				table.Rows.Add(1, "b");
				table.Rows.Add(2, "c");
				table.Rows.Add(3, "a");
				grid.DataSource = table;
				XtraGridMenus menus = new XtraGridMenus();
				form.Show();
				menus.GridControl = grid;
				Application.DoEvents();

				// The right button goes down on the Name column's header.
				Point header = Point.Empty;
				for (int x = 0; x < grid.Width && header.IsEmpty; x++)
					if (view.CalcHitInfo(new Point(x, 8)).Column == name)
						header = new Point(x + 8, 8);
				Control under = grid.GetChildAtPoint(header) ?? grid;
				CxImports.SendMessage(under.Handle, WM_RBUTTONDOWN, (uint)MK_RBUTTON, (uint)(header.Y << 16 | header.X));

				PopupMenu columnMenu = (PopupMenu)typeof(XtraGridMenus).GetField("xCMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menus);
				ContextMenuStrip shown = (ContextMenuStrip)typeof(PopupMenu).GetProperty("Strip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(columnMenu, null);
				Assert.True(shown.Visible);
				shown.Items[0].PerformClick();

				Assert.Equal(ColumnSortOrder.Ascending, name.SortOrder);
				Assert.Equal("3", view.GetRowCellDisplayText(0, count));
				Assert.Equal("2", view.GetRowCellDisplayText(2, count));
			}
		}
	}
}
