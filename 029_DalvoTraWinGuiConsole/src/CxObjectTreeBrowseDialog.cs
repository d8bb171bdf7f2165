/*
 * Modal picker that shows repository objects as a tree, with an optional read-only properties
 * inspector beside it and a children inspector under it. InitBrowser builds the root level from
 * the objects passed to Browse, and each expand fills a node's children lazily. After each level
 * is built, DoAfterBuildTreeLevel prunes nodes of the target class. Selecting a node rebuilds both
 * inspectors and reports the change. BeforeSelect is cancelled while that rebuild runs. Subclasses
 * choose which inspectors appear by overriding IsObjectInspectorVisible and
 * IsChildrenInspectorVisible.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;

using DalvoTra.Utils;
using DalvoTra.WinUtils;
using DalvoTra.Repository;
namespace DalvoTra.WinGuiConsole
{
	public class CxObjectTreeBrowseDialog : CxAbstractObjectBrowseDialog
	{
		/// <summary>
		/// Roots actually shown, as returned by GetFirstLevelObjects; GetDefaultItem searches this
		/// array.
		/// </summary>
		protected CxRepositoryObject[] m_FirstLevelObjects = null;
		/// <summary>
		/// Roots passed to Browse; the default GetFirstLevelObjects returns them unchanged.
		/// </summary>
		protected CxRepositoryObject[] m_InitialFirstLevelObjects = null;

		/// <summary>
		/// When false, nodes of the target class lose their subtrees, so they show up as leaves.
		/// </summary>
		protected bool m_DisplayTargetObjectsChildren = false;

		protected CxAbstractInspectorFrame m_ObjectInspector = null;
		protected CxAbstractInspectorFrame m_ChildrenInspector = null;

		/// <summary>
		/// True while DoAfterNodeSelect reloads the inspectors; tvMain_BeforeSelect cancels any new
		/// selection made during that time.
		/// </summary>
		protected bool m_IsInAfterSelect = false;
		protected System.Windows.Forms.Panel pnTreeView;
		protected System.Windows.Forms.TreeView tvMain;
		protected System.Windows.Forms.Splitter spVertical;
		protected System.Windows.Forms.Splitter spHorizontal;
		protected System.Windows.Forms.Panel pnChildrenInspectorBack;
		protected System.Windows.Forms.Panel pnChildrenInspectorCaption;
		protected System.Windows.Forms.Panel pnChildrenInspector;
		protected System.Windows.Forms.Label lbpnChildrenInspectorCaption;
		protected System.Windows.Forms.Panel pnObjectInspectorBack;
		protected System.Windows.Forms.Panel pnObjectInspector;
		protected System.Windows.Forms.Panel pnObjectInspectorCaption;
		protected System.Windows.Forms.Label lbObjectInspectorCaption;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public CxObjectTreeBrowseDialog()
		{
			//
			// Required for Windows Form Designer support
			//

			InitializeComponent();

			if(!CxWinUtils.IsDesignerMode)
			{
				// The enhancer goes on the base class's disposal list, so it is not built when
				// running inside the designer.
				m_ObjectsToDispose.Add(new CxTreeViewEnhancer(tvMain));
			}
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Node tags are released before the inspectors and components are disposed.
				CxTreeNodeTag.ClearNodeTags(tvMain);

				DisposeObjectInspector();
				DisposeChildrenInspector();

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		protected void DisposeObjectInspector()
		{
			if(m_ObjectInspector != null)
			{
				m_ObjectInspector.Dispose();
				m_ObjectInspector = null;
			}
		}
		protected void DisposeChildrenInspector()
		{
			if(m_ChildrenInspector != null)
			{
				m_ChildrenInspector.Dispose();
				m_ChildrenInspector = null;
			}
		}
		/// <summary>
		/// The inspector is always disposed and rebuilt from scratch. It is created only for a
		/// selected CxRepositoryObject, and the panel stays empty otherwise. The splitter and panel
		/// visibility is set outside the redraw scope.
		/// </summary>
		protected virtual void LoadObjectInspector()
		{
			bool isVisible = IsObjectInspectorVisible();
			using(new PrileRexForm.CxBlockRedraw(pnObjectInspector))
			{
				DisposeObjectInspector();
				if(isVisible)
				{
					object inspObject = GetSelectedItem();
					if(inspObject != null && inspObject is CxRepositoryObject)
					{
						m_ObjectInspector = CxAbstractInspectorFrame.Create((IxDisplayable)inspObject, NxInspectorType.Object, null);
						m_ObjectInspector.ReadOnly = true;
						m_ObjectInspector.AddToParent(pnObjectInspector);
					}
				}
			}
			spVertical.Visible = isVisible;
			pnObjectInspectorBack.Visible = isVisible;
		}
		public virtual CxAbstractInspectorFrame GetActiveObjectInspector()
		{
			// Reads the inspector back from the panel rather than the field, and returns null when
			// the panel is empty or holds another control.
			return((pnObjectInspector.Controls.Count > 0 && pnObjectInspector.Controls[0] is CxAbstractInspectorFrame) ? (CxAbstractInspectorFrame)pnObjectInspector.Controls[0] : null);
		}
		/// <summary>
		/// Subclasses can override this so the children inspector shows an item other than the
		/// selected one.
		/// </summary>
		protected virtual object GetChildrenInspectorItem()
		{
			return(GetSelectedItem());
		}
		protected virtual void LoadChildrenInspector()
		{
			bool isVisible = IsChildrenInspectorVisible();
			using(new PrileRexForm.CxBlockRedraw(pnChildrenInspectorBack))
			{
				DisposeChildrenInspector();
				if(isVisible)
				{
					object inspObject = GetChildrenInspectorItem();
					if(inspObject != null && inspObject is CxRepositoryObject)
					{
						m_ChildrenInspector = CxAbstractInspectorFrame.Create((IxDisplayable)inspObject, NxInspectorType.Children, null);
						m_ChildrenInspector.ReadOnly = true;
						m_ChildrenInspector.AddToParent(pnChildrenInspectorBack);
					}
				}
			}
			spHorizontal.Visible = isVisible;
			pnChildrenInspectorBack.Visible = isVisible;
			// Keeps the docked children panel behind the splitter so the bottom docking stays in
			// order.
			pnChildrenInspectorBack.SendToBack();
		}
		protected virtual void DoAfterNodeSelect(TreeNode node)
		{
			m_IsInAfterSelect = true;
			try
			{
				using(new PrileRexForm.CxWaitCursor())
				{
					LoadObjectInspector();
					LoadChildrenInspector();
					this.SelectionChanged();
				}
			}
			finally
			{
				m_IsInAfterSelect = false;
			}
		}
		/// <summary>
		/// Children are loaded only on first expand, when the tag says they are not loaded yet. The
		/// new level then goes through the same pruning as the roots. The return value is always
		/// false, so expansion is never cancelled.
		/// </summary>
		protected virtual bool DoBeforeNodeExpand(TreeNode node)
		{
			bool cancel = false;
			using(new PrileRexForm.CxWaitCursor())
			{
				CxTreeNodeTag tag = CxTreeNodeTag.GetTag(node);
				if(tag != null && tag.IsObject() && tag.IsNotChildrenLoaded(this.tvMain))
				{
					CxTreeNodeTag.BuildObjectTreeLevel(node.Nodes, tag.Object.Objects);
					this.DoAfterBuildTreeLevel(node.Nodes);
				}
			}
			return(cancel);
		}
		protected override void InitBrowser()
		{
			base.InitBrowser();
			pnChildrenInspectorBack.Visible = this.IsChildrenInspectorVisible();
			pnObjectInspectorBack.Visible = this.IsObjectInspectorVisible();
			spHorizontal.Visible = this.IsChildrenInspectorVisible();
			spVertical.Visible = this.IsObjectInspectorVisible();
			// With the object inspector hidden, the tree panel takes over the whole main panel.
			if(!this.IsObjectInspectorVisible())
			{
				pnTreeView.Dock = DockStyle.Fill;
				pnTreeView.BringToFront();
			}
			tvMain.ImageList = CxTreeNodeTag.GetImageController().ImageList;
			m_FirstLevelObjects = this.GetFirstLevelObjects();
			CxTreeNodeTag.BuildObjectTreeLevel(tvMain.Nodes, m_FirstLevelObjects);
			DoAfterBuildTreeLevel(tvMain.Nodes);
			// Expanding each root fires BeforeExpand, which loads the second level right away.
			foreach(TreeNode node in tvMain.Nodes)
			{
				node.Expand();
			}
		}
		protected virtual CxRepositoryObject[] GetFirstLevelObjects()
		{
			return(m_InitialFirstLevelObjects);
		}
		/// <summary>
		/// Iterates over a copy because nodes are removed from the live collection inside the loop.
		/// Only nodes whose object inherits from m_ValidClassCd are touched. For example, a
		/// target-class node that fails IsSelectedItemValid is removed entirely, while a node of
		/// another class is kept untouched as a container.
		/// </summary>
		protected virtual void DoAfterBuildTreeLevel(TreeNodeCollection nodes)
		{
			System.Collections.ArrayList nodesToDelete = new ArrayList((ICollection)nodes);
			foreach(TreeNode node in nodesToDelete)
			{
				CxTreeNodeTag treeNodeTag = CxTreeNodeTag.GetTag(node);
				if(treeNodeTag != null && treeNodeTag.IsObject() && treeNodeTag.Object.IsInheritedFrom(m_ValidClassCd))
				{
					if(!m_DisplayTargetObjectsChildren)
					{
						// Tags are cleared before the child nodes are dropped.
						CxTreeNodeTag.ClearNodeTags(node.Nodes);
						node.Nodes.Clear();
					}
					if(!IsSelectedItemValid(treeNodeTag.Object))
					{
						treeNodeTag.ClearNodeTag(node);
						nodes.Remove(node);
					}
				}
			}
		}
		protected override object GetSelectedItem()
		{
			CxTreeNodeTag tag = CxTreeNodeTag.GetTag(tvMain.SelectedNode);
			if(tag == null)
			{
				return(null);
			}
			return(tag.Object);
		}
		/// <summary>
		/// If the object has no node in the tree, or is not a repository object, the current
		/// selection is kept. When nothing ends up selected, the first root is chosen.
		/// </summary>
		protected override void SetSelectedItem(object selectedItem)
		{
			if(selectedItem != null && selectedItem is CxRepositoryObject)
			{
				CxTreeNodeTag tag = CxTreeNodeTag.GetTag((CxRepositoryObject)selectedItem);
				if(tag != null)
				{
					TreeNode node = tag.FindNode(tvMain);
					if(node != null && node != tvMain.SelectedNode)
					{
						tvMain.SelectedNode = node;
					}
				}
			}
			if(tvMain.SelectedNode == null && tvMain.Nodes.Count > 0)
			{
				tvMain.SelectedNode = tvMain.Nodes[0];
			}
		}
		/// <summary>
		/// Checks each root in order, then its direct children, and returns the first valid one.
		/// Grandchildren are never considered. The result is null if there are no roots or no valid
		/// match.
		/// </summary>
		protected override object GetDefaultItem()
		{
			if(m_FirstLevelObjects != null)
			{
				foreach(CxRepositoryObject firstLevelObject in m_FirstLevelObjects)
				{
					if(IsSelectedItemValid(firstLevelObject))
					{
						return(firstLevelObject);
					}
					foreach(CxRepositoryObject firstLevelObjectChild in firstLevelObject)
					{
						if(IsSelectedItemValid(firstLevelObjectChild))
						{
							return(firstLevelObjectChild);
						}
					}
				}
			}
			return(null);
		}
		/// <summary>
		/// Stores the roots before base.Browse, which later reaches InitBrowser and reads them back
		/// through GetFirstLevelObjects.
		/// </summary>
		public virtual bool Browse(CxRepository repository, string classCd, CxRepositoryObject selectedObject, CxRepositoryObject[] firstLevelObjects)
		{
			m_InitialFirstLevelObjects = firstLevelObjects;
			return(base.Browse(repository, classCd, selectedObject));
		}
		public virtual bool Browse(CxRepositoryObject selectedObject, CxRepositoryObject[] firstLevelObjects)
		{
			m_InitialFirstLevelObjects = firstLevelObjects;
			return(base.Browse(selectedObject));
		}
		protected override void DoBeforeShow()
		{
			base.DoBeforeShow();
			tvMain.Focus();
			if(tvMain.SelectedNode != null)
			{
				tvMain.SelectedNode.EnsureVisible();
			}
		}
		#region Save & Restore
		/// <summary>
		/// Adds the tree panel and children panel geometry to the base layout; RestoreLayout reads
		/// the same two controls back.
		/// </summary>
		protected override void SaveLayout(NameValueCollection layout)
		{
			base.SaveLayout(layout);
			SaveControlGeometry(pnTreeView, layout);
			SaveControlGeometry(pnChildrenInspectorBack, layout);
		}
		protected override void RestoreLayout(NameValueCollection layout)
		{
			base.RestoreLayout(layout);
			RestoreControlGeometry(pnTreeView, layout);
			RestoreControlGeometry(pnChildrenInspectorBack, layout);
		}
		#endregion
		#region In inherited class
		public virtual bool IsObjectInspectorVisible()
		{
			return(true);
		}
		public virtual bool IsChildrenInspectorVisible()
		{
			return(false);
		}
		#endregion
		private void InitializeComponent()
		{
			this.pnTreeView = new System.Windows.Forms.Panel();
			this.spHorizontal = new System.Windows.Forms.Splitter();
			this.pnChildrenInspectorBack = new System.Windows.Forms.Panel();
			this.pnChildrenInspector = new System.Windows.Forms.Panel();
			this.pnChildrenInspectorCaption = new System.Windows.Forms.Panel();
			this.lbpnChildrenInspectorCaption = new System.Windows.Forms.Label();
			this.tvMain = new System.Windows.Forms.TreeView();
			this.spVertical = new System.Windows.Forms.Splitter();
			this.pnObjectInspectorBack = new System.Windows.Forms.Panel();
			this.pnObjectInspector = new System.Windows.Forms.Panel();
			this.pnObjectInspectorCaption = new System.Windows.Forms.Panel();
			this.lbObjectInspectorCaption = new System.Windows.Forms.Label();
			this.pnBottom.SuspendLayout();
			this.pnMain.SuspendLayout();
			this.pnTreeView.SuspendLayout();
			this.pnChildrenInspectorBack.SuspendLayout();
			this.pnChildrenInspectorCaption.SuspendLayout();
			this.pnObjectInspectorBack.SuspendLayout();
			this.pnObjectInspectorCaption.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnBottom
			// 
			this.pnBottom.Location = new System.Drawing.Point(0, 310);
			this.pnBottom.Size = new System.Drawing.Size(480, 39);
			this.pnBottom.Visible = true;
			// 
			// btCancel
			// 
			this.btCancel.Location = new System.Drawing.Point(1167, 9);
			this.btCancel.Visible = true;
			// 
			// btOk
			// 
			this.btOk.Location = new System.Drawing.Point(1088, 9);
			this.btOk.Visible = true;
			// 
			// pnMain
			// 
			this.pnMain.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.pnObjectInspectorBack,
																				 this.spVertical,
																				 this.pnTreeView});
			this.pnMain.Size = new System.Drawing.Size(480, 310);
			this.pnMain.Visible = true;
			// 
			// sbBottom
			// 
			this.sbBottom.Size = new System.Drawing.Size(480, 22);
			this.sbBottom.Visible = true;
			// 
			// pnTreeView
			// 
			this.pnTreeView.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.spHorizontal,
																					 this.pnChildrenInspectorBack,
																					 this.tvMain});
			this.pnTreeView.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnTreeView.Name = "pnTreeView";
			this.pnTreeView.Size = new System.Drawing.Size(240, 310);
			this.pnTreeView.TabIndex = 2;
			// 
			// spHorizontal
			// 
			this.spHorizontal.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.spHorizontal.Location = new System.Drawing.Point(0, 203);
			this.spHorizontal.Name = "spHorizontal";
			this.spHorizontal.Size = new System.Drawing.Size(240, 3);
			this.spHorizontal.TabIndex = 3;
			this.spHorizontal.TabStop = false;
			// 
			// pnChildrenInspectorBack
			// 
			this.pnChildrenInspectorBack.Controls.AddRange(new System.Windows.Forms.Control[] {
																								  this.pnChildrenInspector,
																								  this.pnChildrenInspectorCaption});
			this.pnChildrenInspectorBack.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnChildrenInspectorBack.Location = new System.Drawing.Point(0, 206);
			this.pnChildrenInspectorBack.Name = "pnChildrenInspectorBack";
			this.pnChildrenInspectorBack.Size = new System.Drawing.Size(240, 104);
			this.pnChildrenInspectorBack.TabIndex = 2;
			this.pnChildrenInspectorBack.Visible = false;
			// 
			// pnChildrenInspector
			// 
			this.pnChildrenInspector.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnChildrenInspector.Location = new System.Drawing.Point(0, 20);
			this.pnChildrenInspector.Name = "pnChildrenInspector";
			this.pnChildrenInspector.Size = new System.Drawing.Size(240, 84);
			this.pnChildrenInspector.TabIndex = 1;
			// 
			// pnChildrenInspectorCaption
			// 
			this.pnChildrenInspectorCaption.BackColor = System.Drawing.SystemColors.ControlDark;
			this.pnChildrenInspectorCaption.Controls.AddRange(new System.Windows.Forms.Control[] {
																									 this.lbpnChildrenInspectorCaption});
			this.pnChildrenInspectorCaption.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnChildrenInspectorCaption.Name = "pnChildrenInspectorCaption";
			this.pnChildrenInspectorCaption.Size = new System.Drawing.Size(240, 20);
			this.pnChildrenInspectorCaption.TabIndex = 0;
			// 
			// lbpnChildrenInspectorCaption
			// 
			this.lbpnChildrenInspectorCaption.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.lbpnChildrenInspectorCaption.Location = new System.Drawing.Point(4, 2);
			this.lbpnChildrenInspectorCaption.Name = "lbpnChildrenInspectorCaption";
			this.lbpnChildrenInspectorCaption.TabIndex = 0;
			this.lbpnChildrenInspectorCaption.Text = "Parameters";
			// 
			// tvMain
			// 
			this.tvMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvMain.HideSelection = false;
			this.tvMain.ImageIndex = -1;
			this.tvMain.Name = "tvMain";
			this.tvMain.SelectedImageIndex = -1;
			this.tvMain.Size = new System.Drawing.Size(240, 310);
			this.tvMain.TabIndex = 1;
			this.tvMain.DoubleClick += new System.EventHandler(this.tvMain_DoubleClick);
			this.tvMain.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvMain_AfterSelect);
			this.tvMain.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvMain_BeforeSelect);
			this.tvMain.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvMain_BeforeExpand);
			// 
			// spVertical
			// 
			this.spVertical.Location = new System.Drawing.Point(240, 0);
			this.spVertical.Name = "spVertical";
			this.spVertical.Size = new System.Drawing.Size(3, 310);
			this.spVertical.TabIndex = 3;
			this.spVertical.TabStop = false;
			// 
			// pnObjectInspectorBack
			// 
			this.pnObjectInspectorBack.Controls.AddRange(new System.Windows.Forms.Control[] {
																								 this.pnObjectInspector,
																								 this.pnObjectInspectorCaption});
			this.pnObjectInspectorBack.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnObjectInspectorBack.Location = new System.Drawing.Point(243, 0);
			this.pnObjectInspectorBack.Name = "pnObjectInspectorBack";
			this.pnObjectInspectorBack.Size = new System.Drawing.Size(237, 310);
			this.pnObjectInspectorBack.TabIndex = 4;
			// 
			// pnObjectInspector
			// 
			this.pnObjectInspector.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnObjectInspector.Location = new System.Drawing.Point(0, 20);
			this.pnObjectInspector.Name = "pnObjectInspector";
			this.pnObjectInspector.Size = new System.Drawing.Size(237, 290);
			this.pnObjectInspector.TabIndex = 1;
			// 
			// pnObjectInspectorCaption
			// 
			this.pnObjectInspectorCaption.BackColor = System.Drawing.SystemColors.ControlDark;
			this.pnObjectInspectorCaption.Controls.AddRange(new System.Windows.Forms.Control[] {
																								   this.lbObjectInspectorCaption});
			this.pnObjectInspectorCaption.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnObjectInspectorCaption.Name = "pnObjectInspectorCaption";
			this.pnObjectInspectorCaption.Size = new System.Drawing.Size(237, 20);
			this.pnObjectInspectorCaption.TabIndex = 0;
			// 
			// lbObjectInspectorCaption
			// 
			this.lbObjectInspectorCaption.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.lbObjectInspectorCaption.Location = new System.Drawing.Point(4, 2);
			this.lbObjectInspectorCaption.Name = "lbObjectInspectorCaption";
			this.lbObjectInspectorCaption.TabIndex = 0;
			this.lbObjectInspectorCaption.Text = "Properties";
			// 
			// CxObjectTreeBrowseDialog
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(480, 349);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pnMain,
																		  this.pnBottom});
			this.Name = "CxObjectTreeBrowseDialog";
			this.Text = "CxObjectTreeBrowseDialog";
			this.pnBottom.ResumeLayout(false);
			this.pnMain.ResumeLayout(false);
			this.pnTreeView.ResumeLayout(false);
			this.pnChildrenInspectorBack.ResumeLayout(false);
			this.pnChildrenInspectorCaption.ResumeLayout(false);
			this.pnObjectInspectorBack.ResumeLayout(false);
			this.pnObjectInspectorCaption.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void tvMain_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			DoAfterNodeSelect(e.Node);
		}
		private void tvMain_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			e.Cancel = DoBeforeNodeExpand(e.Node);
		}
		/// <summary>
		/// Blocks selection changes raised while the inspectors are being rebuilt.
		/// </summary>
		private void tvMain_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			e.Cancel = m_IsInAfterSelect;
		}
		/// <summary>
		/// A double-click acts like pressing OK on the current selection.
		/// </summary>
		private void tvMain_DoubleClick(object sender, System.EventArgs e)
		{
			DoOnOkButtonClick();
		}
	}
}
