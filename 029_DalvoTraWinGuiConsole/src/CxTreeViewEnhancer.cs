using System;
using System.Windows.Forms;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Adds to a tree view what the console's trees expect of it: a right click selects the node
	/// under the mouse first, so the context menu that follows is built for that node.
	/// </summary>
	public class CxTreeViewEnhancer : IDisposable
	{
		protected TreeView m_TreeView;

		public CxTreeViewEnhancer(TreeView treeView)
		{
			m_TreeView = treeView;
			m_TreeView.MouseDown += new MouseEventHandler(TreeView_MouseDown);
		}

		public void Dispose()
		{
			if (m_TreeView != null)
			{
				m_TreeView.MouseDown -= new MouseEventHandler(TreeView_MouseDown);
				m_TreeView = null;
			}
		}

		private void TreeView_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				TreeNode node = m_TreeView.GetNodeAt(e.X, e.Y);
				if (node != null)
				{
					m_TreeView.SelectedNode = node;
				}
			}
		}
	}
}
