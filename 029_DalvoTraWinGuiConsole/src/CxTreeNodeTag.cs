/*
 * Links repository applications and objects to WinForms TreeNodes, so that one repository item can
 * show up as a node in several TreeViews. The same tag is stored on the item's Tag and on each
 * node built for it, and FindNode picks the node that belongs to a given view. The Add*Node
 * factories give new nodes a placeholder child, so children can be loaded when a node is expanded.
 * The Refresh methods bring node text, icons and child order back in line with the repository.
 * ClearNodeTags unregisters nodes before they are dropped, and icon indexes come from console
 * attributes resolved through the main form's image controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using DalvoTra.Utils;
using DalvoTra.WinUtils;
using DalvoTra.Repository;
using DevExpress.XtraGrid;

namespace DalvoTra.WinGuiConsole
{
    /// <summary>
    /// The same instance is shared by the repository item and by all tree nodes that display it, so
    /// a change made through one node's tag is seen by every view.
    /// </summary>
    public class CxTreeNodeTag
    {
        /// <summary>
        /// Only the text the user sees on a placeholder child; IsNotChildrenLoaded recognises
        /// placeholders by the m_IsDummyNode flag, not by this text.
        /// </summary>
        protected const string DUMMY_NODE_TEXT = "Children were not loaded";

        /// <summary>
        /// The public constructors set at most one of m_Application and m_Object; a placeholder tag
        /// leaves both null.
        /// </summary>
        protected CxRepositoryApplication m_Application;
        protected CxRepositoryObject m_Object;
        protected bool m_IsDummyNode;
        /// <summary>
        /// Holds the TreeNodes that currently display this tag, normally one per TreeView;
        /// FindNode, the parameterless refresh methods and the Nodes property all read it.
        /// </summary>
        protected ArrayList m_Nodes = new ArrayList();

        protected CxTreeNodeTag() {}

        public CxTreeNodeTag(CxRepositoryApplication app) : this()
        {
            m_Application = app;
            m_Object = null;
        }

        public CxTreeNodeTag(CxRepositoryObject obj) : this()
        {
            m_Application = null;
            m_Object = obj;
        }

        /// <summary>
        /// Turns the given node into the "children not loaded" placeholder: it marks the tag as a
        /// dummy, overwrites the node text and registers the node.
        /// </summary>
        public CxTreeNodeTag(TreeNode treeNode) : this()
        {
            m_Application = null;
            m_Object = null;

            m_IsDummyNode = true;
            treeNode.Text = DUMMY_NODE_TEXT;
            AddNode(treeNode);
        }

        public void AddNode(TreeNode node)
        {
            // Null nodes and nodes already in the list are ignored, so calling this again for the
            // same node does not add a second entry.
            if (node != null && m_Nodes.IndexOf(node) < 0) {
                m_Nodes.Add(node);
            }
        }

        public void RemoveNode(TreeNode node)
        {
            if (node != null) {
                m_Nodes.Remove(node);
            }
        }

        protected CxRepositoryApplication GetApplication()
        {
            return m_Application;
        }

        protected CxRepositoryObject GetObject()
        {
            return m_Object;
        }

        /// <summary>
        /// The object's repository wins over the application's; a placeholder tag has neither, so
        /// the result is null.
        /// </summary>
        protected CxRepository GetRepository()
        {
            if (this.Object == null) {
                if (this.Application == null) {
                    return null;
                }
                else {
                    return this.Application.Repository;
                }
            }
            else {
                return this.Object.Repository;
            }
        }

        /// <summary>
        /// The application is checked first; for tags built by the public constructors only one of
        /// the two fields can be non-null anyway.
        /// </summary>
        protected IxDisplayable GetDisplayable()
        {
            if (m_Application != null) {
                return m_Application;
            }
            if (m_Object != null) {
                return m_Object;
            }
            return null;
        }

        protected IxRepositoryActionOwner GetActionOwner()
        {
            if (m_Application != null) {
                return m_Application;
            }
            if (m_Object != null) {
                return m_Object;
            }
            return null;
        }

        /// <summary>
        /// Returns the first registered node whose TreeView matches, or null if there is none. A
        /// node that has not yet been added to a view has a null TreeView, so passing null finds
        /// such a detached node.
        /// </summary>
        public TreeNode FindNode(TreeView nodeOwner)
        {
            TreeNode result = null;
            foreach (TreeNode node in m_Nodes) {
                if (node.TreeView == nodeOwner) {
                    result = node;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Same lookup as FindNode, but throws ExException instead of returning null, for callers
        /// that require the node to exist.
        /// </summary>
        public TreeNode GetNode(TreeView nodeOwner)
        {
            TreeNode result = FindNode(nodeOwner);
            if (result == null) {
                throw new ExException("CxTreeNodeTag: TreeNode for the specified TreeView not found.");
            }
            return result;
        }

        /// <summary>
        /// Returns a copy, so callers can loop over it while RemoveNode changes m_Nodes.
        /// </summary>
        protected TreeNode[] GetNodes()
        {
            TreeNode[] result = new TreeNode[m_Nodes.Count];
            m_Nodes.CopyTo(result);
            return result;
        }

        public bool IsApplication()
        {
            return m_Application != null;
        }

        public bool IsObject()
        {
            return m_Object != null;
        }

        public bool IsDummyNode()
        {
            return m_IsDummyNode;
        }

        /// <summary>
        /// True only when the view's node has exactly one child and that child's tag is a
        /// placeholder; once real children have been built, or the node has none, this returns
        /// false.
        /// </summary>
        public bool IsNotChildrenLoaded(TreeView treeView)
        {
            TreeNode node = FindNode(treeView);
            return node != null && node.Nodes.Count == 1 && GetTag(node.Nodes[0]).IsDummyNode();
        }

        /// <summary>
        /// Returns null, not an exception, when the node is null, has no Tag, or its Tag is of
        /// another type.
        /// </summary>
        public static CxTreeNodeTag GetTag(TreeNode treeNode)
        {
            if (treeNode == null || treeNode.Tag == null || !(treeNode.Tag is CxTreeNodeTag)) {
                return null;
            }
            else {
                return treeNode.Tag as CxTreeNodeTag;
            }
        }

        public static CxTreeNodeTag GetTag(CxRepositoryApplication app)
        {
            if (app == null || app.Tag == null || !(app.Tag is CxTreeNodeTag)) {
                return null;
            }
            else {
                return app.Tag as CxTreeNodeTag;
            }
        }

        public static CxTreeNodeTag GetTag(CxRepositoryObject obj)
        {
            if (obj == null || obj.Tag == null || !(obj.Tag is CxTreeNodeTag)) {
                return null;
            }
            else {
                return obj.Tag as CxTreeNodeTag;
            }
        }

        /// <summary>
        /// Adds a placeholder only to a node with no children and returns the placeholder's tag; if
        /// the node already has children, it changes nothing and returns null.
        /// </summary>
        public static CxTreeNodeTag AddDummyNode(TreeNode treeNode)
        {
            if (treeNode.Nodes.Count == 0) {
                TreeNode node = new TreeNode();
                node.Tag = new CxTreeNodeTag(node);
                treeNode.Nodes.Add(node);

                return GetTag(node);
            }
            return null;
        }

        /// <summary>
        /// Reuses the tag already stored on the application, so building the same application in a
        /// second TreeView just registers one more node on that tag. An application node always
        /// gets a placeholder, because its children are not checked here.
        /// </summary>
        public static CxTreeNodeTag AddApplicationNode(TreeNodeCollection nodes, CxRepositoryApplication app)
        {
            CxTreeNodeTag tag = GetTag(app);
            if (tag == null) {
                tag = new CxTreeNodeTag(app);
                app.Tag = tag;
            }

            TreeNode node = new TreeNode(app.DisplayName);
            tag.AddNode(node);
            node.Tag = tag;
            node.ImageIndex = CxTreeNodeTag.GetImageIndex(app);
            node.SelectedImageIndex = node.ImageIndex;

            AddDummyNode(node);

            nodes.Add(node);

            return GetTag(node);
        }

        /// <summary>
        /// An object is shown only if it is non-null, IsVisible, not marked by the IsHiddenInTree
        /// console attribute, and either open or allowed by the ShowClosedObjectsInTree option,
        /// which defaults to true. Example: a visible, closed object with that option set to false
        /// returns false.
        /// </summary>
        public static bool IsObjectVisibleInTree(CxRepositoryObject obj)
        {
            bool showClosedObjects = CxConsoleOptions.GetInstanceBoolOption("ShowClosedObjectsInTree", true);
            bool isHiddenInTree = false;
            if (obj != null && obj.HasConsoleAttr("IsHiddenInTree")) {
                isHiddenInTree = CxUtils.ParseBool(obj.GetConsoleAttr("IsHiddenInTree"));
            }
                
            if (obj != null && obj.IsVisible)
                if (!obj.IsClosed || showClosedObjects)
                    return !isHiddenInTree;
            return false;
        }

        /// <summary>
        /// Closed objects never report children, and the IsLastTreeLevel attribute stops the tree
        /// at this level. Before loading, the object's HasVisibleChildrenToLoad is used; after
        /// loading, the result is true only if at least one loaded child passes
        /// IsObjectVisibleInTree.
        /// </summary>
        public static bool IsObjectHaveChildren(CxRepositoryObject obj)
        {
            if (obj != null && !obj.IsClosed) {
                if (CxUtils.ParseBool(obj.FindConsoleAttr("IsLastTreeLevel")))
                    return false;
                if (!obj.ChildrenLoaded) {
                    return obj.HasVisibleChildrenToLoad;
                }
                else {
                    for (int i = 0; i < obj.LoadedObjects.Count; i++) {
                        if (IsObjectVisibleInTree(obj.LoadedObjects[i])) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Appends " (Read-Only)" only for a lock node that another user has locked and that is
        /// still open; a null object gives an empty string.
        /// </summary>
        public static string GetNodeText(CxRepositoryObject obj)
        {
            string result = "";
            if (obj != null) {
                result = obj.Name;
                if (obj.IsLockNode && obj.IsLockedByAnotherUser && !obj.IsClosed) {
                    result += " (Read-Only)";
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null and adds nothing when the object is hidden in the tree. A placeholder child
        /// is added only when IsObjectHaveChildren says there is something to expand.
        /// </summary>
        public static CxTreeNodeTag AddObjectNode(TreeNodeCollection nodes, CxRepositoryObject obj)
        {
            CxTreeNodeTag tag = null;
            if (IsObjectVisibleInTree(obj)) {
                tag = GetTag(obj);
                if (tag == null) {
                    tag = new CxTreeNodeTag(obj);
                    obj.Tag = tag;
                }

                TreeNode node = new TreeNode(GetNodeText(obj));
                tag.AddNode(node);
                node.Tag = tag;
                node.ImageIndex = GetImageIndex(obj);
                node.SelectedImageIndex = node.ImageIndex;

                if (IsObjectHaveChildren(obj)) {
                    AddDummyNode(node);
                }

                nodes.Add(node);
            }
            return tag;
        }

        /// <summary>
        /// Refreshes this object's node in each view the tag is registered in, using each node's
        /// own TreeView.
        /// </summary>
        public void RefreshObjectNodes()
        {
            if (this.Nodes == null) {
                return;
            }
            for (int i = 0; i < this.Nodes.Length; i++) {
                if (this.Nodes[i] != null) {
                    CxTreeNodeTag.RefreshObjectNode(this.Object, this.Nodes[i].TreeView);
                }
            }
        }

        /// <summary>
        /// Updates text and icon in place. If the object now has children but the node is empty, it
        /// adds a placeholder and collapses the node. If the object has no children, it unregisters
        /// the child tags before clearing the children. A node that already has real children keeps
        /// them.
        /// </summary>
        public static void RefreshObjectNode(CxRepositoryObject obj, TreeView treeView)
        {
            if (IsObjectVisibleInTree(obj)) {
                CxTreeNodeTag tag = CxTreeNodeTag.GetTag(obj);
                if (tag != null) {
                    TreeNode node = tag.FindNode(treeView);
                    if (node != null) {
                        node.Text = GetNodeText(obj);
                        node.ImageIndex = GetImageIndex(obj);
                        node.SelectedImageIndex = node.ImageIndex;
                        if (IsObjectHaveChildren(obj)) {
                            if (node.Nodes.Count == 0) {
                                AddDummyNode(node);
                                node.Collapse();
                            }
                        }
                        else {
                            ClearNodeTags(node.Nodes);
                            node.Nodes.Clear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the state in priority order Closed, then Invalid, then Warning. For example, a
        /// closed object that is also invalid gets the Closed image.
        /// </summary>
        public static int GetImageIndex(IxDisplayable obj)
        {
            NxObjectImageType imageType = NxObjectImageType.Normal;
            if (obj is CxRepositoryObject) {
                if (((CxRepositoryObject)obj).IsClosed) {
                    imageType = NxObjectImageType.Closed;
                }
                else if (!((CxRepositoryObject)obj).IsValid) {
                    imageType = NxObjectImageType.Invalid;
                }
                else if (((CxRepositoryObject)obj).IsWarning) {
                    imageType = NxObjectImageType.Warning;
                }
            }
            return GetImageIndex(obj, imageType);
        }

        /// <summary>
        /// Maps the image type to a console attribute name. A missing or negative specialised index
        /// falls back to IconIndex: a Warning object with an empty WarningIconIndex and an
        /// IconIndex of "3" resolves with index 3. Returns -1 when no main form instance exists.
        /// </summary>
        public static int GetImageIndex(IxDisplayable obj, NxObjectImageType imageType)
        {
            int result = -1;
            if (CxConsoleMainForm.Instance != null) {
                string indexName = "IconIndex";
                if (obj is CxRepositoryObject) {
                    if (imageType == NxObjectImageType.Closed) {
                        indexName = "ClosedIconIndex";
                    }
                    else if (imageType == NxObjectImageType.Invalid) {
                        indexName = "InvalidIconIndex";
                    }
                    else if (imageType == NxObjectImageType.Warning) {
                        indexName = "WarningIconIndex";
                    }
                }
                // ParseInt with a default of -1 turns a missing or non-numeric attribute into -1,
                // which triggers the IconIndex fallback below.
                int index = CxUtils.ParseInt(obj.GetConsoleAttr(indexName), -1);
                if (index < 0 && imageType != NxObjectImageType.Normal) {
                    index = CxUtils.ParseInt(obj.GetConsoleAttr("IconIndex"), -1);
                }
                string folder = obj.GetApplication().Folder;
                string assemblyName = obj.GetConsoleAttr("ImageFormAssemblyName");
                string classname = obj.GetConsoleAttr("ImageFormClassName");
                string imageListName = obj.GetConsoleAttr("IconImageListName");
                result = GetImageController().GetImageIndex(folder, assemblyName, classname, imageListName, index);
            }
            return result;
        }

        /// <summary>
        /// Resolves an icon from a class code's console attributes instead of from an object
        /// instance; returns -1 if the code is empty, the repository is unavailable, IconIndex is
        /// absent or negative, or no application is found for the code.
        /// </summary>
        public static int GetImageIndex(string classCd)
        {
            if (CxUtils.NotEmpty(classCd) && CxConsoleMainForm.Instance != null && CxConsoleMainForm.Instance.Repository != null) {
                NameValueCollection nvCol = CxConsoleMainForm.Instance.Repository.GetClassConsoleAttrList(classCd);
                int index = CxUtils.ParseInt(nvCol["IconIndex"], -1);
                if (index >= 0) {
                    CxRepositoryApplication app = CxConsoleMainForm.Instance.Repository.GetApplication(classCd);
                    if (app != null) {
                        string folder = app.Folder;
                        string assemblyName = nvCol["ImageFormAssemblyName"];
                        string classname = nvCol["ImageFormClassName"];
                        string imageListName = nvCol["IconImageListName"];
                        return GetImageController().GetImageIndex(folder, assemblyName, classname, imageListName, index);
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Reads from CxConsoleMainForm.Instance without a null check, so callers must make sure
        /// the main form exists.
        /// </summary>
        public static CxImageController GetImageController()
        {
            return CxConsoleMainForm.Instance.ObjectImages;
        }

        /// <summary>
        /// Searches only the given collection, not deeper levels, comparing objects by reference.
        /// </summary>
        public static CxTreeNodeTag FindTag(TreeNodeCollection nodes, CxRepositoryObject obj)
        {
            foreach (TreeNode node in nodes) {
                CxTreeNodeTag tag = CxTreeNodeTag.GetTag(node);
                if (tag != null && tag.Object == obj) {
                    return tag;
                }
            }
            return null;
        }

        /// <summary>
        /// Unregisters the old nodes from their tags before clearing them, so tags do not keep
        /// nodes that are no longer in the view; hidden objects are skipped by AddObjectNode.
        /// </summary>
        public static void BuildObjectTreeLevel(TreeNodeCollection nodes, IEnumerable objList)
        {
            if (nodes != null) {
                ClearNodeTags(nodes);
                nodes.Clear();
                if (objList != null) {
                    foreach (CxRepositoryObject obj in objList) {
                        CxTreeNodeTag.AddObjectNode(nodes, obj);
                    }
                }
            }
        }

        public static TreeNode FindNode(CxRepositoryObject obj, TreeView treeView)
        {
            TreeNode result = null;
            CxTreeNodeTag tag = CxTreeNodeTag.GetTag(obj);
            if (tag != null) {
                result = tag.FindNode(treeView);
            }
            return result;
        }

        public static TreeNode FindNode(CxRepositoryApplication app, TreeView treeView)
        {
            TreeNode result = null;
            CxTreeNodeTag tag = CxTreeNodeTag.GetTag(app);
            if (tag != null) {
                result = tag.FindNode(treeView);
            }
            return result;
        }

        /// <summary>
        /// Unregisters the node from this tag and all of its descendants from theirs, but leaves
        /// the node in the tree; the caller removes it if needed.
        /// </summary>
        public void ClearNodeTag(TreeNode node)
        {
            if (node != null) {
                this.RemoveNode(node);
                CxTreeNodeTag.ClearNodeTags(node.Nodes);
            }
        }

        /// <summary>
        /// Depth-first over all levels, placeholder tags included, so every descendant is detached
        /// from its tag.
        /// </summary>
        public static void ClearNodeTags(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes) {
                CxTreeNodeTag tag = CxTreeNodeTag.GetTag(node);
                if (tag != null) {
                    tag.RemoveNode(node);
                }
                CxTreeNodeTag.ClearNodeTags(node.Nodes);
            }
        }

        public static void ClearNodeTags(TreeView treeView)
        {
            ClearNodeTags(treeView.Nodes);
        }

        /// <summary>
        /// Only object tags whose children have already been built are refreshed; nodes that still
        /// hold a placeholder are left alone so they load when expanded.
        /// </summary>
        protected bool CanRefreshChildNodes(TreeView treeView)
        {
            return Object != null && treeView != null && !IsNotChildrenLoaded(treeView);
        }

        /// <summary>
        /// Reorders the view's child nodes to match Object.Objects and drops stale ones, keeping
        /// the same TreeNode instances where possible.
        /// </summary>
        public void RefreshChildNodes(TreeView treeView)
        {
            if (!CanRefreshChildNodes(treeView)) {
                return;
            }

            TreeNode node = FindNode(treeView);
            if (node == null) {
                return;
            }

            // Paired with EndTreeViewUpdate in the finally block, so redrawing resumes even if an
            // exception occurs.
            CxWinUtils.BeginTreeViewUpdate(treeView);
            try {
                TreeNode selectedNode = treeView.SelectedNode;

                CxTreeNodeTag tag;
                for (int i = 0; i < Object.Objects.Count; i++) {
                    // Looks the child up anywhere in this view, not only under this node, so a
                    // node found elsewhere is moved here.
                    TreeNode objNode = CxTreeNodeTag.FindNode(Object.Objects[i], treeView);
                    if (objNode == null) {
                        tag = CxTreeNodeTag.AddObjectNode(node.Nodes, Object.Objects[i]);
                        if (tag != null) {
                            objNode = tag.FindNode(treeView);
                        }
                    }
                    // A node still attached to a tree must be removed before Insert can place it.
                    // This also applies to a node AddObjectNode just appended. Inserting at i puts
                    // child number i at position i: objects A, B, C end up as the first three
                    // children in that order.
                    if (objNode != null) {
                        if (objNode.TreeView != null) {
                            objNode.Remove();
                        }
                        node.Nodes.Insert(i, objNode);
                    }
                }

                // Works on a snapshot because nodes are removed during the loop. It drops untagged
                // nodes, nodes whose object left Object.Objects, and nodes whose object is now
                // hidden.
                TreeNode[] tmpNodes = new TreeNode[node.Nodes.Count];
                node.Nodes.CopyTo(tmpNodes, 0);
                for (int i = 0; i < tmpNodes.Length; i++) {
                    tag = CxTreeNodeTag.GetTag(tmpNodes[i]);
                    if (tag == null || !Object.Objects.Contains(tag.Object) || !IsObjectVisibleInTree(tag.Object)) {
                        node.Nodes.Remove(tmpNodes[i]);
                    }
                }

                // Removing and reinserting nodes can move the selection, so the selection from
                // before the update is put back.
                if (treeView.SelectedNode != selectedNode) {
                    treeView.SelectedNode = selectedNode;
                }
            }
            finally {
                CxWinUtils.EndTreeViewUpdate(treeView);
            }
        }

        /// <summary>
        /// First fixes the set and order of children, then refreshes each child's text, icon and
        /// placeholder; the inner RefreshChildNodes starts its own update block inside this one.
        /// </summary>
        public void RefreshChildNodesContent(TreeView treeView)
        {
            if (!CanRefreshChildNodes(treeView)) {
                return;
            }

            TreeNode node = FindNode(treeView);
            if (node == null) {
                return;
            }

            CxWinUtils.BeginTreeViewUpdate(treeView);
            try {
                this.RefreshChildNodes(treeView);
                for (int i = 0; i < Object.Objects.Count; i++) {
                    CxTreeNodeTag.RefreshObjectNode(Object.Objects[i], treeView);
                }
            }
            finally {
                CxWinUtils.EndTreeViewUpdate(treeView);
            }
        }

        /// <summary>
        /// Does nothing when the object has no tag, meaning it was never shown in any tree.
        /// </summary>
        public static void RefreshChildNodes(CxRepositoryObject obj, TreeView treeView)
        {
            CxTreeNodeTag tag = CxTreeNodeTag.GetTag(obj);
            if (tag != null) {
                tag.RefreshChildNodes(treeView);
            }
        }
        
        public static void RefreshChildNodesContent(CxRepositoryObject obj, TreeView treeView)
        {
            CxTreeNodeTag tag = CxTreeNodeTag.GetTag(obj);
            if (tag != null) {
                tag.RefreshChildNodesContent(treeView);
            }
        }

        /// <summary>
        /// Refreshes child content in every TreeView where this tag has a node.
        /// </summary>
        public void RefreshChildNodesContent()
        {
            if (this.Nodes == null) {
                return;
            }
            for (int i = 0; i < this.Nodes.Length; i++) {
                if (this.Nodes[i] != null) {
                    this.RefreshChildNodesContent(this.Nodes[i].TreeView);
                }
            }
        }

        /// <summary>
        /// Same as the method above, but only re-syncs the set and order of children, without
        /// refreshing each child's text and icon.
        /// </summary>
        public void RefreshChildNodes()
        {
            if (this.Nodes == null) {
                return;
            }
            for (int i = 0; i < this.Nodes.Length; i++) {
                if (this.Nodes[i] != null) {
                    this.RefreshChildNodes(this.Nodes[i].TreeView);
                }
            }
        }

        /// <summary>
        /// Each read builds a new array, so changing the returned array does not affect the
        /// registered nodes.
        /// </summary>
        public TreeNode[] Nodes
        {
            get { return GetNodes(); }
        }

        public CxRepositoryApplication Application
        {
            get { return GetApplication(); }
        }

        public CxRepositoryObject Object
        {
            get { return GetObject(); }
        }

        public IxDisplayable Displayable
        {
            get { return GetDisplayable(); }
        }

        public IxRepositoryActionOwner ActionOwner
        {
            get { return GetActionOwner(); }
        }

        public CxRepository Repository
        {
            get { return GetRepository(); }
        }

        /// <summary>
        /// False for application and placeholder tags, because they have no object.
        /// </summary>
        public bool IsObjectDisposed
        {
            get { return m_Object != null && m_Object.IsDisposed; }
        }
    }
}
