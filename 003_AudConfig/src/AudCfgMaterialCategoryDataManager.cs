using System;
using System.Collections;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// Holds the material category tree of the "AUD Material" database: the saved tree of
	/// AUDMaterialCategory, with every UDSMAT category in it (new ones under the root), and the
	/// edits of the category panel.
	/// </summary>
	internal class AudCfgMaterialCategoryDataManager
	{
		private AudCfgMaterialCategoryTreeNode rootNode;
		private ArrayList udsMatCategories = new ArrayList();

		public AudCfgMaterialCategoryDataManager()
		{
		}

		public TreeNode RootNode
		{
			get {return rootNode;}
		}

		public void LoadMaterialCategories()
		{
			rootNode = (AudCfgMaterialCategoryTreeNode)AudCfgMatOdbcProvider.GetOdbcProvider().GetMatCategoryTree();
			SyncCategoryNode();
		}

		/// <summary>
		/// Reads the UDSMAT categories again: marks the nodes that are one, and adds the missing
		/// ones under the root.
		/// </summary>
		public void SyncCategoryNode()
		{
			udsMatCategories = new ArrayList(AudCfgMatOdbcProvider.GetOdbcProvider().GetUdsMatCategories());
			ArrayList found = new ArrayList();
			markNodes(rootNode, found);
			foreach (string category in udsMatCategories)
			{
				if (!found.Contains(category))
				{
					rootNode.Nodes.Add(new AudCfgMaterialCategoryTreeNode(category, true));
				}
			}
		}

		public void SaveToAudMaterialCategoryTable()
		{
			AudCfgMatOdbcProvider.GetOdbcProvider().SaveAUDMaterialCategoryTable(rootNode, udsMatCategories);
		}

		/// <summary>
		/// Adds a category under the given one (under the root when none is given, or beside a
		/// UDSMAT category) and starts editing its name.
		/// </summary>
		public void NewCategory(AudCfgMaterialCategoryTreeNode parentNode)
		{
			if (parentNode == null)
			{
				parentNode = rootNode;
			}
			else if (parentNode.UdsMatCategory)
			{
				parentNode = (AudCfgMaterialCategoryTreeNode)parentNode.Parent;
			}
			string name = "New Category";
			for (int i = 1; ContainCategoryName(name); i++)
			{
				name = "New Category" + i;
			}
			AudCfgMaterialCategoryTreeNode node = new AudCfgMaterialCategoryTreeNode(name, false);
			parentNode.Nodes.Add(node);
			parentNode.Expand();
			if (node.TreeView != null)
			{
				node.TreeView.SelectedNode = node;
				node.BeginEdit();
			}
		}

		/// <summary>
		/// Removes a category of the user; the categories in it move up to its place.
		/// </summary>
		public void RemoveCategory(TreeNode node)
		{
			TreeNode parent = node.Parent;
			if (parent == null || ((AudCfgMaterialCategoryTreeNode)node).UdsMatCategory)
			{
				return;
			}
			int index = node.Index;
			while (node.Nodes.Count > 0)
			{
				TreeNode child = node.Nodes[node.Nodes.Count - 1];
				child.Remove();
				parent.Nodes.Insert(index + 1, child);
			}
			node.Remove();
		}

		/// <summary>
		/// Moves the node one step up the tree: into a category of the user just above it, past
		/// another node, or out of its parent when it is the first child.
		/// </summary>
		public void MoveUpCategory(TreeNode node)
		{
			TreeNode parent = node.Parent;
			if (parent == null)
			{
				return;
			}
			TreeNode prev = node.PrevNode;
			node.Remove();
			if (prev != null && !((AudCfgMaterialCategoryTreeNode)prev).UdsMatCategory)
			{
				prev.Nodes.Add(node);
				prev.Expand();
			}
			else if (prev != null)
			{
				parent.Nodes.Insert(prev.Index, node);
			}
			else if (parent.Parent != null)
			{
				parent.Parent.Nodes.Insert(parent.Index, node);
			}
			else
			{
				parent.Nodes.Insert(0, node);
			}
		}

		/// <summary>
		/// Moves the node one step down the tree: into a category of the user just below it, past
		/// another node, or out of its parent when it is the last child.
		/// </summary>
		public void MoveDownCategory(TreeNode node)
		{
			TreeNode parent = node.Parent;
			if (parent == null)
			{
				return;
			}
			TreeNode next = node.NextNode;
			node.Remove();
			if (next != null && !((AudCfgMaterialCategoryTreeNode)next).UdsMatCategory)
			{
				next.Nodes.Insert(0, node);
				next.Expand();
			}
			else if (next != null)
			{
				parent.Nodes.Insert(next.Index + 1, node);
			}
			else if (parent.Parent != null)
			{
				parent.Parent.Nodes.Insert(parent.Index + 1, node);
			}
			else
			{
				parent.Nodes.Add(node);
			}
		}

		/// <summary>
		/// Whether any node of the tree has this name, ignoring case.
		/// </summary>
		public bool ContainCategoryName(string name)
		{
			return findNode(rootNode, name) != null;
		}

		private TreeNode findNode(TreeNode node, string name)
		{
			if (string.Compare(node.Text, name, true) == 0)
			{
				return node;
			}
			foreach (TreeNode child in node.Nodes)
			{
				TreeNode found = findNode(child, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		private void markNodes(AudCfgMaterialCategoryTreeNode node, ArrayList found)
		{
			if (node.Parent != null)
			{
				node.UdsMatCategory = udsMatCategories.Contains(node.Text);
				if (node.UdsMatCategory)
				{
					found.Add(node.Text);
				}
			}
			foreach (AudCfgMaterialCategoryTreeNode child in node.Nodes)
			{
				markNodes(child, found);
			}
		}
	}
}
