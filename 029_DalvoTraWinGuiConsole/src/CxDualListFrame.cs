/*
 * A Windows Forms frame with two list views: available items on the left and selected items on the
 * right, with buttons that move items between them. Each item is identified by the object in its
 * Tag. Callers set AvailableItems to define the full set, which also records each object's array
 * position in m_IndexTable, and then set SelectedItems to move matching objects to the right. Each
 * bulk change runs between BeginUpdate and EndUpdate, and its finally block recomputes column
 * widths and button states and raises OnChanged. When the right list is unsorted, the move up/down
 * panel is shown, and items returned to an unsorted left list go back to their original relative
 * position.
 */
#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using DalvoTra.WinUtils;
using DalvoTra.Utils;

#endregion

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// 4-button dual list box. Can be used with or without sorting (Ascending, Descending, Custom). When the right box has no sorting, move up/down
	/// buttons are shown on right list box.
	/// </summary>
	public class CxDualListFrame : PrileRexFrame
	{
		#region Protected fields

		protected ImageList m_Images;
		protected Panel pnLeft;
		protected Label lbLeftList;
		protected ListView lvAvailable;
		protected Panel pnRight;
		protected Label lbRightList;
		protected ListView lvSelected;
		protected ColumnHeader chLeftColumn;
		protected ColumnHeader chRightColumn;
		protected Button btAdd;
		protected Button btRemove;
		protected Button btAddAll;
		protected Button btRemoveAll;
		protected Panel pnCenter;
		protected Panel pnButtons;
		protected Panel pnMoveButtons;
		protected Button btMoveUp;
		protected Button btMoveDown;

		/// <summary>
		/// Image index given to items while they are in the available list; -1 by default.
		/// GetImageIndex hands it out, and SetAvailableImageIndex reapplies it to existing items.
		/// </summary>
		protected int m_AvailableImageIndex = -1;
		protected int m_SelectedImageIndex = -1;
		/// <summary>
		/// Filled by SetAvailableItems with each non-null object mapped to its position in the
		/// array passed in. A duplicate object keeps its last position. GetAvailableIndex reads it
		/// to restore the custom order.
		/// </summary>
		protected Hashtable m_IndexTable = new Hashtable(); //maps items to indices
		#endregion

		#region Construction

		public CxDualListFrame()
		{
			InitializeComponent();
		
			// Setting the selected sorting also hides the move panel and lays out the controls, so
			// a new frame starts with the move buttons hidden.
			SetAvailableSorting(SortOrder.Ascending);
			SetSelectedSorting(SortOrder.Ascending);

			LayoutControls();
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Focuses the right list if it has items, otherwise the left list. It then raises
		/// OnFocusedObjectChanged so listeners can re-read FocusedObject.
		/// </summary>
		public virtual void SetFocus()
		{
			Focus();
			if (lvSelected.Items.Count > 0) {
				lvSelected.Focus();
			} else {
				lvAvailable.Focus();
			} //if

			DoOnFocusedObjectChanged();
		}

		public override void AddToParent(Control parent)
		{
			// Lays out again after attaching, because the frame's Width can change with the
			// parent.
			base.AddToParent(parent);
			LayoutControls();
		}
		#endregion

		#region Protected controls layout methods

		/// <summary>
		/// The left panel takes half the width not used by the center panel, and the docked right
		/// panel fills the rest. The button block is centered vertically below the caption height.
		/// Example: height 208, label 16, buttons 107 gives top (192-107)/2+16 = 58. With the move
		/// panel (51 high) and a 10px gap, the top is (192-168)/2+16 = 28 and the move panel starts
		/// at 145.
		/// </summary>
		protected virtual void LayoutControls()
		{
			pnLeft.Width = (Width - pnCenter.Width) / 2;
			if (!GetIsMoveButtonsVisible()) {
				pnButtons.Top = (pnCenter.Height - lbLeftList.Height - pnButtons.Height) / 2 + lbLeftList.Height;
			} else {
				pnButtons.Top = (pnCenter.Height - lbLeftList.Height - (pnButtons.Height + pnMoveButtons.Height + 10)) / 2 + lbLeftList.Height;
				pnMoveButtons.Top = pnButtons.Top + pnButtons.Height + 10;
			} //if
		}

		/// <summary>
		/// Picks the image by side only; subclasses can override it to choose per item.
		/// </summary>
		protected virtual int GetImageIndex(ListViewItem item, bool isSelected)
		{
			if (!isSelected) {
				return m_AvailableImageIndex;
			}
			return m_SelectedImageIndex;
		}

		/// <summary>
		/// Derives the side from the list that currently owns the item, so it must be called after
		/// the item is inserted. An item in no list gets the available index.
		/// </summary>
		protected virtual int GetImageIndex(ListViewItem item)
		{
			return GetImageIndex(item, item.ListView == lvSelected);
		}

		/// <summary>
		/// Moves the item from available to selected
		/// </summary>
		/// <param name="index">Index to move in Available list</param>
		public virtual void AddToSelected(int index)
		{
			// Out-of-range indices are ignored silently.
			if (index < 0 || index >= lvAvailable.Items.Count) {
				return;
			}
			ListViewItem item = lvAvailable.Items[index];
			// The item is removed before it is added, because a ListViewItem cannot belong to two
			// lists at once.
			lvAvailable.Items.RemoveAt(index);
			lvSelected.Items.Add(item);
			item.ImageIndex = GetImageIndex(item);
		}

		/// <summary>
		/// Gets index to insert to available list
		/// </summary>
		protected int GetAvailableIndex(ListViewItem item)
		{
			// Returns the position before the first available item whose original array position
			// is greater, or -1 to append. This applies only when the left list is unsorted and
			// the table is filled. Example: originals A,B,C,D with A and D on the left; returning
			// C (position 2) sees A=0, then D=3>2, so it returns 1. An untagged or unknown object
			// parses to -1 and is appended.
			if (AvailableSorting == SortOrder.None && m_IndexTable.Count > 0) {  //do custom sort
				int indx = CxUtils.ParseInt(CxUtils.Nvl(item.Tag != null ? m_IndexTable[item.Tag] : null, "").ToString(), -1);
				if (indx >= 0) {
					for (int i = 0; i < lvAvailable.Items.Count; i++) {
						object tag = lvAvailable.Items[i].Tag;
						int iNew = CxUtils.ParseInt(CxUtils.Nvl(tag != null ? m_IndexTable[tag] : null, "").ToString(), -1);
						if (iNew > indx) {
							return i;
						}
					}
				}
			}
			return -1;
		}


		/// <summary>
		/// Moves item from selected to available
		/// </summary>
		public virtual void RemoveFromSelected(int index)
		{
			if (index < 0 || index >= lvSelected.Items.Count) {
				return;
			}
			ListViewItem item = lvSelected.Items[index];
			lvSelected.Items.RemoveAt(index);
			// Inserts at the custom-order position when one is found, otherwise appends; the image
			// is set after insertion so GetImageIndex sees the new owner.
			int indx = GetAvailableIndex(item);
			if (indx < 0) {
				lvAvailable.Items.Add(item);
			} else {
				lvAvailable.Items.Insert(indx, item);
			}
			item.ImageIndex = GetImageIndex(item);
		}

		protected virtual void UpdateButtons()
		{
			// Add and Remove need a highlighted item; Add all and Remove all need any item in the
			// source list.
			btAdd.Enabled = lvAvailable.SelectedIndices.Count > 0;
			btAddAll.Enabled = lvAvailable.Items.Count > 0;
			btRemove.Enabled = lvSelected.SelectedIndices.Count > 0;
			btRemoveAll.Enabled = lvSelected.Items.Count > 0;

			UpdateMoveButtons();
		}

		protected void UpdateMoveButtons()
		{
			// The move buttons need a highlighted right item, and they stay disabled while
			// PrileRexForm.ActiveFocusedControl is the available list.
			btMoveUp.Enabled = lvSelected.SelectedIndices.Count > 0 && lvAvailable != PrileRexForm.ActiveFocusedControl;
			btMoveDown.Enabled = lvSelected.SelectedIndices.Count > 0 && lvAvailable != PrileRexForm.ActiveFocusedControl;
		}

		protected internal override void DoOnFocusedControlChanged(Control oldControl, Control newControl)
		{
			base.DoOnFocusedControlChanged(oldControl, newControl);
			// Re-evaluates the move buttons because their state depends on which control has
			// focus.
			UpdateMoveButtons();
		}

		/// <summary>
		/// Sets the first column width to fit the list width and the widest item text
		/// </summary>
		public static void UpdateLVColWidth(ListView lv)
		{
			// Sets the first column to the client width minus 2, widened to the widest item text
			// plus 15px so long texts scroll instead of being clipped. Example: client 160 gives
			// 158; an item measuring 170.4 gives 185. Without a Graphics object, the column still
			// gets the client-width value.
			if (lv.Columns.Count < 1) {
				return;
			}
			ColumnHeader ch = lv.Columns[0];
			int indx = lv.ClientSize.Width - 2;
			using (Graphics graph = lv.CreateGraphics()) {
				if (graph != null) {
					foreach (ListViewItem item in lv.Items) {
						int iNew = (int) graph.MeasureString(item.Text, lv.Font).Width + 15;
						if (indx < iNew) {
							indx = iNew;
						}
					}
				}
				ch.Width = indx;
			} //using
		}

		protected void UpdateListsColWidth()
		{
			UpdateLVColWidth(lvAvailable);
			UpdateLVColWidth(lvSelected);
		}

		protected void SetImages(ImageList images)
		{
			// Both lists share one image list, so both image indexes refer into it.
			m_Images = images;
			lvAvailable.SmallImageList = m_Images;
			lvSelected.SmallImageList = m_Images;
		}

		protected void SetAvailableImageIndex(int index)
		{
			// Reapplies the index to the items already in the list so the change shows at once.
			m_AvailableImageIndex = index;
			for (int i = 0; i < lvAvailable.Items.Count; i++) {
				lvAvailable.Items[i].ImageIndex = GetImageIndex(lvAvailable.Items[i]);
			} //for
		}

		protected void SetSelectedImageIndex(int index)
		{
			m_SelectedImageIndex = index;
			for (int i = 0; i < lvSelected.Items.Count; i++) {
				lvSelected.Items[i].ImageIndex = GetImageIndex(lvSelected.Items[i]);
			} //for
		}

		protected SortOrder GetAvailableSorting()
		{
			return lvAvailable.Sorting;
		}

		protected SortOrder GetSelectedSorting()
		{
			return lvSelected.Sorting;
		}

		protected void SetAvailableSorting(SortOrder order)
		{
			lvAvailable.Sorting = order;
		}

		protected void SetSelectedSorting(SortOrder order)
		{
			lvSelected.Sorting = order;
			// The move panel is shown only when the right list is unsorted; layout runs again
			// because the button block's position depends on it.
			pnMoveButtons.Visible = GetIsMoveButtonsVisible();
			LayoutControls();
		}

		protected bool GetIsMoveButtonsVisible()
		{
			return lvSelected.Sorting == SortOrder.None;
		}
		#endregion

		#region Protected methods

		protected virtual string GetObjectText(object obj)
		{
			// Null becomes an empty caption; subclasses can override this to change display text.
			if (obj == null) return "";
			return obj.ToString();
		}

		/// <summary>
		/// Returns the Tag objects in display order, the order callers get from AvailableItems and
		/// SelectedItems.
		/// </summary>
		protected object[] GetListItems(ListView lv)
		{
			ArrayList lst = new ArrayList();
			for (int i = 0; i < lv.Items.Count; i++) {
				lst.Add(lv.Items[i].Tag);
			} //for
			object[] result = new object[lst.Count];
			lst.CopyTo(result);
			return result;
		}

		protected ListViewItem FindListItem(ListView lv, object obj)
		{
			foreach (ListViewItem item in lv.Items) {
				// Matches by reference, whereas Array.IndexOf and the index table compare with
				// Equals; the two agree only for types that do not override Equals.
				if (item.Tag == obj) {
					return item;
				}
			} //foreach
			return null;
		}

		protected object[] GetAvailableItems()
		{
			return GetListItems(lvAvailable);
		}

		protected void SetAvailableItems(object[] objArray)
		{
			lvAvailable.BeginUpdate();
			lvSelected.BeginUpdate();
			try {
				// The position table is rebuilt on every assignment, before the lists are
				// reconciled.
				m_IndexTable.Clear();
				if (objArray != null) {
					for (int i = 0; i < objArray.Length; i++) {
						if (objArray[i] != null) {
							m_IndexTable[objArray[i]] = i;
						} //if
					} //for
				} //if

				// A null or empty array clears both lists and returns; the finally block still
				// updates widths, buttons and events.
				bool noItems = objArray == null || objArray.Length == 0;
				if (noItems) {
					lvSelected.Items.Clear();
					lvAvailable.Items.Clear();
					return;
				} else {
					//remove unwanted items
					for (int i = lvSelected.Items.Count-1; i >= 0; i--) {
						if (Array.IndexOf(objArray, lvSelected.Items[i].Tag) < 0) {
							lvSelected.Items.Remove(lvSelected.Items[i]);
						} //if
					} //for
					for (int i =lvAvailable .Items.Count-1; i >= 0 ; i--) {
						if (Array.IndexOf(objArray, lvAvailable.Items[i].Tag) < 0) {
							lvAvailable.Items.Remove(lvAvailable.Items[i]);
						} //if
					} //for

					//add new ones
					for (int i = 0; i < objArray.Length; i++) {
						ListViewItem item = FindListItem(lvAvailable, objArray[i]);
						if (item == null) {
							item = FindListItem(lvSelected, objArray[i]);
						}
						if (item == null) {
							item = lvAvailable.Items.Add(GetObjectText(objArray[i]));
							item.ImageIndex = GetImageIndex(item);
							item.Tag = objArray[i];
						} //if
					} //for
				} //if
				// Clears all highlights, then highlights the first item of each non-empty list.
				UnSelectItems();
				UpdateSelectedItems();
			} finally {
				UpdateListsColWidth();
				lvAvailable.EndUpdate();
				lvSelected.EndUpdate();
				UpdateButtons();
				DoOnChanged();
			}
		}

		protected void UpdateSelectedItem(ListView lv)
		{
			// Acts only when the list has items and none is highlighted, so an existing highlight
			// is kept.
			if (lv.Items.Count > 0 && lv.SelectedItems.Count == 0) {
				lv.Items[0].Selected = true;
				lv.Items[0].Focused = true;
			} //if
		}
		
		protected void UpdateSelectedItems()
		{
			UpdateSelectedItem(lvAvailable);
			UpdateSelectedItem(lvSelected);
		}

		protected void UnSelectItems()
		{
			lvAvailable.SelectedItems.Clear();
			lvSelected.SelectedItems.Clear();
		}

		protected void UnSelectItems(ListView lv)
		{
			lv.SelectedItems.Clear();
		}

		protected object[] GetSelectedItems()
		{
			return GetListItems(lvSelected);
		}

		protected void SetSelectedItems(object[] objArray)
		{
			lvAvailable.BeginUpdate();
			lvSelected.BeginUpdate();
			try {
				//move all selected items to available list
				if (objArray == null || objArray.Length == 0) {
					while (lvSelected.Items.Count > 0) {
						RemoveFromSelected(0);
					} //while
					return;
				}

				// Moves listed objects found on the left to the right in array order; objects in
				// neither list are ignored.
				for (int i = 0; i < objArray.Length; i++) {
					ListViewItem item = FindListItem(lvAvailable, objArray[i]);
					if (item != null) {
						AddToSelected(item.Index);
					} //if
				} //for
				// Then returns right-side objects not in the array, walking backward so the
				// indices stay valid.
				for (int i = lvSelected.Items.Count - 1; i >= 0; i--) {
					if (Array.IndexOf(objArray, lvSelected.Items[i].Tag) < 0) {
						RemoveFromSelected(i);
					} //if
				} //for
				UnSelectItems();
				UpdateSelectedItems();
			} finally {
				UpdateListsColWidth();
				lvAvailable.EndUpdate();
				lvSelected.EndUpdate();
				UpdateButtons();
				DoOnChanged();
			}
		}

		protected object GetFocusedObject()
		{
			// Reads the focused row only from a list that has keyboard focus; otherwise the result
			// is null.
			if (lvAvailable.Focused) {
				if (lvAvailable.FocusedItem == null) return null;
				return lvAvailable.FocusedItem.Tag;
			} else if (lvSelected.Focused) {
				if (lvSelected.FocusedItem == null) return null;
				return lvSelected.FocusedItem.Tag;
			}
			return null;
		}
		#endregion

		#region Events

		/// <summary>
		/// Backing delegates for the two events, combined and removed by the custom accessors
		/// below.
		/// </summary>
		private EventHandler mep_OnChanged;
		private EventHandler mep_OnFocusedObjectChanged;

		public event EventHandler OnChanged
		{
			add { mep_OnChanged=(EventHandler)Delegate.Combine(mep_OnChanged, value); }
			remove { mep_OnChanged=(EventHandler)Delegate.Remove(mep_OnChanged, value); }
		}

		public event EventHandler OnFocusedObjectChanged
		{
			add { mep_OnFocusedObjectChanged=(EventHandler)Delegate.Combine(mep_OnFocusedObjectChanged, value); }
			remove { mep_OnFocusedObjectChanged=(EventHandler)Delegate.Remove(mep_OnFocusedObjectChanged, value); }
		}

		protected void DoOnChanged()
		{
			// Every change also notifies focus listeners first, because moves and selections can
			// change the focused object.
			DoOnFocusedObjectChanged();
			if (mep_OnChanged != null) {
				mep_OnChanged(this, EventArgs.Empty);
			} //if
		}

		protected void DoOnFocusedObjectChanged()
		{
			if (mep_OnFocusedObjectChanged != null) {
				mep_OnFocusedObjectChanged(this, EventArgs.Empty);
			} //if
		}
		#endregion

		#region Properties
		#region Misc

		public ImageList Images
		{
			get { return m_Images; }
			set { SetImages(value); }
		}

		public int AvailableImageIndex
		{
			get { return m_AvailableImageIndex; }
			set { SetAvailableImageIndex(value); }
		}

		public int SelectedImageIndex
		{
			get { return m_SelectedImageIndex; }
			set { SetSelectedImageIndex(value); }
		}

		public string AvailableListCaption
		{
			get { return lbLeftList.Text; }
			set { lbLeftList.Text = value; }
		}

		public string SelectedListCaption
		{
			get { return lbRightList.Text; }
			set { lbRightList.Text = value; }
		}

		public SortOrder AvailableSorting
		{
			get { return GetAvailableSorting(); }
			set { SetAvailableSorting(value); }
		}

		public SortOrder SelectedSorting
		{
			get { return GetSelectedSorting(); }
			set { SetSelectedSorting(value); }
		}

		public object[] AvailableItems
		{
			get { return GetAvailableItems(); }
			set { SetAvailableItems(value); }
		}

		public object[] SelectedItems
		{
			get { return GetSelectedItems(); }
			set { SetSelectedItems(value); }
		}

		public object FocusedObject
		{
			get { return GetFocusedObject(); }
		}
		#endregion
		#endregion

		#region Component designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes the designer container only on an explicit dispose, then defers to the base
			// class.
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CxDualListFrame));
			this.pnLeft = new System.Windows.Forms.Panel();
			this.lvAvailable = new System.Windows.Forms.ListView();
			this.chLeftColumn = new System.Windows.Forms.ColumnHeader();
			this.lbLeftList = new System.Windows.Forms.Label();
			this.pnCenter = new System.Windows.Forms.Panel();
			this.pnButtons = new System.Windows.Forms.Panel();
			this.btRemoveAll = new System.Windows.Forms.Button();
			this.btAddAll = new System.Windows.Forms.Button();
			this.btRemove = new System.Windows.Forms.Button();
			this.btAdd = new System.Windows.Forms.Button();
			this.pnRight = new System.Windows.Forms.Panel();
			this.lvSelected = new System.Windows.Forms.ListView();
			this.chRightColumn = new System.Windows.Forms.ColumnHeader();
			this.lbRightList = new System.Windows.Forms.Label();
			this.pnMoveButtons = new System.Windows.Forms.Panel();
			this.btMoveUp = new System.Windows.Forms.Button();
			this.btMoveDown = new System.Windows.Forms.Button();
			this.pnLeft.SuspendLayout();
			this.pnCenter.SuspendLayout();
			this.pnButtons.SuspendLayout();
			this.pnRight.SuspendLayout();
			this.pnMoveButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnLeft
			// 
			this.pnLeft.Controls.AddRange(new System.Windows.Forms.Control[] {
																																					this.lvAvailable,
																																					this.lbLeftList});
			this.pnLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnLeft.Name = "pnLeft";
			this.pnLeft.Size = new System.Drawing.Size(160, 208);
			this.pnLeft.TabIndex = 8;
			// 
			// lvAvailable
			// 
			this.lvAvailable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																																								 this.chLeftColumn});
			this.lvAvailable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvAvailable.FullRowSelect = true;
			this.lvAvailable.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvAvailable.HideSelection = false;
			this.lvAvailable.Location = new System.Drawing.Point(0, 16);
			this.lvAvailable.Name = "lvAvailable";
			this.lvAvailable.Size = new System.Drawing.Size(160, 192);
			this.lvAvailable.TabIndex = 0;
			this.lvAvailable.View = System.Windows.Forms.View.Details;
			this.lvAvailable.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvAvailable_KeyDown);
			this.lvAvailable.Click += new System.EventHandler(this.lvAvailable_SelectedIndexChanged);
			this.lvAvailable.ItemActivate += new System.EventHandler(this.lvAvailable_SelectedIndexChanged);
			this.lvAvailable.DoubleClick += new System.EventHandler(this.btAdd_Click);
			this.lvAvailable.Leave += new System.EventHandler(this.lvAvailable_Leave);
			this.lvAvailable.Enter += new System.EventHandler(this.lvAvailable_Enter);
			this.lvAvailable.SelectedIndexChanged += new System.EventHandler(this.lvAvailable_SelectedIndexChanged);
			// 
			// chLeftColumn
			// 
			this.chLeftColumn.Text = "Column";
			this.chLeftColumn.Width = 144;
			// 
			// lbLeftList
			// 
			this.lbLeftList.Dock = System.Windows.Forms.DockStyle.Top;
			this.lbLeftList.Name = "lbLeftList";
			this.lbLeftList.Size = new System.Drawing.Size(160, 16);
			this.lbLeftList.TabIndex = 8;
			this.lbLeftList.Text = "Available";
			this.lbLeftList.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// pnCenter
			// 
			this.pnCenter.Controls.AddRange(new System.Windows.Forms.Control[] {
																																						this.pnMoveButtons,
																																						this.pnButtons});
			this.pnCenter.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnCenter.Location = new System.Drawing.Point(160, 0);
			this.pnCenter.Name = "pnCenter";
			this.pnCenter.Size = new System.Drawing.Size(40, 208);
			this.pnCenter.TabIndex = 9;
			// 
			// pnButtons
			// 
			this.pnButtons.Controls.AddRange(new System.Windows.Forms.Control[] {
																																						this.btRemoveAll,
																																						this.btAddAll,
																																						this.btRemove,
																																						this.btAdd});
			this.pnButtons.Location = new System.Drawing.Point(5, 16);
			this.pnButtons.Name = "pnButtons";
			this.pnButtons.Size = new System.Drawing.Size(30, 107);
			this.pnButtons.TabIndex = 0;
			// 
			// btRemoveAll
			// 
			this.btRemoveAll.Location = new System.Drawing.Point(0, 84);
			this.btRemoveAll.Name = "btRemoveAll";
			this.btRemoveAll.Size = new System.Drawing.Size(30, 23);
			this.btRemoveAll.TabIndex = 4;
			this.btRemoveAll.Text = "<<";
			this.btRemoveAll.Click += new System.EventHandler(this.btRemoveAll_Click);
			// 
			// btAddAll
			// 
			this.btAddAll.Location = new System.Drawing.Point(0, 56);
			this.btAddAll.Name = "btAddAll";
			this.btAddAll.Size = new System.Drawing.Size(30, 23);
			this.btAddAll.TabIndex = 3;
			this.btAddAll.Text = ">>";
			this.btAddAll.Click += new System.EventHandler(this.btAddAll_Click);
			// 
			// btRemove
			// 
			this.btRemove.Location = new System.Drawing.Point(0, 28);
			this.btRemove.Name = "btRemove";
			this.btRemove.Size = new System.Drawing.Size(30, 23);
			this.btRemove.TabIndex = 2;
			this.btRemove.Text = "<";
			this.btRemove.Click += new System.EventHandler(this.btRemove_Click);
			// 
			// btAdd
			// 
			this.btAdd.Name = "btAdd";
			this.btAdd.Size = new System.Drawing.Size(30, 23);
			this.btAdd.TabIndex = 1;
			this.btAdd.Text = ">";
			this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
			// 
			// pnRight
			// 
			this.pnRight.Controls.AddRange(new System.Windows.Forms.Control[] {
																																					this.lvSelected,
																																					this.lbRightList});
			this.pnRight.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnRight.Location = new System.Drawing.Point(200, 0);
			this.pnRight.Name = "pnRight";
			this.pnRight.Size = new System.Drawing.Size(160, 208);
			this.pnRight.TabIndex = 10;
			// 
			// lvSelected
			// 
			this.lvSelected.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																																								 this.chRightColumn});
			this.lvSelected.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvSelected.FullRowSelect = true;
			this.lvSelected.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvSelected.HideSelection = false;
			this.lvSelected.Location = new System.Drawing.Point(0, 16);
			this.lvSelected.Name = "lvSelected";
			this.lvSelected.Size = new System.Drawing.Size(160, 192);
			this.lvSelected.TabIndex = 5;
			this.lvSelected.View = System.Windows.Forms.View.Details;
			this.lvSelected.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvAvailable_KeyDown);
			this.lvSelected.Click += new System.EventHandler(this.lvAvailable_SelectedIndexChanged);
			this.lvSelected.ItemActivate += new System.EventHandler(this.lvAvailable_SelectedIndexChanged);
			this.lvSelected.DoubleClick += new System.EventHandler(this.btRemove_Click);
			this.lvSelected.Leave += new System.EventHandler(this.lvAvailable_Leave);
			this.lvSelected.Enter += new System.EventHandler(this.lvAvailable_Enter);
			this.lvSelected.SelectedIndexChanged += new System.EventHandler(this.lvAvailable_SelectedIndexChanged);
			// 
			// chRightColumn
			// 
			this.chRightColumn.Text = "Column";
			this.chRightColumn.Width = 144;
			// 
			// lbRightList
			// 
			this.lbRightList.Dock = System.Windows.Forms.DockStyle.Top;
			this.lbRightList.Name = "lbRightList";
			this.lbRightList.Size = new System.Drawing.Size(160, 16);
			this.lbRightList.TabIndex = 9;
			this.lbRightList.Text = "Selected";
			this.lbRightList.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// pnMoveButtons
			// 
			this.pnMoveButtons.Controls.AddRange(new System.Windows.Forms.Control[] {
																																								this.btMoveDown,
																																								this.btMoveUp});
			this.pnMoveButtons.Location = new System.Drawing.Point(5, 135);
			this.pnMoveButtons.Name = "pnMoveButtons";
			this.pnMoveButtons.Size = new System.Drawing.Size(30, 51);
			this.pnMoveButtons.TabIndex = 1;
			// 
			// btMoveUp
			// 
			this.btMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("btMoveUp.Image")));
			this.btMoveUp.Name = "btMoveUp";
			this.btMoveUp.Size = new System.Drawing.Size(30, 23);
			this.btMoveUp.TabIndex = 2;
			this.btMoveUp.Click += new System.EventHandler(this.btMoveUp_Click);
			// 
			// btMoveDown
			// 
			this.btMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("btMoveDown.Image")));
			this.btMoveDown.Location = new System.Drawing.Point(0, 28);
			this.btMoveDown.Name = "btMoveDown";
			this.btMoveDown.Size = new System.Drawing.Size(30, 23);
			this.btMoveDown.TabIndex = 3;
			this.btMoveDown.Click += new System.EventHandler(this.btMoveDown_Click);
			// 
			// CxDualListFrame
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.pnRight,
																																	this.pnCenter,
																																	this.pnLeft});
			this.Name = "CxDualListFrame";
			this.Size = new System.Drawing.Size(360, 208);
			this.Resize += new System.EventHandler(this.CxDualListFrame_Resize);
			this.Load += new System.EventHandler(this.CxDualListFrame_Load);
			this.SizeChanged += new System.EventHandler(this.CxDualListFrame_SizeChanged);
			this.pnLeft.ResumeLayout(false);
			this.pnCenter.ResumeLayout(false);
			this.pnButtons.ResumeLayout(false);
			this.pnRight.ResumeLayout(false);
			this.pnMoveButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Control event handlers

		private void CxDualListFrame_Resize(object sender, System.EventArgs e)
		{
			// Resize and SizeChanged both re-run layout and column sizing, so either event keeps
			// the panels and columns in step.
			LayoutControls();
			UpdateListsColWidth();
		}

		private void btAdd_Click(object sender, System.EventArgs e)
		{
			if (lvAvailable.SelectedIndices.Count == 0) return;
			using (PrileRexForm.CxWaitCursor wc = new PrileRexForm.CxWaitCursor()) {
				lvAvailable.BeginUpdate();
				lvSelected.BeginUpdate();
				try {
					// Captured before moving, so the highlight can land on the neighbour of the
					// moved block.
					ListViewItem itemAfterSelected = GetItemAfterSelected(lvAvailable);
					UnSelectItems(lvSelected);
					// Walks the highlighted indices from last to first so each removal leaves the
					// lower indices valid. Example: with 1 and 3 highlighted, 3 moves first, then
					// 1.
					for (int i = lvAvailable.SelectedIndices.Count; i > 0 ; i--) {
						AddToSelected(lvAvailable.SelectedIndices[i - 1]);
					} //for
					// Clears the left highlights, then highlights the remembered neighbour so
					// repeated presses keep working down the list.
					UnSelectItems(lvAvailable);
					if (itemAfterSelected != null) {
						itemAfterSelected.Selected = true;
						itemAfterSelected.Focused = true;
					} //if
					UpdateSelectedItems();
				} finally {
					UpdateListsColWidth();
					lvAvailable.EndUpdate();
					lvSelected.EndUpdate();
					UpdateButtons();
					DoOnChanged();
				}
			} //using
		}

		private void btRemove_Click(object sender, System.EventArgs e)
		{
			if (lvSelected.SelectedIndices.Count == 0) return;

			using (PrileRexForm.CxWaitCursor wc = new PrileRexForm.CxWaitCursor()) {
				lvAvailable.BeginUpdate();
				lvSelected.BeginUpdate();
				try {
					ListViewItem itemAfterSelected = GetItemAfterSelected(lvSelected);
					UnSelectItems(lvAvailable);
					// Same backward walk as adding, so each RemoveFromSelected leaves the
					// remaining lower indices valid.
					for (int i = lvSelected.SelectedIndices.Count; i > 0 ; i--) {
						RemoveFromSelected(lvSelected.SelectedIndices[i - 1]);
					} //for
					UnSelectItems(lvSelected);
					if (itemAfterSelected != null) {
						itemAfterSelected.Selected = true;
						itemAfterSelected.Focused = true;
					} //if
					UpdateSelectedItems();
				} finally {
					UpdateListsColWidth();
					lvAvailable.EndUpdate();
					lvSelected.EndUpdate();
					UpdateButtons();
					DoOnChanged();
				}
			} //using
		}

		private void btAddAll_Click(object sender, System.EventArgs e)
		{
			if (lvAvailable.Items.Count == 0) return;
			using(new PrileRexForm.CxWaitCursor()) {
				lvAvailable.BeginUpdate();
				lvSelected.BeginUpdate();
				try {
					// Always takes index 0 until the list is empty, so items reach the right list
					// in left-list order.
					while (lvAvailable.Items.Count > 0) {
						AddToSelected(0);
					} //while
					UnSelectItems();
					UpdateSelectedItems();
				} finally {
					UpdateListsColWidth();
					lvAvailable.EndUpdate();
					lvSelected.EndUpdate();
					UpdateButtons();
					DoOnChanged();
				}
			} //using
		}

		private void btRemoveAll_Click(object sender, System.EventArgs e)
		{
			if (lvSelected.Items.Count == 0) return;
			using (new PrileRexForm.CxWaitCursor()) {
				lvAvailable.BeginUpdate();
				lvSelected.BeginUpdate();
				try {
					while (lvSelected.Items.Count > 0) {
						RemoveFromSelected(0);
					} //while
					UnSelectItems();
					UpdateSelectedItems();
				} finally {
					UpdateListsColWidth();
					lvAvailable.EndUpdate();
					lvSelected.EndUpdate();
					UpdateButtons();
					DoOnChanged();
				}
			} //using
		}

		/// <summary>
		/// Shared by both lists for click, item activation and selection change.
		/// </summary>
		private void lvAvailable_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateButtons();
			DoOnChanged();
		}

		private void lvAvailable_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Space moves the highlighted items to the other side; the sender decides the
			// direction.
			if (e.KeyValue == 32) {
				if (sender == lvAvailable) {
					btAdd_Click(sender, null);
				} else {
					btRemove_Click(sender, null);
				} //if
			} //if
		}

		private void lvAvailable_Enter(object sender, System.EventArgs e)
		{
			// Entering or leaving a list changes which list FocusedObject reads from.
			DoOnFocusedObjectChanged();
		}

		private void lvAvailable_Leave(object sender, System.EventArgs e)
		{
			DoOnFocusedObjectChanged();
		}

		private void CxDualListFrame_Load(object sender, System.EventArgs e)
		{
			LayoutControls();
		}

		private void CxDualListFrame_SizeChanged(object sender, System.EventArgs e)
		{
			LayoutControls();
			UpdateListsColWidth();
		}

		private void btMoveUp_Click(object sender, System.EventArgs e)
		{
			SelectedMoveUp();
		}

		private void btMoveDown_Click(object sender, System.EventArgs e)
		{
			SelectedMoveDown();
		}

		/// <summary>
		/// Passes -1 to CxWinUtils.MoveSelectedItems for the right list and then raises only
		/// OnFocusedObjectChanged, not OnChanged.
		/// </summary>
		protected virtual void SelectedMoveUp()
		{
			CxWinUtils.MoveSelectedItems(lvSelected, -1);
			DoOnFocusedObjectChanged();
		}

		protected virtual void SelectedMoveDown()
		{
			// Passes 1 to CxWinUtils.MoveSelectedItems for the right list; like moving up, it
			// raises only OnFocusedObjectChanged.
			CxWinUtils.MoveSelectedItems(lvSelected, 1);
			DoOnFocusedObjectChanged();
		}

		/// <summary>
		/// Returns the item after the last selected item, or the nearest unselected item before it
		/// </summary>
		protected ListViewItem GetItemAfterSelected(ListView lv)
		{
			// Uses the last entry in SelectedIndices as the highest highlighted row. Example: 5
			// items with 3 and 4 highlighted: 4 is the last row, so the scan checks 4, 3 and 2 and
			// returns item 2. If every row is highlighted, the result is null.
			ListViewItem item;
			if (lv.SelectedIndices.Count > 0) {
				if (lv.SelectedIndices[lv.SelectedIndices.Count-1] < lv.Items.Count-1) {
					return lv.Items[lv.SelectedIndices[lv.SelectedIndices.Count-1]+1];
				}
				for (int i = lv.SelectedIndices[lv.SelectedIndices.Count - 1]; i >= 0; i--) {
					item = lv.Items[i];
					if (!item.Selected) {
						return item;
					} //if
				} //for
			} //if
			return null;
		}
		#endregion
	}
}
