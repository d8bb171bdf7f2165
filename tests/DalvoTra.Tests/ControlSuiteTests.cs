using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DalvoTra.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

namespace DalvoTra.Tests
{
	public class ControlSuiteTests
	{
		/// <summary>
		/// A grid on a shown form, bound to a table of a count and a name, the count column first.
		/// </summary>
		internal static GridView CreateGrid(Form form, DataTable table)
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
			table.Columns.Add("Count", typeof(int));
			table.Columns.Add("Name", typeof(string));
			table.Rows.Add(1, "one");
			table.Rows.Add(2, "two");
			grid.DataSource = table;
			form.Show();
			Application.DoEvents();
			return view;
		}

		/// <summary>Sends the mouse messages (a button's down, up, double click) at the point of the cells.</summary>
		internal static void Press(DataGridView cells, Point at, params int[] messages)
		{
			foreach (int message in messages)
				CxImports.SendMessage(cells.Handle, message, message == 0x0204 ? 2u : message == 0x0202 ? 0u : 1u, (uint)(at.Y << 16 | at.X));
			Application.DoEvents();
		}

		/// <summary>Runs an action with a key held down, as Mono's Control.ModifierKeys reads it.</summary>
		private static void WithKeyHeld(Keys key, Action action)
		{
			object keyboard = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("Keyboard", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			byte[] state = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(keyboard);
			state[(int)key] = 0x80;
			try { action(); }
			finally { state[(int)key] = 0; }
		}

		[System.Runtime.InteropServices.DllImport("libX11")]
		private static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);

		/// <summary>Gives a form the X input focus, which Mono's Form.ActiveForm answers where no window manager runs.</summary>
		private static void GiveInputFocus(Form form)
		{
			object display = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("DisplayHandle", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			XSetInputFocus((IntPtr)display, form.Handle, 0, IntPtr.Zero);
		}

		private static void TypeIntoFocusedCell(GridView view, string text)
		{
			view.ShowEditorByKey(new KeyEventArgs(Keys.F2));
			((TextEdit)view.ActiveEditor).Text = text;
			view.CloseEditor();
		}

		[Fact]
		public void GridShowsTheTableAndACellEditedThroughItsEditorReachesTheTable()
		{
			using (Form form = new Form())
			{
				DataTable table = new DataTable();
				GridView view = CreateGrid(form, table);
				object changed = null;
				view.CellValueChanged += delegate(object sender, CellValueChangedEventArgs e) { changed = e.Value; };

				Assert.Equal(2, view.RowCount);
				Assert.Equal("two", view.GetRowCellDisplayText(1, view.Columns[1]));
				view.FocusedRowHandle = 1;
				TypeIntoFocusedCell(view, "7");

				Assert.Null(view.ActiveEditor);
				Assert.Equal(7, table.Rows[1]["Count"]);
				Assert.Equal(7, changed);
			}
		}

		[Fact]
		public void AValueTheFieldDoesNotTakeKeepsTheEditorOpenAndTheTableUnchanged()
		{
			using (Form form = new Form())
			{
				DataTable table = new DataTable();
				GridView view = CreateGrid(form, table);
				InvalidValueExceptionEventArgs invalid = null;
				view.InvalidValueException += delegate(object sender, InvalidValueExceptionEventArgs e) { e.DisplayError = false; invalid = e; };

				view.FocusedRowHandle = 0;
				TypeIntoFocusedCell(view, "many");

				Assert.NotNull(invalid);
				Assert.NotNull(view.ActiveEditor);
				Assert.Equal(1, table.Rows[0]["Count"]);
			}
		}

		/// <summary>
		/// An editor left for another control while the handler of its invalid value shows a
		/// dialog, as the console's does, reports the value once, though the editor's queued close
		/// runs in the dialog while the form keeps the input focus.
		/// </summary>
		[Fact]
		public void AnInvalidValueLeftForAnotherControlIsReportedOnceAndDropped()
		{
			using (Form form = new Form())
			{
				DataTable table = new DataTable();
				TextBox other = new TextBox();
				form.Controls.Add(other);
				GridView view = CreateGrid(form, table);
				int reports = 0;
				view.InvalidValueException += delegate(object sender, InvalidValueExceptionEventArgs e)
				{
					e.DisplayError = false;
					e.IgnoreValue = true;
					if (reports++ == 0)
						using (Form dialog = new Form())
						{
							dialog.Shown += delegate { dialog.BeginInvoke(new MethodInvoker(dialog.Close)); };
							dialog.ShowDialog(form);
						}
				};

				view.FocusedRowHandle = 0;
				view.ShowEditorByKey(new KeyEventArgs(Keys.F2));
				((TextEdit)view.ActiveEditor).Text = "many";
				GiveInputFocus(form);
				other.Focus();
				Application.DoEvents();

				Assert.Equal(1, reports);
				Assert.Equal(1, table.Rows[0]["Count"]);
				Assert.Null(view.ActiveEditor);
			}
		}

		/// <summary>
		/// A press with Ctrl adds its row to the selection, where a plain press selects its row
		/// alone, or takes it out, and opens no editor; the records selected stay selected through
		/// a header sort, after which Shift selects from the focused row, or from the row pressed
		/// last without Shift.
		/// </summary>
		[Fact]
		public void APressWithCtrlAddsItsRowToTheSelectionWhichKeepsItsRecordsThroughASort()
		{
			using (Form form = new Form())
			{
				DataTable table = new DataTable();
				GridView view = CreateGrid(form, table);
				table.Rows.Add(3, "three");
				DataGridView cells = (DataGridView)view.GridControl.Controls[0];
				Func<int, Point> cell = row => new Point(cells.RowHeadersWidth + 5, cells.GetRowDisplayRectangle(row, false).Y + 5);
				Point header = new Point(cells.RowHeadersWidth + 5, cells.ColumnHeadersHeight / 2);

				Press(cells, cell(0), 0x0201, 0x0202);
				WithKeyHeld(Keys.ControlKey, () => Press(cells, cell(2), 0x0201, 0x0202));
				Assert.Equal(new[] { 0, 2 }, view.GetSelectedRows());
				WithKeyHeld(Keys.ControlKey, () => Press(cells, cell(2), 0x0201, 0x0202));
				Assert.Null(view.ActiveEditor);
				WithKeyHeld(Keys.ControlKey, () => Press(cells, cell(1), 0x0201, 0x0202));

				// By Count ascending, then descending: three, two, one.
				Press(cells, header, 0x0201, 0x0202);
				Press(cells, header, 0x0201, 0x0202);
				Assert.Equal(new[] { 1, 2 }, view.GetSelectedRows());
				// By Name: one, three, two, the focused record moved.
				Press(cells, new Point(header.X + cells.Columns[0].Width, header.Y), 0x0201, 0x0202);
				Assert.Equal(new[] { 0, 2 }, view.GetSelectedRows());
				Assert.Equal(2, view.FocusedRowHandle);
				// Shift selects from the focused row, then from the focused row pressed again; a
				// selection emptied stays empty.
				WithKeyHeld(Keys.ShiftKey, () => Press(cells, cell(1), 0x0201, 0x0202));
				Assert.Equal(new[] { 1, 2 }, view.GetSelectedRows());
				Press(cells, cell(1), 0x0201, 0x0202);
				WithKeyHeld(Keys.ShiftKey, () => Press(cells, cell(0), 0x0201, 0x0202));
				Assert.Equal(new[] { 0, 1 }, view.GetSelectedRows());
				WithKeyHeld(Keys.ControlKey, () => { Press(cells, cell(0), 0x0201, 0x0202); Press(cells, cell(1), 0x0201, 0x0202); });
				Press(cells, header, 0x0201, 0x0202);
				Assert.Empty(view.GetSelectedRows());
			}
		}

		[Fact]
		public void ACheckEditChosenForACellTogglesItBetweenTheCheckedAndUncheckedValues()
		{
			using (Form form = new Form())
			{
				DataTable table = new DataTable();
				GridView view = CreateGrid(form, table);
				RepositoryItemCheckEdit check = new RepositoryItemCheckEdit();
				check.Properties.ValueChecked = "YES";
				check.Properties.ValueUnchecked = "NO";
				view.CustomRowCellEdit += delegate(object sender, CustomRowCellEditEventArgs e) { if (e.RowHandle == 0) e.RepositoryItem = check; };
				table.Rows[0]["Name"] = "NO";
				view.Columns[0].VisibleIndex = -1;

				view.FocusedRowHandle = 1;
				// The press on the other row's check box focuses its row; a click on it, then
				// current, toggles it.
				DataGridView cells = (DataGridView)view.GridControl.Controls[0];
				Point point = new Point(cells.RowHeadersWidth + 5, cells.GetRowDisplayRectangle(0, false).Y + 5);
				for (int click = 0; click < 2; click++)
				{
					Assert.Equal("NO", table.Rows[0]["Name"]);
					Press(cells, point, 0x0201, 0x0202);
				}
				Assert.Equal("YES", table.Rows[0]["Name"]);
				view.ShowEditorByKey(new KeyEventArgs(Keys.F2));
				Assert.Equal("NO", table.Rows[0]["Name"]);
			}
		}
	}
}
