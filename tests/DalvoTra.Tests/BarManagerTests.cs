/*
 * Checks that a BarManager set up the way the form designer does it shows its items as WinForms
 * ToolStrip menus. The tests reach the items through the form's MainMenuStrip and the tree's
 * ContextMenuStrip, and drive them with PerformClick and Show. CreateManager links one given item
 * both under a File menu of the main menu and into a popup menu. Each test can then compare the
 * two places, or watch later changes of that one item appear.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Xunit;

namespace DalvoTra.Tests
{
	public class BarManagerTests
	{
		/// <summary>
		/// A form's bar manager built as the designer does, with a main menu holding a File menu.
		/// </summary>
		private static BarManager CreateManager(Form form, BarItem item, PopupMenu popup)
		{
			BarManager manager = new BarManager();
			Bar mainMenu = new Bar();
			BarSubItem file = new BarSubItem();
			((ISupportInitialize)manager).BeginInit();
			manager.Bars.AddRange(new Bar[] { mainMenu });
			manager.Form = form;
			manager.Items.AddRange(new BarItem[] { file, item });
			mainMenu.CanDockStyle = BarCanDockStyle.Top;
			mainMenu.LinksPersistInfo.AddRange(new LinkPersistInfo[] { new LinkPersistInfo(file) });
			file.Caption = "&File";
			file.LinksPersistInfo.AddRange(new LinkPersistInfo[] { new LinkPersistInfo(item, true) });
			// The popup shares the manager, and it links the same item as the File menu does. So
			// one item, and one ItemClick handler, serves both menus.
			popup.Manager = manager;
			popup.LinksPersistInfo.AddRange(new LinkPersistInfo[] { new LinkPersistInfo(item) });
			((ISupportInitialize)manager).EndInit();
			return manager;
		}

		[Fact]
		public void MainMenuAndPopupMenuItemsRaiseTheItemClick()
		{
			using (Form form = new Form())
			using (TreeView tree = new TreeView())
			{
				BarButtonItem exit = new BarButtonItem();
				exit.Caption = "E&xit";
				PopupMenu popup = new PopupMenu();
				BarManager manager = CreateManager(form, exit, popup);
				manager.SetPopupContextMenu(tree, popup);
				int clicks = 0;
				// The handler counts only clicks that report exit itself as e.Item. Each menu path
				// must therefore pass back the bar item, not its ToolStrip copy.
				exit.ItemClick += delegate(object sender, ItemClickEventArgs e) { if (e.Item == exit) clicks++; };

				ToolStripMenuItem file = (ToolStripMenuItem)form.MainMenuStrip.Items[0];
				Assert.Equal("&File", file.Text);
				// The File drop-down's first entry and the context menu's first entry are both
				// links of exit, so two clicks must give clicks == 2.
				file.DropDownItems[0].PerformClick();
				tree.ContextMenuStrip.Items[0].PerformClick();

				Assert.Equal(2, clicks);
			}
		}

		[Fact]
		public void LaterChangesOfAnItemShowOnItsMenuItem()
		{
			using (Form form = new Form())
			{
				BarButtonItem save = new BarButtonItem();
				CreateManager(form, save, new PopupMenu());
				ToolStripMenuItem shown = (ToolStripMenuItem)((ToolStripMenuItem)form.MainMenuStrip.Items[0]).DropDownItems[0];

				// These changes come after EndInit, when the ToolStrip item already exists. The
				// assertions require that it follows each later change.
				save.Caption = "&Save";
				save.Enabled = false;
				save.ItemShortcut = new BarShortcut(Keys.Control | Keys.S);
				save.Visibility = BarItemVisibility.Never;

				// Visibility Never is expected to show as Available false, separately from Enabled
				// false.
				Assert.Equal(new object[] { "&Save", false, false }, new object[] { shown.Text, shown.Enabled, shown.Available });
				save.Visibility = BarItemVisibility.Always;
				Assert.Equal(Keys.Control | Keys.S, shown.ShortcutKeys);
			}
		}

		[Fact]
		public void QueryShowPopupMenuCanKeepTheMenuClosed()
		{
			using (Form form = new Form())
			using (TreeView tree = new TreeView())
			{
				PopupMenu popup = new PopupMenu();
				BarManager manager = CreateManager(form, new BarButtonItem(), popup);
				manager.SetPopupContextMenu(tree, popup);
				bool asked = false;
				// Setting e.Cancel in the handler must keep the shown context menu from staying
				// visible. The flag also proves that the event was raised at all.
				manager.QueryShowPopupMenu += delegate(object sender, QueryShowPopupMenuEventArgs e) { asked = true; e.Cancel = true; };

				tree.ContextMenuStrip.Show(tree, Point.Empty);

				Assert.True(asked);
				Assert.False(tree.ContextMenuStrip.Visible);
			}
		}
	}
}
