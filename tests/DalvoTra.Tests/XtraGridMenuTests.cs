using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DalvoTra.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Xunit;

namespace DalvoTra.Tests
{
	public class XtraGridMenuTests
	{
		private const int WM_RBUTTONDOWN = 0x0204;
		private const int MK_RBUTTON = 0x0002;
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_LBUTTONUP = 0x0202;
		private const int MK_LBUTTON = 0x0001;
		private const int WM_KEYDOWN = 0x0100;

		/// <summary>
		/// The control suite's grid of a count and a name, with a third row, given the menus.
		/// </summary>
		private static GridView ShowGrid(Form form, XtraGridMenus menus)
		{
			DataTable table = new DataTable();
			GridView view = ControlSuiteTests.CreateGrid(form, table);
			table.Rows.Add(3, "a");
			menus.GridControl = view.GridControl;
			Application.DoEvents();
			return view;
		}

		/// <summary>
		/// The right button goes down on the first point of the grid whose hit matches; gives the
		/// menu then open (xCMenu, the column menu, or xPMenu, the group panel's).
		/// </summary>
		private static ContextMenuStrip RightClick(XtraGridMenus menus, GridView view, Func<GridHitInfo, bool> match, string menu)
		{
			GridControl grid = view.GridControl;
			Point point = Point.Empty;
			for (int y = 2; y < grid.Height && point.IsEmpty; y += 2)
				for (int x = 2; x < grid.Width && point.IsEmpty; x += 2)
					if (match(view.CalcHitInfo(new Point(x, y))))
						point = new Point(x, y);
			Assert.False(point.IsEmpty);
			Control under = grid.GetChildAtPoint(point) ?? grid;
			point.Offset(-under.Left, -under.Top);
			CxImports.SendMessage(under.Handle, WM_RBUTTONDOWN, (uint)MK_RBUTTON, (uint)(point.Y << 16 | point.X));

			ContextMenuStrip shown = Strip((PopupMenu)typeof(XtraGridMenus).GetField(menu, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menus));
			Assert.True(shown.Visible);
			return shown;
		}

		/// <summary>The menu strip a popup menu shows.</summary>
		internal static ContextMenuStrip Strip(PopupMenu popup)
		{
			return (ContextMenuStrip)typeof(PopupMenu).GetProperty("Strip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(popup, null);
		}

		/// <summary>Groups the grid by Name from the column menu, then closes every group from the group panel's.</summary>
		private static void GroupByNameAndCloseAll(XtraGridMenus menus, GridView view)
		{
			Item(RightClick(menus, view, hit => hit.InColumn && hit.Column == view.Columns[1], "xCMenu"), "Group By This Field").PerformClick();
			Item(RightClick(menus, view, hit => hit.HitTest == GridHitTest.GroupPanel, "xPMenu"), "Full Collapse").PerformClick();
		}

		private static ToolStripItem Item(ContextMenuStrip menu, string caption)
		{
			return menu.Items.Cast<ToolStripItem>().Single(item => item.Text == caption);
		}

		[Fact]
		public void ColumnMenuSortsTheGridByTheRightClickedColumn()
		{
			using (Form form = new Form())
			{
				XtraGridMenus menus = new XtraGridMenus();
				GridView view = ShowGrid(form, menus);
				GridColumn count = view.Columns[0], name = view.Columns[1];

				Item(RightClick(menus, view, hit => hit.InColumn && hit.Column == name, "xCMenu"), "Sort Ascending").PerformClick();

				Assert.Equal(ColumnSortOrder.Ascending, name.SortOrder);
				Assert.Equal("3", view.GetRowCellDisplayText(0, count));
				Assert.Equal("2", view.GetRowCellDisplayText(2, count));
				DataGridView cells = (DataGridView)view.GridControl.Controls[0];
				Assert.Equal(SortOrder.Ascending, cells.Columns[1].HeaderCell.SortGlyphDirection);
				Assert.Equal(SortOrder.None, cells.Columns[0].HeaderCell.SortGlyphDirection);
			}
		}

		[Fact]
		public void ColumnMenuOpensOnTheHeadersCornerWithItsSortItemsDisabled()
		{
			using (Form form = new Form())
			{
				XtraGridMenus menus = new XtraGridMenus();
				GridView view = ShowGrid(form, menus);

				ContextMenuStrip shown = RightClick(menus, view, hit => hit.InColumnPanel, "xCMenu");
				Application.DoEvents();

				Assert.False(Item(shown, "Sort Ascending").Enabled);
				Assert.False(Item(shown, "Sort Descending").Enabled);
				Assert.True(form.Visible);
			}
		}

		/// <summary>
		/// UnGroup puts the column first among the cells, as the menu asks.
		/// </summary>
		[Fact]
		public void ColumnsGroupedAndThenUngroupedInTheGroupPanelAreBackAmongTheCells()
		{
			using (Form form = new Form())
			{
				XtraGridMenus menus = new XtraGridMenus();
				GridView view = ShowGrid(form, menus);
				GridColumn count = view.Columns[0], name = view.Columns[1];

				Item(RightClick(menus, view, hit => hit.InColumn && hit.Column == name, "xCMenu"), "Group By This Field").PerformClick();
				Item(RightClick(menus, view, hit => hit.InColumn && hit.Column == count, "xCMenu"), "Group By This Field").PerformClick();
				Assert.Equal(0, view.VisibleColumnCount);
				// The button of the first group row, which has no cell left, closes its group.
				DataGridView cells = (DataGridView)view.GridControl.Controls[0];
				Rectangle first = cells.GetRowDisplayRectangle(0, false);
				ControlSuiteTests.Press(cells, new Point(cells.RowHeadersWidth + 8, first.Y + first.Height / 2), WM_LBUTTONDOWN, WM_LBUTTONUP);
				Assert.Equal(7, view.RowCount);
				// Name's caption in the group panel, then the panel itself.
				Item(RightClick(menus, view, hit => hit.InGroupColumn && hit.Column == name, "xCMenu"), "UnGroup").PerformClick();
				Item(RightClick(menus, view, hit => hit.HitTest == GridHitTest.GroupPanel, "xPMenu"), "Clear Grouping").PerformClick();

				Assert.Equal(0, view.GroupedColumnCount);
				Assert.Equal(0, name.VisibleIndex);
				Assert.Equal(1, count.VisibleIndex);
			}
		}

		/// <summary>
		/// Grouped by a column of a repeated value, each value's rows follow a group row of their
		/// own; the data rows keep their handles.
		/// </summary>
		[Fact]
		public void GroupRowsHeadEachValueAndCollapseAndExpandFromTheGroupPanelMenu()
		{
			using (Form form = new Form())
			{
				XtraGridMenus menus = new XtraGridMenus();
				GridView view = ShowGrid(form, menus);
				((DataTable)view.GridControl.DataSource).Rows.Add(4, "one");
				Func<int[]> shown = () => Enumerable.Range(0, view.RowCount).Select(view.GetVisibleRowHandle).ToArray();

				Item(RightClick(menus, view, hit => hit.InColumn && hit.Column == view.Columns[1], "xCMenu"), "Group By This Field").PerformClick();
				Assert.Equal(new[] { -1, 0, -2, 1, 2, -3, 3 }, shown());
				Assert.Equal(new[] { "a", "one", "one", "two" }, Enumerable.Range(0, 4).Select(i => view.GetDataRow(i)["Name"]));
				Item(RightClick(menus, view, hit => hit.HitTest == GridHitTest.GroupPanel, "xPMenu"), "Full Collapse").PerformClick();
				Assert.Equal(new[] { -1, -2, -3 }, shown());
				Item(RightClick(menus, view, hit => hit.HitTest == GridHitTest.GroupPanel, "xPMenu"), "Full Expand").PerformClick();
				Assert.Equal(new[] { -1, 0, -2, 1, 2, -3, 3 }, shown());
			}
		}

		/// <summary>
		/// Grouped by the column of the current cell, all groups closed but the focused row's,
		/// Clear Grouping and then a sort lay all the rows out again and keep the focused row's
		/// record focused, its handle following it.
		/// </summary>
		[Fact]
		public void RowsLaidOutAgainBelowClosedGroupsAreAllShownAndKeepTheFocusedRecord()
		{
			using (Form form = new Form())
			{
				XtraGridMenus menus = new XtraGridMenus();
				GridView view = ShowGrid(form, menus);
				((DataTable)view.GridControl.DataSource).Rows.Add(4, "one");
				GridColumn name = view.Columns[1];
				DataGridView cells = (DataGridView)view.GridControl.Controls[0];
				cells.CurrentCell = cells[1, 0];
				List<int> focused = new List<int>();
				view.FocusedRowChanged += delegate { focused.Add(view.FocusedRowHandle); };

				GroupByNameAndCloseAll(menus, view);
				view.FocusedRowHandle = 3;
				Assert.Equal(new[] { -1, -2, -3, 3 }, Enumerable.Range(0, view.RowCount).Select(view.GetVisibleRowHandle));
				Item(RightClick(menus, view, hit => hit.HitTest == GridHitTest.GroupPanel, "xPMenu"), "Clear Grouping").PerformClick();
				Assert.Equal(4, view.RowCount);
				Assert.Equal(1, view.FocusedRowHandle);
				Item(RightClick(menus, view, hit => hit.InColumn && hit.Column == name, "xCMenu"), "Sort Descending").PerformClick();

				Assert.Equal(4, view.RowCount);
				Assert.Equal("two", view.GetDataRow(0)["Name"]);
				Assert.Equal(new[] { 3, 1, 0 }, focused.Skip(focused.IndexOf(3)));
			}
		}

		/// <summary>
		/// An editor open when the menu sorts the rows stores its value in the record it was
		/// opened on, and closes.
		/// </summary>
		[Fact]
		public void AnEditorOpenThroughASortStoresItsValueInItsOwnRecord()
		{
			using (Form form = new Form())
			{
				XtraGridMenus menus = new XtraGridMenus();
				GridView view = ShowGrid(form, menus);
				view.FocusedRowHandle = 2;
				view.ShowEditorByKey(new KeyEventArgs(Keys.F2));
				((TextEdit)view.ActiveEditor).Text = "9";

				Item(RightClick(menus, view, hit => hit.InColumn && hit.Column == view.Columns[1], "xCMenu"), "Sort Ascending").PerformClick();
				Application.DoEvents();

				Assert.Null(view.ActiveEditor);
				Assert.Equal(new object[] { 1, 2, 9 }, ((DataTable)view.GridControl.DataSource).Rows.Cast<DataRow>().Select(row => row["Count"]));
			}
		}

		/// <summary>
		/// Up and Down step over the rows of a closed group to the next row shown, and stay on the
		/// first and the last row shown.
		/// </summary>
		[Fact]
		public void UpAndDownStepOverClosedGroupsAndStopAtTheFirstAndLastRowShown()
		{
			using (Form form = new Form())
			{
				XtraGridMenus menus = new XtraGridMenus();
				GridView view = ShowGrid(form, menus);
				((DataTable)view.GridControl.DataSource).Rows.Add(4, "one");
				DataGridView cells = (DataGridView)view.GridControl.Controls[0];
				GroupByNameAndCloseAll(menus, view);
				view.FocusedRowHandle = 1;
				List<int> focused = new List<int>();

				foreach (Keys key in new[] { Keys.Up, Keys.Up, Keys.Up, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down })
				{
					CxImports.SendMessage(cells.Handle, WM_KEYDOWN, (uint)key, 0);
					focused.Add(view.FocusedRowHandle);
				}

				Assert.Equal(new[] { -2, -1, -1, -2, 1, 2, -3, -3 }, focused);
			}
		}

		/// <summary>
		/// Grouped again below closed groups, with the focus on the last row, the rows shown start
		/// at the top of the cells, though the rows of the closed groups would not fit there.
		/// </summary>
		[Fact]
		public void ARegroupingBelowClosedGroupsShowsItsFirstRowAtTheTop()
		{
			using (Form form = new Form())
			{
				XtraGridMenus menus = new XtraGridMenus();
				GridView view = ShowGrid(form, menus);
				for (int count = 4; count < 16; count++)
					((DataTable)view.GridControl.DataSource).Rows.Add(count, "one");
				DataGridView cells = (DataGridView)view.GridControl.Controls[0];
				GroupByNameAndCloseAll(menus, view);
				view.FocusedRowHandle = 14;

				Item(RightClick(menus, view, hit => hit.InColumn && hit.Column == view.Columns[0], "xCMenu"), "Group By This Field").PerformClick();
				Application.DoEvents();

				Assert.Equal(new[] { -1, -3, -17, -18, 14 }, Enumerable.Range(0, view.RowCount).Select(view.GetVisibleRowHandle));
				Assert.Equal(cells.ColumnHeadersHeight, cells.GetRowDisplayRectangle(0, false).Y);
			}
		}

		/// <summary>
		/// A column header dragged onto the column customization window is hidden and listed there.
		/// </summary>
		[Fact]
		public void ColumnDraggedOntoTheCustomizationWindowIsHidden()
		{
			using (Form form = new Form())
			{
				XtraGridMenus menus = new XtraGridMenus();
				GridView view = ShowGrid(form, menus);
				GridColumn count = view.Columns[0];
				Item(RightClick(menus, view, hit => hit.InColumn && hit.Column == count, "xCMenu"), "Runtime Column Customization").PerformClick();
				Form window = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Customization");
				DataGridView cells = (DataGridView)view.GridControl.Controls[0];
				Rectangle header = cells.GetCellDisplayRectangle(0, -1, false);
				Point drop = cells.PointToClient(new Point(window.Left + 20, window.Top + 40));

				CxImports.SendMessage(cells.Handle, WM_LBUTTONDOWN, MK_LBUTTON, (uint)((header.Y + 5) << 16 | (header.X + 5)));
				CxImports.SendMessage(cells.Handle, WM_LBUTTONUP, 0, (uint)((drop.Y & 0xFFFF) << 16 | (drop.X & 0xFFFF)));

				Assert.Equal(-1, count.VisibleIndex);
				Assert.Equal(new object[] { count }, ((ListBox)window.Controls[0]).Items.Cast<object>());
				window.Close();
			}
		}
	}
}
