/*
 * Adds right-click popup menus to a grid control: one for summaries in the total and group
 * footers, one for the group panel and one for column headers. XtraGridMenus owns a single
 * BarManager whose image list is loaded from the grid assembly's resources, and it builds the
 * three popup menus once on top of that manager. Assigning GridControl switches off each
 * GridView's own menus and hooks MouseDown. On a right click the handler hit-tests the view under
 * the cursor, fills in the matching menu and shows it. Each item click is first passed to the view
 * through InvokeMenuItemClick, and the menu's own default action runs only if the view does not
 * set Handled.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Menu;
using DevExpress.Utils;
using DevExpress.Utils.Design;
using DevExpress.Data;
using System.Resources;
using System.Collections;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.Utils.Serializing;
using System.Drawing.Design;	

namespace DevExpress.XtraGrid.Menu {
	public class XtraGridMenus : Component {
		GridControl gridControl;
		BarManager  manager;
		ImageList	imageList;
		/// <summary>
		/// The three menus are built once and reused for every right click, so each InitMenu must
		/// reset all of the menu's state.
		/// </summary>
		XtraGridFooterMenu		xFMenu;
		XtraGridGroupPanelMenu	xPMenu;
		XtraGridColumnMenu		xCMenu;
		MenuOptionsFlags		menuOptions;
		/// <summary>
		/// The image list is assigned to the manager before the menus are built, because the menu
		/// items refer to their images by index into this list.
		/// </summary>
		public XtraGridMenus() {
			menuOptions = DefaultMenuOptions;
			gridControl = null;
			manager = new BarManager();
			CreateImageList();
			manager.Images = imageList;
			manager.DockingEnabled = false;
			xFMenu = new XtraGridFooterMenu(manager);
			xPMenu = new XtraGridGroupPanelMenu(manager);
			xCMenu = new XtraGridColumnMenu(manager);
		}
		/// <summary>
		/// Images are added in the order of names, so each name's position becomes the image index
		/// that the items use. For example, "sum" is 0, "sort_a" is 5 and "cleargrouping" is 14.
		/// </summary>
		void CreateImageItem( ImageList imageList, ResourceManager res, string[] names) {
			foreach(string str in names) {
				imageList.Images.Add((Image)res.GetObject(str));
			}
		}
		void CreateImageList() {
			imageList = new ImageList();
			imageList.ImageSize = new System.Drawing.Size(16, 16);
			imageList.TransparentColor = System.Drawing.Color.Magenta;
			// A failure while loading resources is swallowed. The list then holds only the images
			// added before the failure, and the affected items show no image.
			try {
				ResourceManager rm = new ResourceManager("DevExpress.XtraGrid.Menu.GridMenuItem", typeof(GridControl).Assembly);
				CreateImageItem(imageList, rm, 
					new string[] { 
									 "sum", "min", "max", "count", "avr", 
									 "sort_a", "sort_d", "group", "columns", "best_fit", 
									 "filter", "clearfilter",
									 "fullexpand", "fullcollapse", "cleargrouping" }
				);
			} catch {
			}
		}
		[DefaultValue(null)]
		public GridControl GridControl {
			get { return gridControl; }
			// The handler is unhooked from the old grid before the new one is stored, and
			// assigning null only detaches. Built-in menus are turned off only for the views the
			// grid holds at the moment of assignment.
			set {
				if(gridControl != value) {
					if(gridControl != null) ((Control)gridControl).MouseDown -= new MouseEventHandler(gridControl_MouseDown);
					gridControl = value;
					if(gridControl != null) {
						SetGridMenuOptions(gridControl);
						// The manager's form is whatever FindForm returns at assignment time,
						// which is null if the grid is not yet on a form.
						manager.Form = ((Control)gridControl).FindForm();
						((Control)gridControl).MouseDown += new MouseEventHandler(gridControl_MouseDown);
					}
				}
			}
		}
		/// <summary>
		/// Sets MenuOptions to None on each GridView so the grid's own popup menus do not appear
		/// alongside these.
		/// </summary>
		void SetGridMenuOptions(GridControl grid) {
			foreach(BaseView bv in grid.Views)
				if(bv is GridView) ((GridView)bv).MenuOptions = MenuOptionsFlags.None;
		}
		MenuOptionsFlags DefaultMenuOptions { get { return MenuOptionsFlags.ColumnMenu | MenuOptionsFlags.GroupPanelMenu | MenuOptionsFlags.FooterMenu ; } }
		/// <summary>
		/// The designer writes MenuOptions only when it differs from the default, which has all
		/// three menu flags set.
		/// </summary>
		internal bool ShouldSerializeMenuOptions() {
			return MenuOptions != DefaultMenuOptions;
		}
		[XtraSerializableProperty(), Editor(typeof(DevExpress.Utils.Editors.AttributesEditor), typeof(UITypeEditor))]
		public MenuOptionsFlags MenuOptions {
			get { return menuOptions; } 
			set {	
				if(MenuOptions == value) return;
				menuOptions = value;
			} 
		}
		/// <summary>
		/// Returns true if any bit of option is set in MenuOptions.
		/// </summary>
		public bool IsMenuOption(MenuOptionsFlags option) { return (MenuOptions & option) != 0; }
		void gridControl_MouseDown(object sender, MouseEventArgs e) {			
			if (e.Button == MouseButtons.Right) {
				GridControl gControl = (sender as GridControl);
				if (gControl == null) return;
				GridHitInfo info;
				GridView gView = null;
				// Picks the first GridView whose ViewRect contains the point and whose hit is not
				// an empty row. If every containing view hits an empty row, the last of them is
				// kept.
				foreach (BaseView view in gControl.Views) 
					if ((view is GridView) && view.ViewRect.Contains(e.X, e.Y)) {
						gView = view as GridView;
						info = gView.CalcHitInfo(new Point(e.X, e.Y));
						if (info.HitTest != GridHitTest.EmptyRow) break;							
					}
				if (gView == null) return;

				bool isLastEvent = false;
				// Recomputed here because info is only assigned inside the loop, and gView may
				// have come from an iteration that did not break.
				info = gView.CalcHitInfo(new Point(e.X, e.Y));
				if (IsMenuOption(MenuOptionsFlags.FooterMenu)) {
					if (info.HitTest == GridHitTest.Footer) {
						xFMenu.InitMenu(info.Column, null);
						isLastEvent = true;
					}
					// A group footer passes the view's GroupSummary, so the menu edits group
					// summaries and not the column's total summary item.
					if ((info.HitTest == GridHitTest.GroupFooter) && (IsMenuOption(MenuOptionsFlags.FooterMenu))) {
						xFMenu.InitMenu(info.Column, gView.GroupSummary);
						isLastEvent = true;
					}
					// Both footer checks run first, so the popup is shown at most once.
					if (isLastEvent)
						xFMenu.ShowPopup(Control.MousePosition);
				}
				if (IsMenuOption(MenuOptionsFlags.GroupPanelMenu) && (info.HitTest == GridHitTest.GroupPanel)) {
					xPMenu.InitMenu(gView);
					xPMenu.ShowPopup(Control.MousePosition);
					isLastEvent = true;
				} 
				if (IsMenuOption(MenuOptionsFlags.ColumnMenu)) {
					if (info.InColumnPanel || info.InColumn || info.InGroupColumn) {
						xCMenu.InitMenu(info.Column, gView);
						xCMenu.ShowPopup(Control.MousePosition);
						isLastEvent = true;
					}
				} 
				// Once any menu has been shown, throwing HideException stops the grid's further
				// handling of this mouse-down.
				if (isLastEvent)
					throw new HideException();
			}
		}
	}
	/// <summary>
	/// Registers itself with the manager. With check true the button uses Check style, so its Down
	/// state marks the current choice. An image index of -1 means no image.
	/// </summary>
	class XtraGridMenuItem : BarButtonItem {
		public XtraGridMenuItem(BarManager manager, string s) : this(manager, s, null, -1, true) { }
		public XtraGridMenuItem(BarManager manager, string s, ItemClickEventHandler e) : this(manager, s, e, -1, true) { }
		public XtraGridMenuItem(BarManager manager, string s, ItemClickEventHandler e, int imageIndex) : this(manager, s, e, imageIndex, true) { }
		public XtraGridMenuItem(BarManager manager, string s, ItemClickEventHandler e, int imageIndex, bool check) {
			manager.Items.Add(this);
			Caption = s; 
			// The shortest overload passes a null handler, and adding null to an event has no
			// effect.
			ItemClick += e;
			ImageIndex = imageIndex;
			ButtonStyle = check ? BarButtonStyle.Check : BarButtonStyle.Default;
		}
	}
	[ToolboxItem(false)]
	class XtraGridFooterMenu : PopupMenu {
		/// <summary>
		/// gsItem is the summary item for the clicked column. gsItems is the group summary
		/// collection, which stays null for the total footer.
		/// </summary>
		GridSummaryItem gsItem;
		GridSummaryItems gsItems;
		GridColumn gColumn;
		/// <summary>
		/// True only between an InitMenu that received a column and the next SetSummaryType.
		/// </summary>
		bool SumExist = false;
		XtraGridMenuItem itemSum, itemAvr;
		/// <summary>
		/// The order matches links 0 to 4, so a summary type's position here is the index of the
		/// link to press down.
		/// </summary>
		static ArrayList menuItemDescription = new ArrayList(new object[]{SummaryItemType.Sum, SummaryItemType.Min, SummaryItemType.Max, SummaryItemType.Count, SummaryItemType.Average});

		public XtraGridFooterMenu(BarManager manager) {
			this.Manager = manager;
			itemSum = new XtraGridMenuItem(manager, "Sum", new ItemClickEventHandler(OnClickedSum), 0); 
			AddItem(itemSum); 
			AddItem(new XtraGridMenuItem(manager, "Min", new ItemClickEventHandler(OnClickedMin), 1)); 
			AddItem(new XtraGridMenuItem(manager, "Max", new ItemClickEventHandler(OnClickedMax), 2)); 
			AddItem(new XtraGridMenuItem(manager, "Count", new ItemClickEventHandler(OnClickedCount), 3)); 
			itemAvr = new XtraGridMenuItem(manager, "Average", new ItemClickEventHandler(OnClickedAvr), 4); 
			AddItem(itemAvr); 
			AddItem(new XtraGridMenuItem(manager, "None", new ItemClickEventHandler(OnClickedNone))); 
			// Link 5 is "None", and setting BeginGroup puts a separator above it.
			ItemLinks[5].BeginGroup = true;
		} 
		
		/// <summary>
		/// For a group footer this takes the first group summary item whose ShowInColumn has the
		/// same ColumnHandle as the column. For the total footer it takes the column's own
		/// SummaryItem. The loop variable shadows the field, so the field is set through this.
		/// </summary>
		public void InitMenu(GridColumn col, GridSummaryItems gsi) {
			gColumn = col;
			gsItems = gsi;
			gsItem = null;
			if(col != null) {
				if(gsi != null) {
					foreach(GridSummaryItem gsItem in gsi) {
						if((gsItem.ShowInColumn != null) && (gsItem.ShowInColumn.ColumnHandle == col.ColumnHandle)) {
							this.gsItem = gsItem;
							break;
						}
					}
				} else {
					gsItem = col.SummaryItem;
				}
				SumExist = true;
			} else {
				SumExist = false;
			}
			InitMenuEx();
		}

		/// <summary>
		/// Sum and Average are offered only for value-type columns. For example, int or decimal
		/// columns get them enabled, while string columns get them disabled.
		/// </summary>
		bool SumEnabled(Type t) { return t.IsValueType; }

		/// <summary>
		/// Clears every Down state, enables items by SumExist, narrows Sum and Average by the
		/// column type, then presses the current type. For example, Max gives index 2. None, Custom
		/// or no item are not in the list, so they fall back to index 5.
		/// </summary>
		void InitMenuEx() {
			for(int i = 0; i < ItemLinks.Count; i++) {
				((BarButtonItem)ItemLinks[i].Item).Down = false;
				ItemLinks[i].Item.Enabled = SumExist;
			}
			if(gColumn != null) {
				bool sumEnabled = SumEnabled(gColumn.ColumnType);
				itemSum.Enabled = sumEnabled;
				itemAvr.Enabled = sumEnabled;
			}
			int idx = -1;
			if(gsItem != null) idx = menuItemDescription.IndexOf(gsItem.SummaryType);
			if(idx == -1) idx = 5;
			((BarButtonItem)ItemLinks[idx].Item).Down = true;
		}

		/// <summary>
		/// With no existing item, a new one is added to gsItems and the last entry is taken as that
		/// new item. SumExist is cleared afterwards, so a further click before the next InitMenu
		/// changes nothing.
		/// </summary>
		void SetSummaryType(GridSummaryItem i, SummaryItemType type, string s) {
			if(SumExist) {
				if(i == null) {
					gsItems.Add(type, gColumn.FieldName, gColumn);
					i = gsItems[gsItems.Count - 1];
				} else {
					i.SummaryType = type;
				}
				i.DisplayFormat = s;
			} 
			SumExist = false;
		}
		/// <summary>
		/// In "#.##" the digits are optional, so 3.456 shows as "SUM=3.46".
		/// </summary>
		void OnClickedSum(object sender, ItemClickEventArgs e) { DoMenuClick(gsItem, SummaryItemType.Sum, "SUM={0:#.##}", new System.Windows.Forms.MenuItem(e.Item.Caption)); }
		void OnClickedMin(object sender, ItemClickEventArgs e) { DoMenuClick(gsItem, SummaryItemType.Min, "MIN={0}", new System.Windows.Forms.MenuItem(e.Item.Caption)); }
		void OnClickedMax(object sender, ItemClickEventArgs e) { DoMenuClick(gsItem, SummaryItemType.Max, "MAX={0}", new System.Windows.Forms.MenuItem(e.Item.Caption)); }
		void OnClickedCount(object sender, ItemClickEventArgs e) { DoMenuClick(gsItem, SummaryItemType.Count, "{0}", new System.Windows.Forms.MenuItem(e.Item.Caption)); }
		void OnClickedAvr(object sender, ItemClickEventArgs e) { DoMenuClick(gsItem, SummaryItemType.Average, "AVR={0:#.##}", new System.Windows.Forms.MenuItem(e.Item.Caption)); }
		void OnClickedNone(object sender, ItemClickEventArgs e) { DoMenuClick(gsItem, SummaryItemType.None, "none", new System.Windows.Forms.MenuItem(e.Item.Caption)); }
		/// <summary>
		/// The args carry the column, collection, item, type and format. A handler may replace the
		/// item, type and format, and those replaced values are what SetSummaryType applies when
		/// Handled stays false.
		/// </summary>
		void DoMenuClick(GridSummaryItem item, SummaryItemType type, string format, System.Windows.Forms.MenuItem mitem) {
			if((gColumn != null) && gColumn.ColumnView is GridView) {
				GridView grid = (gColumn.ColumnView as GridView);
				GridMenuItemClickEventArgs args = new GridMenuItemClickEventArgs(gColumn, gsItems, item, type, format, GridMenuType.Footer, mitem);
				grid.InvokeMenuItemClick(args);
				if(!args.Handled)
					SetSummaryType(args.SummaryItem, args.SummaryType, args.SummaryFormat);
			}
		}
	}
	[ToolboxItem(false)]
	class XtraGridColumnMenu : PopupMenu {
		GridColumn gColumn;
		GridView sGridView;
		XtraGridMenuItem itemGroup;
		XtraGridMenuItem itemColumns;
		XtraGridMenuItem itemFilter;
		XtraGridMenuItem itemClearFilter;
		XtraGridMenuItem itemBestFit;
		XtraGridMenuItem itemBestFitColumn;
		/// <summary>
		/// Link layout: 0 ascending, 1 descending, 2 group, 3 customization, 4 best fit, 5 filter,
		/// 6 clear filter, 7 best fit all. Separators come before links 2, 5 and 7. Only the sort
		/// and filter items are check style.
		/// </summary>
		public XtraGridColumnMenu(BarManager manager) {
			this.Manager = manager;
			AddItem(new XtraGridMenuItem(manager, "Sort Ascending", new ItemClickEventHandler(OnClickedSortAscending), 5)); 
			AddItem(new XtraGridMenuItem(manager, "Sort Descending", new ItemClickEventHandler(OnClickedSortDescending), 6)); 
			itemGroup = new XtraGridMenuItem(manager, "", new ItemClickEventHandler(OnClickedGroup), 7, false);
			AddItem(itemGroup);
			itemColumns = new XtraGridMenuItem(manager, "Runtime Column Customization", new ItemClickEventHandler(OnClickedColumnCustomization), 8, false);
			AddItem(itemColumns);
			itemBestFitColumn = new XtraGridMenuItem(manager, "Best Fit", new ItemClickEventHandler(OnClickedBestFit), 9, false);
			AddItem(itemBestFitColumn); 
			itemFilter = new XtraGridMenuItem(manager, "Can Filter", new ItemClickEventHandler(OnClickedFilter), 10);
			AddItem(itemFilter); 
			itemClearFilter = new XtraGridMenuItem(manager, "Clear Filter", new ItemClickEventHandler(OnClickedClearFilter), 11, false); 
			AddItem(itemClearFilter); 
			itemBestFit = new XtraGridMenuItem(manager, "Best Fit (all columns)", new ItemClickEventHandler(OnClickedBestFitAll), -1, false);
			AddItem(itemBestFit);
			ItemLinks[2].BeginGroup = true;
			ItemLinks[5].BeginGroup = true;
			ItemLinks[7].BeginGroup = true;
		} 

		/// <summary>
		/// sView is dereferenced immediately, so it must not be null here. col may be null.
		/// </summary>
		public void InitMenu(GridColumn col, GridView sView) {
			gColumn = col;
			sGridView = sView;
			ItemLinks[1].Item.Enabled = ItemLinks[0].Item.Enabled = sGridView.CanSortColumn(col); 
			InitMenuEx();
		}

		/// <summary>
		/// With a null column every link is disabled first. Customization and "Best Fit (all
		/// columns)" are then re-enabled from the view alone.
		/// </summary>
		void InitMenuEx() {
			for(int i = 0; i < ItemLinks.Count; i++) {
				ItemLinks[i].Item.Enabled = gColumn != null;
				((BarButtonItem)ItemLinks[i].Item).Down = false;
			}
			itemColumns.Enabled = sGridView != null;
			itemFilter.Enabled = false;
			itemBestFit.Enabled = sGridView != null;
			int idx = -1;
			if(gColumn != null) {
				itemBestFitColumn.Enabled = sGridView.CanResizeColumn(gColumn);
				if(gColumn.SortOrder == ColumnSortOrder.Ascending)
					idx = 0;
				if(gColumn.SortOrder == ColumnSortOrder.Descending)
					idx = 1;
				// A GroupIndex of -1 means the column is not grouped, so the same item reads
				// either "Group By This Field" or "UnGroup".
				if(gColumn.GroupIndex == -1) {
					itemGroup.Caption = "Group By This Field";
					if(!sGridView.CanGroupColumn(gColumn))
						itemGroup.Enabled = false;
				} else
					itemGroup.Caption = "UnGroup";
				// Clear Filter is enabled only while the column has a non-empty filter string.
				itemClearFilter.Enabled = gColumn.FilterInfo.FilterString != "";
			}
			if(idx != -1)
				((BarButtonItem)ItemLinks[idx].Item).Down = true;

			if((sGridView != null) && (gColumn != null)) {
				if(!sGridView.CanSortColumn(gColumn)) {
					ItemLinks[0].Item.Enabled = false;
					ItemLinks[1].Item.Enabled = false;
				}
				// The filter item is clickable only when the view allows filtering from the menu.
				// Its Down state shows whether the filter button is shown for this column.
				if(sGridView.IsBehaviorOption(BehaviorOptionsFlags.AllowFilterOnMenu))
					itemFilter.Enabled = true;
				itemFilter.Down = sGridView.CanShowFilterButton(gColumn);
			}
		}
		/// <summary>
		/// Each handler offers the click to the view first and stops if the view handled it. After
		/// that, the view's own permission is rechecked before the change.
		/// </summary>
		void OnClickedSortAscending(object sender, ItemClickEventArgs e) {
			if(DoMenuClick(gColumn, new System.Windows.Forms.MenuItem(e.Item.Caption))) return;
			if(!gColumn.ColumnView.CanSortColumn(gColumn)) return;
			gColumn.SortOrder = ColumnSortOrder.Ascending;
		}
		void OnClickedSortDescending(object sender, ItemClickEventArgs e) { 
			if(DoMenuClick(gColumn, new System.Windows.Forms.MenuItem(e.Item.Caption))) return;
			if(!gColumn.ColumnView.CanSortColumn(gColumn)) return;
			gColumn.SortOrder = ColumnSortOrder.Descending;
		}
		void OnClickedGroup(object sender, ItemClickEventArgs e) { 
			if(DoMenuClick(gColumn, new System.Windows.Forms.MenuItem(e.Item.Caption))) return;
			if(!gColumn.ColumnView.CanGroupColumn(gColumn)) return;
			// Grouping appends the column after the existing groups, so with 2 columns already
			// grouped it gets index 2. Ungrouping also moves the column to visible position 0.
			if(gColumn.GroupIndex == -1) {
				if(sGridView == null) {
					gColumn.GroupIndex = 0;
					return;
				}
				gColumn.GroupIndex = sGridView.GroupedColumnCount;
			}
			else {
				gColumn.GroupIndex = -1;
				gColumn.VisibleIndex = 0;
			}
		}
		void OnClickedColumnCustomization(object sender, ItemClickEventArgs e) {
			if(DoMenuClick(gColumn, new System.Windows.Forms.MenuItem(e.Item.Caption))) return;
			sGridView.ColumnsCustomization();
		}
		void OnClickedBestFit(object sender, ItemClickEventArgs e) {
			if(DoMenuClick(gColumn, new System.Windows.Forms.MenuItem(e.Item.Caption))) return;
			gColumn.BestFit();
		}
		void OnClickedBestFitAll(object sender, ItemClickEventArgs e) {
			if(DoMenuClick(gColumn, new System.Windows.Forms.MenuItem(e.Item.Caption))) return;
			sGridView.BestFitColumns();
		}
		void OnClickedFilter(object sender, ItemClickEventArgs e) {
			if(DoMenuClick(gColumn, new System.Windows.Forms.MenuItem(e.Item.Caption))) return;
			// Toggles the ShowDropDown bit, then LayoutChanged makes the view redraw with the
			// changed option.
			if(gColumn.IsOption(ColumnOptions.ShowDropDown))
				gColumn.Options &= ~(ColumnOptions.ShowDropDown);
			else
				gColumn.Options |= ColumnOptions.ShowDropDown;
			sGridView.LayoutChanged();
		}
		void OnClickedClearFilter(object sender, ItemClickEventArgs e) {
			if(DoMenuClick(gColumn, new System.Windows.Forms.MenuItem(e.Item.Caption))) return;
			gColumn.ClearFilter();
		}
		/// <summary>
		/// Returns true when there is no view, so every handler then does nothing.
		/// </summary>
		bool DoMenuClick(GridColumn column, System.Windows.Forms.MenuItem mitem) {
			if(sGridView != null) {
				GridMenuItemClickEventArgs args = 
					new GridMenuItemClickEventArgs(column, null, null, SummaryItemType.Custom, "", GridMenuType.Column, mitem);
				sGridView.InvokeMenuItemClick(args);
				return args.Handled;
			}
			return true;
		}
	}
	[ToolboxItem(false)]
	class XtraGridGroupPanelMenu : PopupMenu {
		GridView sGridView;
		public XtraGridGroupPanelMenu(BarManager manager) {
			this.Manager = manager;
			AddItem(new XtraGridMenuItem(manager, "Full Expand", new ItemClickEventHandler(OnClickedFullExpand), 12, false)); 
			AddItem(new XtraGridMenuItem(manager, "Full Collapse", new ItemClickEventHandler(OnClickedFullCollapse), 13, false)); 
			AddItem(new XtraGridMenuItem(manager, "Clear Grouping", new ItemClickEventHandler(OnClickedClearGrouping), 14, false));
			ItemLinks[2].BeginGroup = true;
		} 
	
		public void InitMenu(GridView sView) {
			sGridView = sView;
			for(int i = 0; i < ItemLinks.Count; i++) 
				ItemLinks[i].Item.Enabled = sGridView != null;
			if(sGridView != null) {
				for(int i = 0; i < ItemLinks.Count; i++) 
					ItemLinks[i].Item.Enabled = sGridView.GroupedColumnCount != 0;
			}
		}
		void OnClickedFullExpand(object sender, ItemClickEventArgs e) {
			if(DoMenuClick(new System.Windows.Forms.MenuItem(e.Item.Caption))) return;
			sGridView.ExpandAllGroups();
		}
		void OnClickedFullCollapse(object sender, ItemClickEventArgs e) {
			if(DoMenuClick(new System.Windows.Forms.MenuItem(e.Item.Caption))) return;
			sGridView.CollapseAllGroups();
		}
		void OnClickedClearGrouping(object sender, ItemClickEventArgs e) {
			if(DoMenuClick(new System.Windows.Forms.MenuItem(e.Item.Caption))) return;
			sGridView.ClearGrouping();
		}
		/// <summary>
		/// Same pattern as the column menu: it returns true without a view, so no action runs.
		/// </summary>
		bool DoMenuClick(System.Windows.Forms.MenuItem mitem) {
			if(sGridView != null) {
				GridMenuItemClickEventArgs args = 
					new GridMenuItemClickEventArgs(null, null, null, SummaryItemType.Custom, "", GridMenuType.GroupPanel, mitem);
				sGridView.InvokeMenuItemClick(args);
				return args.Handled;
			}
			return true;
		}
	}
}
