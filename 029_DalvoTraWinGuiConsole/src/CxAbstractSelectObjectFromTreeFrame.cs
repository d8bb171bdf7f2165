using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

using DalvoTra.Utils;
using DalvoTra.WinUtils;

namespace DalvoTra.WinGuiConsole {

    public delegate object DxWrapper(object obj);

    /// <summary>
    /// CxAbstractSelectObjectFromTreeFrame provides interface to work with two
    /// tree-enabled controls to meet some common needs:
    /// - do connections (links) in data structure hierarchy
    /// - apply tag-like objects
    /// 
    /// CxAbstractSelectObjectFromTreeFrame looks like:
    ///             (this)
    /// +-----------------------------+
    /// | |                         | |
    /// | |                         | |
    /// | |                         | |
    /// | |                         | |
    /// |l|                         |r|
    /// |e|(pn:m)        (pn:m)      |i|
    /// |f|                         |g|
    /// |t|                         |h|
    /// | |            (ap:m)       |t|
    /// | |                         | |
    /// | |(li:available)           |(li:selected)
    /// | |(tv:available)           |(lv:selected)
    /// +-----------------------------+
    /// 
    /// pn - panel
    /// ap - add-remove panel
    /// tv - TreeView - available
    /// lv - ListView - selected
    /// li - label
    /// m - consists from included components
    /// 
    /// For using CxSelectObjectFromTreeFrame need to use tree structure like:
    /// - only tags are selected
    /// - tag-like object is used to present selected objects,
    /// this object is carriers of information for object's text.
    /// 
    /// CxSelectObjectFromTreeFrame available control displays selected object in
    /// TreeView tree structure, when selected control ListView.
    /// 
    /// While using CxSelectObjectFromTreeFrame user has opportunites:
    /// - reload available tree structure (manually or programming way);
    /// - expand/collapse selected tree on some level;
    /// - correct show AvaliableText and SelectedText
    /// - show/hide AddButton, AddAllButton and RemoveButton
    /// - show/hide MoveButtons
    /// - control image for available tree and selected list
    /// - purify selected objects
    /// - do SetFocus in available tree or selected list.
    /// 
    /// </summary>
    public partial class CxAbstractSelectObjectFromTreeFrame : PrileRexFrame {
        #region events
        /// <summary> Event that's fire when focused object changed in current frame.
        /// Focus object is object that we are watching in our controls.
        /// Focus could be in various Controls that are working in synch. 
        /// Synchronisation means: if focus has come in one Controls - 
        /// it's automatically came in other in the way that two controls works, 
        /// calling entire process of object changing in focus.  
        /// Using OnFocusedObjectChanged event, it's possible to generate reaction 
        /// on focus changing in another Controls.
        /// </summary>
        public event System.EventHandler OnFocusedObjectChanged;

        /// <summary> event that's fire when object changed in current frame controls because 
        /// of object selecting. </summary>
        public event System.EventHandler OnChanged;

        /// <summary> event that's fire before object selecting. </summary>
        public event System.EventHandler OnBeforeSelectionChanged;

        /// <summary> event that's fire after object selecting/deselecting. </summary>
        public event DxAfterSelectionChangedEventHandler OnAfterSelectionChanged;

        /// <summary> event that's fire then frame load is over. </summary>
        public event System.EventHandler OnAfterFrameLoad;

        /// <summary> event that's fire when focused selected object changed. </summary>
        public event System.EventHandler OnSelectedObjectFocused;

        /// <summary>  event that's fire before object appears in selection.</summary>
        public event DxBeforeObjectSelectedEventHandler OnBeforeObjectSelected;

        /// <summary>  event that's fire before available tree expand.</summary>
        public event DxBeforeExpandEventHandler OnBeforeExpand;
        #endregion

        #region components

        protected System.Windows.Forms.Panel pnLeft;
        protected System.Windows.Forms.Panel pnCenter;
        protected System.Windows.Forms.Panel pnRight;
        protected System.Windows.Forms.Label lbAvaliableText;
        protected System.Windows.Forms.Label lbSelectedText;
        protected System.Windows.Forms.ListView lvSelected;
        protected System.Windows.Forms.Panel pnButtonsMove;
        protected System.Windows.Forms.Panel pnButtonsAddRemove;
        protected System.Windows.Forms.TreeView tvAvailable;
        protected System.Windows.Forms.Button btAddAll;
        protected System.Windows.Forms.Button btAdd;
        protected System.Windows.Forms.Button btRemoveAll;
        protected System.Windows.Forms.Button btMoveUp;
        protected System.Windows.Forms.Button btMoveDown;
        protected System.Windows.Forms.ColumnHeader chSelected;
        protected System.Windows.Forms.Button btRemove;
        #endregion
        #region internal variables
        /// <summary> define empty space around edit control, should be less than TextHeight </summary>
        protected const int TEXT_HEIGHT = 18;
        protected const string FICTIVE_NODE_TEXT = "FICTIVE_NODE";

        protected DxIsClearParent m_IsClearParent;
        protected DxGetTreeLevel m_GetTreeLevel;
        protected DxGetSelection m_GetSelection;
        protected DxGetObjectText m_GetAvailableObjectText;
        protected DxGetObjectText m_GetSelectedObjectText;
        protected DxGetObjectImageIndex m_GetAvailableObjectImageIndex;
        protected DxGetObjectImageIndex m_GetSelectedObjectImageIndex;
        protected DxIsLastAvaliableLevel m_IsLastAvaliableLevel;
        protected DxIsAvailableLevel m_IsAvailableLevel;
        protected DxIsAllowAddAll m_IsAllowAddAll;
        protected DxIsMayBeSelected m_IsMayBeSelected;
        protected DxWrapper m_Wrapper;
        protected System.Windows.Forms.ImageList m_CommonImageList;
        protected bool m_LoadChildOnParentExpand;
        protected bool m_ShowAvailableWhenSelectedExist;
        private bool m_ClearOnce;

        protected bool m_FirstCenterPanelResize = true;
        protected bool m_ShowMoveButton = true;
        /// <summary>control config param, it must be invisible</summary>
        protected bool m_ObjectSelectedOnlyOnce = true;
        /// <summary>control config param, it must be invisible</summary>
        protected bool m_MoveAllButtonsEnable = true;
        protected System.Collections.IList m_SelectedLVItems = new System.Collections.ArrayList();
        protected System.Collections.IList m_SelectedTreeParent = new System.Collections.ArrayList();
        protected System.Collections.IList m_SelectedTreeParentNode = new System.Collections.ArrayList();
        protected NxSelectMode m_SelectMode = NxSelectMode.Multiple;
        protected NxModificationMode m_ModificationMode = NxModificationMode.ClearIf;
        #endregion
        #region constructors

        public CxAbstractSelectObjectFromTreeFrame(DxGetTreeLevel getTreeLevel,
            DxGetSelection getSelection,
            DxGetObjectText getAvailableObjectText,
            DxGetObjectText getSelectedObjectText,
            DxGetObjectImageIndex getAvailableObjectImageIndex,
            DxGetObjectImageIndex getSelectedObjectImageIndex,
            DxIsLastAvaliableLevel isLastAvaliableLevel,
            DxIsMayBeSelected isMayBeSelected) {
            InitializeComponent();

            m_GetTreeLevel = getTreeLevel;
            m_GetSelection = getSelection;
            m_GetAvailableObjectText = getAvailableObjectText;
            m_GetSelectedObjectText = getSelectedObjectText;
            m_GetAvailableObjectImageIndex = getAvailableObjectImageIndex;
            m_GetSelectedObjectImageIndex = getSelectedObjectImageIndex;
            m_IsLastAvaliableLevel = isLastAvaliableLevel;
            m_IsMayBeSelected = isMayBeSelected;

            Init();
        }
        #endregion
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #region init
        /// <summary> Method clear control and make some properties innitialised. </summary>
        protected void Init() {

            tvAvailable.Nodes.Clear();
            lvSelected.Items.Clear();

            this.SelectionSorting = System.Windows.Forms.SortOrder.None;

            LayoutControls();
            UpdateListViewColWidth();
            UpdateButtons();
        }
        #endregion
        #region texts support
        /// <summary> Control AvaliableText property support </summary>
        protected void SetText(System.Windows.Forms.Label label, System.Windows.Forms.Label dependedLabel, string text) {
            label.Text = text;
            // Both captions are hidden together only when both are empty, so the tree and the list
            // always start at the same height.
            if (CxUtils.IsEmpty(label.Text) && CxUtils.IsEmpty(dependedLabel.Text)) {
                label.Height = 0;
                dependedLabel.Height = 0;
            } else {
                if (label.Height != TEXT_HEIGHT || dependedLabel.Height != TEXT_HEIGHT) {
                    label.Height = TEXT_HEIGHT;
                    dependedLabel.Height = TEXT_HEIGHT;
                }
            }
        }
        /// <summary> AvaliableText property </summary>
        public string AvaliableText{
            get { return this.lbAvaliableText.Text; }
            set { SetText(lbAvaliableText, lbSelectedText, value); }
        }
        /// <summary> SelectedText property </summary>
        public string SelectedText{
            get { return this.lbSelectedText.Text; }
            set { SetText(lbSelectedText, lbAvaliableText, value); }
        }
        #endregion
        #region internal properties support
        /// <summary> ShowMoveButton property support</summary>
        public bool ShowMoveButton {
            get { return m_ShowMoveButton; }
            set { SetShowMoveButtons(value); }
        }
        /// <summary> LoadChildOnParentExpand property support</summary>
        public bool LoadChildOnParentExpand {
            get { return m_LoadChildOnParentExpand; }
            set { m_LoadChildOnParentExpand = value; }
        }
        /// <summary> ShowAvailableWhenSelectedExist property support</summary>
        public bool ShowAvailableWhenSelectedExist {
            get { return m_ShowAvailableWhenSelectedExist; }
            set { SetShowAvailableWhenSelectedExist(value); }
        }
        /// <summary> ObjectSelectedOnlyOnce property support</summary>
        public bool ObjectSelectedOnlyOnce{
            get { return m_ObjectSelectedOnlyOnce; }
            set { m_ObjectSelectedOnlyOnce = value; }
        }
        /// <summary> SelectionSorting property support</summary>
        public System.Windows.Forms.SortOrder SelectionSorting {
            get { return lvSelected.Sorting; }
            set { lvSelected.Sorting = value; }
        }
        /// <summary> CommonImageList property support </summary>
        public System.Windows.Forms.ImageList CommonImageList{
            get { return m_CommonImageList; }
            set { SetCommonImageList(value); }
        }
        /// <summary> AvailableImageList property support </summary>
        public System.Windows.Forms.ImageList AvailableImageList{
            get { return this.tvAvailable.ImageList; }
            set { this.tvAvailable.ImageList = value; }
        }
        /// <summary> SelectedImageList property support </summary>
        public System.Windows.Forms.ImageList SelectedImageList{
            get {return this.lvSelected.SmallImageList; }
            set { this.lvSelected.SmallImageList = value; }
        }
        /// <summary>Focused (selected) tree node </summary>
        public Object FocusedAvailableObject {
            get {
                if (tvAvailable.SelectedNode == null) return null;
                return tvAvailable.SelectedNode.Tag;
            }
        }
        /// <summary>Focused (selected) item inside selected (right) list </summary>
        public System.Collections.IList FocusedSelectedObject {
            get {
                System.Collections.IList selectedObjects = new System.Collections.ArrayList();
                if (lvSelected.SelectedItems != null) {
                    foreach (ListViewItem lvi in lvSelected.SelectedItems) {
                        selectedObjects.Add(lvi.Tag);
                    }
                }
                return selectedObjects;
            }
        }
        /// <summary> Returns Objects inside selected (right) list </summary>
        public System.Collections.IList SelectedObjects {
            get {
                return GetSelectedObjects();
            }
        }
        /// <summary> Reload available tree.
        /// 
        /// Reload is not same with Refresh - all objects should be updated;
        /// Selection objects influenced to Reload process. </summary>
        public void ReloadAvailableObjects() {
            
            using (PrileRexForm.CxBlockRedraw wr = new PrileRexForm.CxBlockRedraw(this)) {
                using (PrileRexForm.CxWaitCursor wp = new PrileRexForm.CxWaitCursor()) {
                    this.tvAvailable.Nodes.Clear();
                    LoadLevel(null, null);
                    Synhronize();
                    UpdateButtons();
                    SetFocusOnTree();
                }
            }
        }
        /// <summary> define if add all;remove all buttons must be enable
        /// </summary>
        public bool MoveAllButtonsEnable {
            get { return m_MoveAllButtonsEnable; }
            set { SetMoveAllButtonsEnable(value); }
        }
        /// <summary> define control if add all;remove all buttons must be enable
        /// </summary>
        protected void SetMoveAllButtonsEnable(bool state) {
            btAddAll.Enabled = state;
            btRemoveAll.Enabled = state;
            m_MoveAllButtonsEnable = state;
        }
        /// <summary> Available (left) Control </summary>
        public Control AvailableControl{
            get { return tvAvailable; }
        }
        /// <summary> Selected (rigth) Control </summary>
        public Control SelectedControl{
            get {return lvSelected; }
        }
        /// <summary> Reload selected objects.
        /// 
        /// Reload is not same with Refresh - all objects should be updated;
        /// Selection objects influenced to Reload process. </summary>
        public void ReloadSelectedObjects() {
            using (PrileRexForm.CxBlockRedraw wr = new PrileRexForm.CxBlockRedraw(this)) {
                using (PrileRexForm.CxWaitCursor x = new PrileRexForm.CxWaitCursor()) {
                    lvSelected.Items.Clear();
                    if (!this.m_ShowAvailableWhenSelectedExist)
                        ReloadAvailableObjects();
                    SetSelection();

                    Synhronize();
                    UpdateButtons();
                }
            }
        }
        public void Reload() {
            using (PrileRexForm.CxBlockRedraw wr = new PrileRexForm.CxBlockRedraw(this)) {
                using (PrileRexForm.CxWaitCursor wp = new PrileRexForm.CxWaitCursor()) {
                    tvAvailable.Nodes.Clear();
                    lvSelected.Items.Clear();
                    SetSelection();
                    LoadLevel(null, null);
                    Synhronize();
                    UpdateButtons();
                    SetFocusOnTree();
                }
            }
        }

        protected void SetAvailableSelection(System.Collections.IList path) {
            SetTreeSelectionByPath(path);
        }

        protected object SetAvailableSelectionByNamePath(System.Collections.IList path) {
            return SetTreeSelectionByNamePath(path);
        }
        /// <summary> Get path in tree view and set as selected element in selected list.
        /// 
        /// same as MouseClick on selected buttom </summary>
        public void SetSelectionByAvailablePath(System.Collections.IList path) {
            IxSelectable idx = SetTreeSelectionByNamePath(path);
            if (idx != null) {

                TreeNode selectedNode;
                selectedNode = GetNodeByTag(idx);

                AddObjectToSelected(idx, selectedNode);

                Synhronize();
                UpdateButtons();
            }
        }
        /// <summary> Method reload data inside available by saving selected path.
        /// To get selected object and save inside path - GetPathToTreeSelection method.
        /// To select path inside tree - SetTreeSelectionByPath method.
        /// 
        /// Refresh is not same with Reload - selected tvAvail node will not be update. </summary>
        /// <remark>
        /// Refresh is not same with Reload - selected tvAvail node will not be update;
        /// </remark>
        public void RefreshData() {
            System.Collections.IList path = GetPathToTreeSelection();
            Reload();
            SetTreeSelectionByPath(path);
        }
        /// <summary> expand avaliable (left) tree on level.
        /// 
        /// Method set to expand any objects inside avaliable side to level
        /// -1 = expand all;
        /// 0 = expand only first level;
        /// 1 = expand two first level;
        /// 2 = expand thre first level, and so on.
        ///  
        /// </summary>
        public void ExpandAvailableTree(int levelToExpand) {
            if (levelToExpand == -1) {
                tvAvailable.ExpandAll();
                return;
            }
            if (levelToExpand > -1) {
                foreach (TreeNode node in tvAvailable.Nodes) {
                    ExpandNodeToLevel(node, levelToExpand);
                }
            }
        }
        /// <summary> collapse available (left) tree. </summary>
        public void CollapseAvailableTree() {
            tvAvailable.CollapseAll();
        }

        protected void ExpandNodeToLevel(TreeNode node, int level) {
            if (level < 0) return;
            node.Expand();
            foreach (TreeNode child in node.Nodes) {
                ExpandNodeToLevel(child, level - 1);
            }
        }
        protected System.Collections.IList GetSelectedObjects() {
            System.Collections.IList path = new System.Collections.ArrayList();
            foreach (ListViewItem lvi in lvSelected.Items) {
                path.Add(lvi.Tag);
            }
            return path;
        }
        protected System.Collections.IList GetPathToTreeSelection() {
            System.Collections.IList path = new System.Collections.ArrayList();
            System.Collections.IList result = new System.Collections.ArrayList();
            TreeNode node = this.tvAvailable.SelectedNode;
            if (node != null) {
                path.Add(node.Tag);
                while (node.Parent != null) {
                    TreeNode parentNode = node.Parent;
                    path.Add(parentNode.Tag);
                    node = node.Parent;
                }
                // The path is collected from the node up to the root and then reversed, so it runs
                // from the root down.
                for (int i = path.Count - 1; i >= 0; i--) {
                    result.Add(path[i]);
                }
            }
            return result;
        }
        protected void SetTreeSelectionByPath(System.Collections.IList path) {
            TreeNode selectedNode = null;
            TreeNode node;

            foreach (object tag in path) {
                node = this.GetNodeByTag(tag);
                if (node == null) break;

                node.Expand();

                selectedNode = node;
            }
            // If no part of the path matches, the first root node is selected so the tree still
            // has a focused node.
            if (selectedNode == null && this.tvAvailable.Nodes.Count > 0) {
                selectedNode = tvAvailable.Nodes[0];
            }
            if (selectedNode != null) {
                tvAvailable.SelectedNode = selectedNode;
            }
        }
        //get selected object and selected node by tag
        protected IxSelectable SetTreeSelectionByNamePath(System.Collections.IList path, out TreeNode selectedNode) {
            selectedNode = null;
            TreeNode node = null;
            IxSelectable obj = null;
            foreach (string name in path) {

                node = GetNodeByText(node, name);
                if (node != null) {
                    node.Expand();

                    selectedNode = node;
                    obj = (IxSelectable)node.Tag;
                } else {
                    // A path whose first name is not found at this level is retried from the root
                    // without its first element. Each retry is one element shorter, so the
                    // recursion ends.
                    System.Collections.IList newPath = new System.Collections.ArrayList(path);

                    //reset path
                    if (path == null || path.Count <= 0) break;

                    newPath.Remove(path[0]);
                    obj = SetTreeSelectionByNamePath(newPath, out selectedNode);

                    break;
                }
            }
            if (selectedNode == null && this.tvAvailable.Nodes.Count > 0) {
                selectedNode = tvAvailable.Nodes[0];
            }
            if (selectedNode != null) {
                tvAvailable.SelectedNode = selectedNode;
            }
            return obj;
        }
        //get selected object by tag
        protected IxSelectable SetTreeSelectionByNamePath(System.Collections.IList path) {
            TreeNode selectedNode = null;
            return SetTreeSelectionByNamePath(path, out selectedNode);
        }
        protected bool IsMoveButtonsVisible { get { return lvSelected.Sorting == System.Windows.Forms.SortOrder.None && ShowMoveButton; } }
        /// <summary> event </summary>
        protected void DoOnChanged() {
            DoOnFocusedObjectChanged();

            if (OnChanged != null)
                OnChanged(this, EventArgs.Empty);
        }
        /// <summary> event </summary>
        protected void DoOnFocusedObjectChanged() {
            if (OnFocusedObjectChanged != null)
                OnFocusedObjectChanged(this, EventArgs.Empty);
        }
        protected void DoBeforeSelectionChanged() {
            if (OnBeforeSelectionChanged != null)
                OnBeforeSelectionChanged(this, EventArgs.Empty);
        }
        /// <summary> event </summary>
        protected void DoAfterSelectionChanged(System.Collections.IList changedObjects, NxChangedDirection changedDirection) {
            if (OnAfterSelectionChanged != null)
                OnAfterSelectionChanged(this, new CxAfterSelectionChangedEventArgs(changedObjects, changedDirection));
        }

        #endregion
        #region public interfaces

        public virtual void SetFocus() {
            this.Focus();
            if (lvSelected.Items.Count > 0) lvSelected.Focus();
            else tvAvailable.Focus();

            DoOnFocusedObjectChanged();
        }

        /// <summary> delegate that can return level of available elements to label it in
        /// available (left) tree and in selected (right) list. </summary>
        protected DxGetTreeLevel GetTreeLevel {
            get {
                return m_GetTreeLevel;
            }
            set {
                m_GetTreeLevel = value;
            }
        }
        /// <summary> element that could wrap available objects </summary>
        public DxWrapper Wrapper {
            get {
                return m_Wrapper;
            }
            set {
                m_Wrapper = value;
            }
        }
        /// <summary> delegate that can return selected objects to label it in 
        /// available (left) tree and in selected (right) list </summary>
        protected DxGetSelection GetSelection {
            get {
                return m_GetSelection;
            }
            set {
                m_GetSelection = value;
            }
        }
        /// <summary> DxGetObjectText delegate support.  
        /// Delegate that can return available objects labels to show it in 
        /// available (left) tree. </summary>
        protected DxGetObjectText GetAvailableObjectText {
            get {
                return m_GetAvailableObjectText;
            }
            set {
                m_GetAvailableObjectText = value;
            }
        }
        /// <summary> DxGetObjectText delegate support.  
        /// Delegate that can return selected objects labels to show it in
        /// selected (right) list. </summary>
        protected DxGetObjectText GetSelectedObjectText {
            get {
                return m_GetSelectedObjectText;
            }
            set {
                m_GetSelectedObjectText = value;
            }
        }
        /// <summary> DxGetObjectImageIndex delegate support.  
        /// Delegate that can return the image indexes 
        /// for representing available objects labels 
        /// in available(left) tree. </summary>
        protected DxGetObjectImageIndex GetAvailableObjectImageIndex {
            get {
                return m_GetAvailableObjectImageIndex;
            }
            set {
                m_GetAvailableObjectImageIndex = value;
            }
        }
        /// <summary> DxGetObjectImageIndex delegate support.  
        /// Delegate that can return the image indexes 
        /// for representing selected objects labels
        /// in available(left) tree. </summary>
        protected DxGetObjectImageIndex GetSelectedObjectImageIndex {
            get {
                return m_GetSelectedObjectImageIndex;
            }
            set {
                m_GetSelectedObjectImageIndex = value;
            }
        }
        /// <summary> DxIsLastAvaliableLevel delegate support.  
        /// Delegate that can return from available(left) tree objects
        /// that can't be Expanded.
        /// It's like "LEAF" of available(left) tree. </summary>
        protected DxIsLastAvaliableLevel IsLastAvaliableLevel {
            get {
                return m_IsLastAvaliableLevel;
            }
            set {
                m_IsLastAvaliableLevel = value;
            }
        }
        /// <summary> DxIsAvailableLevel delegate support.  
        /// Delegate that can return from available(left) tree objects
        /// that can't ?anything. </summary>
        public DxIsAvailableLevel IsAvailableLevel {
            get {
                return m_IsAvailableLevel;
            }
            set {
                m_IsAvailableLevel = value;
            }
        }
        /// <summary> DxIsMayBeSelected delegate support.  
        /// Delegate that can return from available(left) tree objects
        /// that can't ?anything. </summary>
        protected DxIsMayBeSelected IsMayBeSelected {
            get {
                return m_IsMayBeSelected;
            }
            set {
                m_IsMayBeSelected = value;
            }
        }
        
        /// <summary> DxIsAvailableLevel delegate support. 
        /// Is allow add all objects.
        /// We don`t have guaranty that object that we take
        /// is available object. </summary>
        public DxIsAllowAddAll IsAllowAddAll {
            get {
                return m_IsAllowAddAll;
            }
            set {
                m_IsAllowAddAll = value;
            }
        }
        #endregion

        #region protected methods

        /// <summary> same as SetCommonImageList method. </summary>
        /// <param name="imageList">ImageList.</param>
        protected void SetCommonImageList(System.Windows.Forms.ImageList imageList){
            m_CommonImageList = imageList;
            AvailableImageList = m_CommonImageList;
            SelectedImageList = m_CommonImageList;
        }

        /// <summary> method define direaction for showing panels. </summary>
        /// <param name="show">
        /// bool value to define mean. 
        /// <value>true</value> - show buttons;
        /// <value>false</value> - hide buttons.
        /// </param>
        protected virtual void SetShowMoveButtons(bool show) {
            m_ShowMoveButton = show;
            pnButtonsMove.Visible = IsMoveButtonsVisible;
            LayoutControls();
        }

        /// <summary> Positioning controls.</summary>
        protected virtual void LayoutControls() {
            // The left and right panels share the width left after the center panel. For example,
            // a 388-wide frame with a 40-wide center gets a 174-wide left panel.
            pnLeft.Width = (this.Width - pnCenter.Width) / 2;

            if (!IsMoveButtonsVisible) {
                pnButtonsAddRemove.Top = (pnCenter.Height - lbAvaliableText.Height - pnButtonsAddRemove.Height) / 2 + lbAvaliableText.Height;
            } else {
                // Centers both button panels plus a 10-pixel gap vertically in the space below the
                // caption label.
                pnButtonsAddRemove.Top = (pnCenter.Height - lbAvaliableText.Height - (pnButtonsAddRemove.Height + pnButtonsMove.Height + 10)) / 2 + lbAvaliableText.Height;
                pnButtonsMove.Top = pnButtonsAddRemove.Top + pnButtonsAddRemove.Height + 10;
            }
            UpdateListViewColWidth();

            // The Dock value is set again after the manual positioning above.
            pnCenter.Dock = DockStyle.Left;
        }

        /// <summary> Method contain all methods that're necessary to add control to parent.
        /// Method don't contain "parent.Controls.Add(this)" method use. </summary>
        public override void AddToParent(Control parent) {
            base.AddToParent(parent);
            LayoutControls();
        }
        /// <summary> Method contain all methods that're necessary after focus changed.</summary>
        protected internal override void DoOnFocusedControlChanged(Control oldControl, Control newControl) {
            base.DoOnFocusedControlChanged(oldControl, newControl);
            UpdateMoveButtons();
        }
        /// <summary> Default delegate. Base set text method 
        /// that use ToString method. Method do not work with DxGetObjectText delegates.</summary>
        protected virtual string GetObjectText(object obj) {
            if (obj == null) return "";
            return obj.ToString();
        }
        /// <summary> Method set selection. </summary>
        protected void SetSelection() {
            m_SelectedLVItems.Clear();
            m_SelectedTreeParent.Clear();
            m_SelectedTreeParentNode.Clear();
            lvSelected.Items.Clear();
            if (this.GetSelection != null) {
                System.Collections.IList ril = (System.Collections.IList)this.GetSelection();
                if (ril == null) return;
                foreach (IxSelectable obj in ril) {
                    AddObjectToSelected(obj, null);
                }
            }
            DoAfterSelectionChanged(null, NxChangedDirection.Select);
        }

        /// <summary> Method return object node object by tag that we need. </summary>
        /// <param name="tag">Object.</param>
        public TreeNode GetNodeByTag(object tag) {
            TreeNode node;
            foreach (TreeNode n in this.tvAvailable.Nodes) {
                if (n.Tag != null && tag != null) {
                    // Tags match by CompareTo when both have the same comparable type, otherwise
                    // by Equals. The search is depth first and returns the first match.
                    if ((tag is IComparable && tag.GetType() == n.Tag.GetType() && ((IComparable)tag).CompareTo(n.Tag) == 0)
                        || n.Tag.Equals(tag)) {
                        return n;
                    }
                }
                node = this.GetNodeByTag(n, tag);
                if (node != null) {
                    return node;
                }
            }
            return null;
        }
        /// <summary> Method return object node object by tag that we need. </summary>
        protected TreeNode GetNodeByTag(TreeNode parentNode, object tag) {
            TreeNode resultNode;
            foreach (TreeNode node in parentNode.Nodes) {
                if (node.Tag != null && tag != null) {
                    if ((tag is IComparable && tag.GetType() == node.Tag.GetType() && ((IComparable)tag).CompareTo(node.Tag) == 0)
                        || node.Tag.Equals(tag)) {
                        return node;
                    }
                }
                resultNode = this.GetNodeByTag(node, tag);
                if (resultNode != null) {
                    return resultNode;
                }
            }
            return null;
        }
        /// <summary> Method return object node object by tag that we need. </summary>
        protected TreeNode GetNodeByTag(TreeNodeCollection parent, object tag) {
            TreeNode resultNode;
            foreach (TreeNode node in parent) {
                if (node.Tag != null && tag != null) {
                    if ((tag is IComparable && tag.GetType() == node.Tag.GetType() && ((IComparable)tag).CompareTo(node.Tag) == 0)
                        || node.Tag.Equals(tag)) {
                        return node;
                    }
                }
                resultNode = GetNodeByTag(node, tag);
                if (resultNode != null) {
                    return resultNode;
                }
            }
            return null;
        }
        /// <summary> Method return object node object by text content. </summary>
        protected TreeNode GetNodeByText(TreeNode parent, string text) {
            TreeNodeCollection collection = (parent != null) ? parent.Nodes : this.tvAvailable.Nodes;

            foreach (TreeNode node in collection) {
                // Matching ignores case, so the first of several names that differ only in case
                // wins.
                if (text != null && node.Text.ToUpper() == text.ToUpper()) return node;
            }
            return null;
        }
        /// <summary> Method load all tree data in current. </summary>
        protected void LoadLevel(object parent, TreeNodeCollection nodeCollection) {

            System.Collections.IList collection = null;
            if (m_GetTreeLevel != null) {
                // The root level (parent null) is always requested; a parent reported as a last
                // level gets no children.
                if ((parent != null && !GetIsLastAvaliableLevel(parent)) || parent == null)
                    collection = m_GetTreeLevel(parent);
            }
            if (collection != null) {

                TreeNodeCollection nc;
                TreeNode aNode, aFickNode;
                // Each child either loads its subtree now or gets a placeholder child. The
                // placeholder makes the tree draw an expand sign, and tvAvaliable_BeforeExpand
                // replaces it with real children.
                foreach (object o in collection) {

                    nc = (nodeCollection != null) ? nodeCollection : this.tvAvailable.Nodes;

                    aNode = AddAvailableObject(o, nc);
                    // A level with exactly one item is always loaded and expanded at once, even
                    // when loading on expand is switched on. For example, a root with a single
                    // child opens straight down to the first level that has several items.
                    if (LoadChildOnParentExpand == false || collection.Count == 1) {
                        LoadLevel(o, aNode.Nodes);
                        aNode.Expand();
                    } else if (!GetIsLastAvaliableLevel(o)) {
                        aFickNode = new TreeNode(FICTIVE_NODE_TEXT);
                        aNode.Nodes.Add(aFickNode);
                    }
                }
            }
        }
        #region rile wrapper supports
        /// <summary> Validates match between object and 
        /// available object wrapper interface.  </summary>
        protected object GetWrapper(object obj) {
            if (m_Wrapper != null)
                return m_Wrapper(obj);
            return obj;
        }
        /// <summary> Validates match between object and 
        /// any availables InterfacesBase implementation.  </summary>
        protected TreeNode AddAvailableObject(object obj, TreeNodeCollection parent) {
            int imageIndex = this.AvailableObjectImageIndex(obj);
            TreeNode node = new TreeNode(this.AvailableObjectText(obj), imageIndex, imageIndex);
            node.Tag = GetWrapper(obj);
            parent.Add(node);
            return node;
        }
        /// <summary> Method return text of element. </summary>
        protected string AvailableObjectText(object obj) {
            if (this.m_GetAvailableObjectText == null) return GetObjectText(obj);
            return this.m_GetAvailableObjectText(obj);
        }
        /// <summary> Method return text of element. </summary>
        public string SelectedObjectText(object obj) {
            if (this.GetSelectedObjectText == null) return GetObjectText(obj);
            return GetSelectedObjectText(obj);
        }
        /// <summary> Method return image id of element. </summary>
        protected int AvailableObjectImageIndex(object obj) {
            if (GetAvailableObjectImageIndex == null) return -1;
            return GetAvailableObjectImageIndex(obj);
        }
        /// <summary> Method return image id of element. </summary>
        protected int SelectedObjectImageIndex(object obj) {
            if (GetSelectedObjectImageIndex == null) return -1;
            return GetSelectedObjectImageIndex(obj);
        }
        #endregion

        private void tvAvaliable_BeforeExpand(object sender, TreeViewCancelEventArgs e) {
            PrileRexForm.CxWaitCursor wc = new PrileRexForm.CxWaitCursor();
            try {
                if (this.OnBeforeExpand != null) {
                    IxSelectable idx = null;
                    // The event args are built with a null object when the node is missing. The
                    // tag must be an IxSelectable, or the cast throws.
                    if (e != null && e.Node != null)
                        idx = (IxSelectable)e.Node.Tag;

                    CxBeforeObjectSelectedEventArgs args = new CxBeforeObjectSelectedEventArgs(idx);
                    OnBeforeExpand(this, args);
                    e.Cancel = args.Cancel;
                }
                // Expansion is refused while a removal is in progress (m_DoOperation above zero),
                // so the tree is not reloaded while DoUnselectSelected is still rebuilding it.
                if (e.Cancel || !IsOperationFinished()) {
                    e.Cancel = true;
                    return;
                }

                LoadChildOnExpand(e.Node);
            } finally {
                if (wc != null) {
                    wc.Dispose();
                }
            }
        }
        /// <summary> Method set loads subtree presentation. Method
        /// set to Clear old with and create atuall subtree additional
        /// loosing references, but have actual data inside subtree. </summary>
        /// <param name="parent"> tree node that subtree should be updated </param> 
        protected void LoadChildOnExpand(TreeNode parent) {
            if (m_LoadChildOnParentExpand) {
                try {
                    // Clearing drops the placeholder and any stale children. Old TreeNode
                    // references held elsewhere then point to nodes that are no longer in the
                    // tree.
                    parent.Nodes.Clear();
                    LoadLevel(((IxSelectable)parent.Tag).Object, parent.Nodes);
                } finally {
                    UpdateButtons();
                }
            }
            // Runs even when children were not reloaded, so already selected objects stay hidden
            // after expansion.
            Synhronize();
        }
        /// <summary> DxGetTreeLevel delegate support. </summary>
        protected bool GetIsLastAvaliableLevel(object obj) {
            if (this.IsLastAvaliableLevel == null) return false;
            return IsLastAvaliableLevel(obj);
        }
        /// <summary> DxIsMayBeSelected delegate support. </summary>
        protected bool MayBeSelected(object obj) {
            if (IsMayBeSelected == null) return false;
            return IsMayBeSelected(obj);
        }
        #region unit wrapper
        /// <summary> Work with interface wtit objects. Method add object to selected.</summary>
        protected object AddObjectToSelected(IxSelectable obj, TreeNode node) {
            string text = SelectedObjectText(obj.Object);
            object res = null;
            if (!CxUtils.IsEmpty(text)) {
                int imageIndex = SelectedObjectImageIndex(obj.Object);
                ListViewItem lvi = new ListViewItem(text, imageIndex);
                lvi.Tag = obj;
                lvi.Focused = true;
                lvi.Selected = true;
                res = lvSelected.Items.Add(lvi);

                TreeNode nodeToRegister = (node != null) ? node : GetNodeByTag(obj);
                RegisterSelectedObject(nodeToRegister, lvi);
            }
            return res;
        }
        /// <summary> Method select current object in available tree. </summary> 
        protected object DoSelectSingle(TreeNode nodeToSelect, out bool isCancel, out bool isContinue, bool isMulptipleSelection) {
            isCancel = false;
            isContinue = false;
            if (nodeToSelect == null || nodeToSelect.Tag == null) return null;

            IxSelectable idx = (IxSelectable)nodeToSelect.Tag;
            
            object obj = idx.Object;
            TreeNode node = null;
            if (MayBeSelected(obj)) {
                node = GetNodeByTag(idx);

                
                CxBeforeObjectSelectedEventArgs args = new CxBeforeObjectSelectedEventArgs(idx, isMulptipleSelection);
                if (OnBeforeObjectSelected != null) {
                    OnBeforeObjectSelected(this, args);
                    if (args.Cancel) {
                        isCancel = args.Cancel;
                        return null;
                    }
                }
                using (PrileRexForm.CxBlockRedraw wr = new PrileRexForm.CxBlockRedraw(this)) {

                    // Continue set by the handler skips adding, and the caller then reloads the
                    // whole frame.
                    isContinue = args.Continue;
                    if (!args.Continue) {
                        // With ObjectSelectedOnlyOnce, an object already in the list is skipped.
                        // The check compares references, so an equal but distinct object is still
                        // added.
                        if ((ObjectSelectedOnlyOnce && GetSelectedByTag(args.SelectedObject) == null) ||
                            !ObjectSelectedOnlyOnce) {

                            // During a multiple add, the clear rule in DoBeforeSelect runs only
                            // for the first node because m_ClearOnce is reset. A single add checks
                            // it every time.
                            if (m_ClearOnce && isMulptipleSelection || !isMulptipleSelection) {
                                DoBeforeSelect(nodeToSelect);
                                m_ClearOnce = false;
                            }
                            // The object added is the one in the event args, so a handler may
                            // replace what gets selected.
                            return AddObjectToSelected(args.SelectedObject, node);
                        }
                    }
                }
            }

            return null;
        }
        protected object DoSelectSingle(TreeNode nodeToSelect, out bool isCancel) {
            bool isContinue;
            return DoSelectSingle(nodeToSelect, out isCancel, out isContinue, true);
        }
        /// <summary> Method return is tree do need clear. </summary>
        protected virtual bool DoBeforeSelect(TreeNode node) {

            bool result = false;
            if (node != null && MayBeSelected(((IxSelectable)node.Tag).Object)) {

                // Add keeps the current selection. ClearAlways empties it before each add. ClearIf
                // empties it only when IsClearParent accepts the object.
                switch (m_ModificationMode) {
                    case NxModificationMode.Add:
                        break;

                    case NxModificationMode.ClearAlways:
                        DoUnselectAll();
                        result = true;
                        break;

                    case NxModificationMode.ClearIf:
                        //check parent 
                        if (this.IsClearParent != null && IsClearParent(((IxSelectable)node.Tag).Object)) {
                            DoUnselectAll();
                            result = true;
                        }
                        break;
                }
            }
            return result;
        }

        protected void DoUnselectSingle(ListViewItem item) {
            if (item == null || item.Tag == null) return;

            bool needToSynch = false;
            // The tag must be an IxSelectable or this cast throws.
            object selectedObj = ((IxSelectable)item.Tag).Object;
            if (!this.ShowAvailableWhenSelectedExist) {
                object parentObject = null;
                TreeNode parentNode = null;

                needToSynch = true;

                TreeNodeCollection nodeToClearCollection = null;
                // When the available tree hides selected objects, the stored parent level is
                // rebuilt from the source so the removed object shows up again in the tree.
                parentNode = GetParentNode(item);
                if (parentNode != null) {
                    // The stored parent node may belong to a tree that has since been cleared, so
                    // it is found again by tag in the current tree before its children are
                    // reloaded.
                    parentNode = GetNodeByTag(parentNode.Tag);
                    if (parentNode != null){
                        parentObject = ((IxSelectable)parentNode.Tag).Object;
                        parentNode.Nodes.Clear();
                        nodeToClearCollection = parentNode.Nodes;
                    }   
                }
                // No live parent was found, so the whole root level is rebuilt.
                if (parentNode == null) {
                    this.tvAvailable.Nodes.Clear();
                    nodeToClearCollection = this.tvAvailable.Nodes;
                }
                LoadLevel(parentObject, nodeToClearCollection);
            }

            // Removal from the list happens after the tree reload and before unregistering.
            // Synhronize then hides every object that is still selected.
            lvSelected.Items.Remove(item);
            UnregisterSelectedObject(item);

            if (needToSynch) {
                Synhronize();
            }
        }

        protected void RegisterSelectedObject(TreeNode node, ListViewItem lvItem) {
            m_SelectedLVItems.Add(lvItem);
            // Three parallel lists are kept in step: entry i of each describes the same selected
            // list item. Any add or remove must touch all three at the same index.
            m_SelectedTreeParent.Add((node == null || node.Parent == null) ? tvAvailable.Nodes : node.Parent.Nodes);
            m_SelectedTreeParentNode.Add((node == null || node.Parent == null) ? null : node.Parent);
        }
        protected TreeNodeCollection GetSelectedObjectParent(ListViewItem item) {
            // Parallel lists indexed together: an item missing from m_SelectedLVItems gives
            // IndexOf -1, and the indexer then throws ArgumentOutOfRangeException.
            return (TreeNodeCollection)m_SelectedTreeParent[m_SelectedLVItems.IndexOf(item)];
        }
        protected TreeNode GetParentNode(ListViewItem item) {
            return (TreeNode)m_SelectedTreeParentNode[m_SelectedLVItems.IndexOf(item)];
        }
        /// <summary>
        /// Removes the entry at the same index from all three parallel lists so they stay aligned.
        /// An item that was never registered gives -1, and RemoveAt throws.
        /// </summary>
        protected void UnregisterSelectedObject(ListViewItem item) {
            int i = m_SelectedLVItems.IndexOf(item);
            m_SelectedLVItems.RemoveAt(i);
            m_SelectedTreeParent.RemoveAt(i);
            m_SelectedTreeParentNode.RemoveAt(i);
        }

        protected void DoSelectAll(TreeNode currNode) {
            DoBeforeSelectionChanged();

            // Selects the siblings of the current node. If the current node itself cannot be
            // selected, its children are used instead. currNode must not be null, because
            // MayBeSelected reads currNode.Tag.
            TreeNodeCollection nodes = (currNode != null && currNode.Parent != null) ? currNode.Parent.Nodes : this.tvAvailable.Nodes;
            if (this.m_LoadChildOnParentExpand && currNode != null) {
                currNode.Nodes.Clear();
                LoadLevel(((IxSelectable)currNode.Tag).Object, currNode.Nodes);
                Synhronize();
            }
            if (!MayBeSelected(((IxSelectable)currNode.Tag).Object)) {
                nodes = currNode.Nodes;
            }

            System.Collections.ArrayList changed = new System.Collections.ArrayList();

            bool isCancel = false;
            // Only two levels are walked: each node and its direct children. Deeper descendants
            // are not added.
            foreach (TreeNode n in nodes) {
                // Skipped or cancelled nodes add null entries to the changed list.
                changed.Add(DoSelectSingle(n, out isCancel));
                if (isCancel) break;

                foreach (TreeNode child in n.Nodes) {
                    changed.Add(DoSelectSingle(child, out isCancel));
                    if (isCancel) break;
                }
                if (isCancel) break;
            }

            UpdateButtons();
            UpdateListViewColWidth();
            DoAfterSelectionChanged(changed, NxChangedDirection.Select);
            lvSelected.Focus();
        }

        protected void UpdateListViewColWidth() {
            if (this.lvSelected.Columns.Count < 1) return;
            ColumnHeader col = this.lvSelected.Columns[0];
            // The column is at least as wide as the list client area less 2 pixels. It grows to
            // the widest text plus 15 pixels, so long entries scroll instead of being cut off.
            int maxWidth = this.lvSelected.ClientSize.Width - 2;
            Graphics aGraphics = lvSelected.CreateGraphics();
            try {
                if (aGraphics != null) {
                    int curWidth;
                    foreach (ListViewItem lvi in lvSelected.Items) {
                        curWidth = (int)aGraphics.MeasureString(lvi.Text, lvSelected.Font).Width + 15;
                        if (maxWidth < curWidth) {
                            maxWidth = curWidth;
                        }
                    }
                }
                col.Width = maxWidth;
            } finally {
                if (aGraphics != null) {
                    aGraphics.Dispose();
                }
            }
        }
        /// <summary> return control Selected by tag. </summary>
        public ListViewItem GetSelectedByTag(object tag) {
            foreach (ListViewItem lvi in this.lvSelected.Items) {
                if (lvi.Tag == tag) return lvi;
            }
            return null;
        }
        /// <summary>  ShowAvailableWhenSelectedExist property support </summary>
        protected void SetShowAvailableWhenSelectedExist(bool show) {
            m_ShowAvailableWhenSelectedExist = show;
        }
        /// <summary> Update buttons on control </summary>
        protected virtual void UpdateButtons() {

            btAdd.Enabled = AllowAddSingle();
            btAddAll.Enabled = AllowAddAll();
            btRemove.Enabled = lvSelected.SelectedIndices.Count > 0;
            btRemoveAll.Enabled = !IsHideAllButtons() && lvSelected.Items.Count > 0;
            UpdateMoveButtons();
        }

        protected virtual bool AllowAddAll() {
            bool needAllow = false;
            if (tvAvailable.SelectedNode != null && m_IsAllowAddAll != null) {
                needAllow = m_IsAllowAddAll(((IxSelectable)tvAvailable.SelectedNode.Tag).Object);
            }
            // The Add All button requires both the delegate's consent for the focused node and a
            // mode other than Single.
            return needAllow && !IsHideAllButtons() && tvAvailable.Nodes.Count > 0;
        }
        protected virtual bool AllowAddSingle() {
            object selectedObject = null;
            if (tvAvailable.SelectedNode != null) {
                selectedObject = (IxSelectable)tvAvailable.SelectedNode.Tag;
            }
            // Without an IsAvailableLevel delegate, single add is never enabled. The delegate
            // receives the IxSelectable tag, not its inner object.
            return IsAvailableLevel != null && IsAvailableLevel(selectedObject);
        }
        /// <summary> Update buttons to manage move selected item </summary>
        protected void UpdateMoveButtons() {
            // Move buttons are disabled while the available tree holds focus, even if list items
            // are selected.
            btMoveUp.Enabled = lvSelected.SelectedIndices.Count > 0 && !(tvAvailable == PrileRexForm.ActiveFocusedControl);
            btMoveDown.Enabled = lvSelected.SelectedIndices.Count > 0 && !(tvAvailable == PrileRexForm.ActiveFocusedControl);
        }
        #endregion
        #endregion
        #region work with selections
        /// <summary>  Method unselect one or more selected items in selected (right) list. </summary>
        protected void DoUnselectSelected() {

            int selectedItemIndex = -1;
            System.Collections.IList path = GetPathToTreeSelection();
            try {
                // Marks a removal in progress; tree expansion is refused until EndOperation brings
                // the count back to zero.
                BeginOperation();
                DoBeforeSelectionChanged();
                foreach (ListViewItem lvi in lvSelected.SelectedItems) {
                    // The first selected index is saved so a neighbouring item can be selected
                    // after removal. For example, if items 4 and 5 of 6 are removed, index 4 is
                    // clamped to 3, the new last item.
                    if (selectedItemIndex == -1) selectedItemIndex = lvSelected.SelectedIndices[0];
                    DoUnselectSingle(lvi);
                }
            } finally {
                EndOperation();

                //set selection
                if (selectedItemIndex != -1 && lvSelected.Items.Count > 0) {
                    selectedItemIndex = ((selectedItemIndex > lvSelected.Items.Count - 1) ? lvSelected.Items.Count - 1 : selectedItemIndex);
                    lvSelected.Items[selectedItemIndex].Selected = true;
                }

                //set focus
                if (path != null) {
                    SetAvailableSelection(path);
                }

                DoAfterSelectionChanged(null, NxChangedDirection.UnSelect);
                UpdateButtons();
            }
        }
        int m_DoOperation = 0;
        void BeginOperation() {
            m_DoOperation++;
        }
        void EndOperation() {
            m_DoOperation--;
        }
        bool IsOperationFinished() {
            return m_DoOperation == 0;
        }
        /// <summary> Method unselect all selected items in selected (right) list. </summary>
        public void DoUnselectAll() {
            int selectedItemIndex = -1;

            try {
                DoBeforeSelectionChanged();
                // Enumerates the live Items collection while DoUnselectSingle removes from it.
                // Enumeration here relies on ListView collection behaviour, not on a copy.
                foreach (ListViewItem lvi in lvSelected.Items) {
                    if (selectedItemIndex == -1 && lvSelected.SelectedIndices.Count > 0)
                        selectedItemIndex = lvSelected.SelectedIndices[0];
                    DoUnselectSingle(lvi);
                }
            } finally {
                //set selection
                if (selectedItemIndex != -1 && lvSelected.Items.Count > 0) {
                    selectedItemIndex = ((selectedItemIndex > lvSelected.Items.Count - 1) ? lvSelected.Items.Count - 1 : selectedItemIndex);
                    lvSelected.Items[selectedItemIndex].Selected = true;
                }
                UpdateButtons();

                DoAfterSelectionChanged(null, NxChangedDirection.UnSelect);

                this.tvAvailable.Focus();
            }
        }
        #endregion
        #region syncro methods
        TreeNodeCollection GetTreeNodeCollection(TreeNodeCollection parent) {
            if (parent != null && parent.Count > 0) {
                TreeNode parentForParent = parent[0].Parent;
                if (parentForParent != null) {
                    parentForParent = GetNodeByTag(parentForParent.Tag);
                    if (parentForParent != null) return parentForParent.Nodes;
                } else {
                    return this.tvAvailable.Nodes;
                }
            }
            return parent;
        }
        /// <summary> Method synchronise tree_inside_available(left) and tree_inside_selected(right). It's inside selected(right)
        /// tree-list data. All is work in pair with method RegisterSelectedObject. </summary>
        protected void Synhronize() {
            try {
                TreeNode tnFound = null;
                // Walks the register rather than the list view, so only objects added through
                // RegisterSelectedObject are hidden in the tree.
                for (int i = 0; i < m_SelectedLVItems.Count; i++) {
                    // When selected objects may also stay visible on the left, nothing is removed
                    // from the tree.
                    if (!ShowAvailableWhenSelectedExist) {
                        tnFound = GetNodeByTag(((ListViewItem)m_SelectedLVItems[i]).Tag);
                        if (tnFound != null) {
                            TreeNodeCollection nodes = null;
                            if (tnFound.Parent != null) {
                                nodes = tnFound.Parent.Nodes;
                            } else {
                                nodes = this.tvAvailable.Nodes;
                            }
                            nodes.Remove(tnFound);
                        }
                    }
                }
            } finally {
                UpdateListViewColWidth();
                UpdateButtons();
            }
        }

        #endregion
        #region move selected
        /// <summary> move up selected item in selected list </summary>
        protected virtual void SelectedMoveUp() {
            CxWinUtils.MoveSelectedItems(lvSelected, -1);
        }
        private void Object_KeyDown(object sender, KeyEventArgs e) {
            // The space key adds from the tree or removes from the list. The handlers ignore the
            // event args, so null is passed.
            if (e.KeyValue == 32) {//space
                if (sender == tvAvailable) {
					this.btAdd_Click(sender, null);
				}else{
					this.btRemove_Click(sender, null);
				}
			}
        }

        /// <summary> move down selected item in selected list </summary>
        protected virtual void SelectedMoveDown() {
            CxWinUtils.MoveSelectedItems(lvSelected, 1);
        }
        #endregion
        #region events
        ///<summary> event.</summary>
        private void btAdd_Click(object sender, System.EventArgs e) {
            AddOneRow();
        }
        ///<summary> event.</summary>
        private void tvAvaliable_DoubleClick(object sender, System.EventArgs e) {
            AddOneRow();
        }
        /// <summary> Add current selection. </summary>
        private void AddOneRow() {
            TreeNode n = this.tvAvailable.SelectedNode;
            if (n == null) return;

            PrileRexForm.CxWaitCursor wc = new PrileRexForm.CxWaitCursor();
            try {
                System.Collections.IList path = GetPathToTreeSelection();
                bool clearDone = false;
                // Calls the delegate with no null check, so IsLastAvaliableLevel must be set
                // before items are added.
                if (this.IsLastAvaliableLevel(((IxSelectable)n.Tag).Object)) {
                    clearDone = DoBeforeSelect(n);
                    
                    DoBeforeSelectionChanged();

                    System.Collections.ArrayList changedObjects = new System.Collections.ArrayList();
                    bool isCancel, isContinue;
                    changedObjects.Add(DoSelectSingle(n, out isCancel, out isContinue, false));

                    if (!isCancel) {

                        Synhronize();
                        DoAfterSelectionChanged(changedObjects, NxChangedDirection.Select);
                    }
                    if (isContinue) {
                        Reload();
                    }
                } else {
                    // A node that is not a last level adds all its items instead, when the
                    // available-level rule allows it. Without that rule nothing is added.
                    if (IsAvailableLevel != null && IsAvailableLevel(((IxSelectable)n.Tag).Object)) AddAllRows();
                }
                if (clearDone && path != null) {
                    SetAvailableSelection(path);
                }

                DoAfterReleaseButton();
            } finally {
                if (wc != null) {
                    wc.Dispose();
                }
            }
        }
        /// <summary> event.</summary>
        private void AddAllRows() {
            PrileRexForm.CxWaitCursor wc = new PrileRexForm.CxWaitCursor();
            try {
                CxBeforeObjectSelectedEventArgs args;
                // Requires a selected tree node; with none selected this line throws.
                args = new CxBeforeObjectSelectedEventArgs((IxSelectable)this.tvAvailable.SelectedNode.Tag, false);

                if (OnBeforeObjectSelected != null) {
                    OnBeforeObjectSelected(this, args);
                    if (args.Cancel) {
                        return;
                    }
                }
                System.Collections.IList path = null;
                try {
                    // Tells DoSelectSingle to run the clear rule once, for the first node only.
                    // The finally block resets it even if selection throws.
                    m_ClearOnce = true;
                    using (PrileRexForm.CxBlockRedraw wr = new PrileRexForm.CxBlockRedraw(this)) {
                        
                        path = GetPathToTreeSelection();
                        DoSelectAll(tvAvailable.SelectedNode);
                        Synhronize();
                        SetFocus();
                    }
                } finally {
                    if (path != null) {
                        SetAvailableSelection(path);
                    }
                    m_ClearOnce = false;
                }
                DoAfterReleaseButton();
            } finally {
                if (wc != null) {
                    wc.Dispose();
                }
            }
        }
        private void DoAfterReleaseButton() {
            if (m_FocusedControl is Control) {
                ((Control)m_FocusedControl).Focus();
            }
        }
        /// <summary> last focused control</summary>
        public object FocusedControl { get { return m_FocusedControl; } }
        /// <summary> event.</summary>
        private void btAddAll_Click(object sender, System.EventArgs e) {
            AddAllRows();
        }
        /// <summary> event.</summary>
        private void btRemove_Click(object sender, System.EventArgs e) {
            RemoveSelected();
        }
        /// <summary> Remove all selected. </summary>
        private void RemoveSelected() {
            using (PrileRexForm.CxBlockRedraw wr = new PrileRexForm.CxBlockRedraw(this)) {
                using (PrileRexForm.CxWaitCursor wc = new PrileRexForm.CxWaitCursor()) {
                    this.DoUnselectSelected();
                }
            }
            DoAfterReleaseButton();
        }
        /// <summary> event.</summary>
        private void btRemoveAll_Click(object sender, System.EventArgs e) {
            using (PrileRexForm.CxBlockRedraw wr = new PrileRexForm.CxBlockRedraw(this)) {
                using (PrileRexForm.CxWaitCursor wc = new PrileRexForm.CxWaitCursor()) {
                    System.Collections.IList path = null;
                    try {
                        path = GetPathToTreeSelection();
                        
                        // Blocks tree expansion while everything is removed, in the same way as
                        // BeginOperation.
                        ++m_DoOperation;
                        DoUnselectAll();

                    } finally {
                        m_DoOperation--;
                        if (path != null) {
                            SetAvailableSelection(path);
                        }
                    }
                }
            }
            DoAfterReleaseButton();
        }
        /// <summary> event.</summary>
        private void btMoveUp_Click(object sender, System.EventArgs e) {
            this.SelectedMoveUp();
            DoAfterReleaseButton();
        }
        /// <summary> event.</summary>
        private void btMoveDown_Click(object sender, System.EventArgs e) {
            this.SelectedMoveDown();
            DoAfterReleaseButton();
        }
        /// <summary> event. </summary>
        private void lvSelected_DoubleClick(object sender, System.EventArgs e) {
            RemoveSelected();
        }
        /// <summary> event. </summary>
        private void CxAbstractSelectObjectFromTreeFrame_Resize(object sender, System.EventArgs e) {
            this.LayoutControls();
            this.UpdateListViewColWidth();
        }
        /// <summary> event. </summary>
        private void CxAbstractSelectObjectFromTreeFrame_Load(object sender, System.EventArgs e) {
            this.LayoutControls();
            Reload();
            DoAfterFrameLoad();
        }
        /// <summary> Set all controls to empty state. </summary>
        protected void ClearAllControls() {
            this.tvAvailable.Nodes.Clear();
            this.lvSelected.Clear();
            this.m_SelectedLVItems.Clear();
            this.m_SelectedTreeParent.Clear();
            this.m_SelectedTreeParentNode.Clear();
        }
        /// <summary> Set available control to empty state. </summary>
        public void ClearAvailableControl() {
            if (this.tvAvailable != null) {
                this.tvAvailable.Nodes.Clear();
                UpdateButtons();
            }
        }
        /// <summary> Method set focus in available tree.</summary>
        protected virtual void SetFocusOnTree() {
            if (this.tvAvailable.Nodes.Count > 0) {
                this.tvAvailable.SelectedNode = this.tvAvailable.Nodes[0];
            }
            this.tvAvailable.Focus();
        }
        private object m_FocusedControl = null;
        private void lvSelected_Enter(object sender, System.EventArgs e) {
            m_FocusedControl = sender;
            DoOnFocusedObjectChanged();
        }
        private void tvAvaliable_Enter(object sender, System.EventArgs e) {
            m_FocusedControl = sender;
            DoOnFocusedObjectChanged();
        }
        private void btMoveUp_Enter(object sender, System.EventArgs e) {
            DoOnFocusedObjectChanged();
        }
        private void btMoveDown_Enter(object sender, System.EventArgs e) {
            DoOnFocusedObjectChanged();
        }
        private void lvSelected_Leave(object sender, System.EventArgs e) {
        }
        private void tvAvaliable_Leave(object sender, System.EventArgs e) {
        }
        private void lvSelected_SelectedIndexChanged(object sender, System.EventArgs e) {
            UpdateButtons();
            this.DoOnChanged();
            this.DoOnSelectedObjectFocused();
        }
        private void tvAvaliable_Click(object sender, System.EventArgs e) {
            UpdateButtons();
            this.DoOnChanged();
        }
        private void tvAvaliable_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e) {
            UpdateButtons();
            this.DoOnChanged();
            this.DoOnSelectedObjectFocused();
        }
        private void CxAbstractSelectObjectFromTreeFrame_SizeChanged(object sender, System.EventArgs e) {
            this.LayoutControls();
            this.UpdateListViewColWidth();
        }
        private void pnCenter_SizeChanged(object sender, System.EventArgs e) {
            // Layout is redone only on the first resize of the center panel. Later size changes go
            // through the frame's own resize handlers.
            if (m_FirstCenterPanelResize) {
                m_FirstCenterPanelResize = false;
                this.LayoutControls();
            }
        }
        public virtual void DoAfterFrameLoad() {
            if (OnAfterFrameLoad != null)
                OnAfterFrameLoad(this, EventArgs.Empty);
        }
        public virtual void DoOnSelectedObjectFocused() {
            if (OnSelectedObjectFocused != null)
                OnSelectedObjectFocused(this, EventArgs.Empty);
        }
        #endregion
        #region select mode+modification mode support
        public NxModificationMode ModificationMode { get { return m_ModificationMode; } set { m_ModificationMode = value; } }
        public NxSelectMode SelectMode { get { return m_SelectMode; } set { m_SelectMode = value; UpdateButtons(); } }
        public DxIsClearParent IsClearParent { get { return m_IsClearParent; } set { m_IsClearParent = value; } }
        private bool IsHideAllButtons() { return m_SelectMode == NxSelectMode.Single; }
        
        #endregion
        private void btAdd_Enter(object sender, EventArgs e) {
            // Entering the Add button clears the remembered control, so DoAfterReleaseButton
            // restores no focus.
            m_FocusedControl = null;
            DoOnFocusedObjectChanged();
        }

    }
}
