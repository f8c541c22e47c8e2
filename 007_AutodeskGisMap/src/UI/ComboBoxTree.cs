using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Autodesk.Gis.Map.UI
{
	/// <summary>
	/// A combo box whose drop-down is a tree: the text box shows the full path of the picked node,
	/// the button opens the tree below it, and a click on a node (or Enter) picks that node.
	/// </summary>
	public class ComboBoxTree : UserControl
	{
		/// <summary>
		/// A tree width of 0 makes the drop-down as wide as the control.
		/// </summary>
		public ComboBoxTree(int treeWidth, int treeHeight)
		{
			m_nTreeWidth = treeWidth;
			m_nTreeHeight = treeHeight;

			m_text = new TextBox();
			m_text.ReadOnly = true;
			m_text.BackColor = SystemColors.Window;
			m_text.Dock = DockStyle.Fill;
			m_text.Click += new EventHandler(this.ShowTree);

			m_button = new Button();
			m_button.Text = "v";
			m_button.Width = 20;
			m_button.Dock = DockStyle.Right;
			m_button.Click += new EventHandler(this.ShowTree);

			m_tree = new TreeView();
			m_tree.BorderStyle = BorderStyle.None;
			m_tree.HideSelection = false;
			m_tree.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.TreeNodeMouseClick);
			m_tree.KeyDown += new KeyEventHandler(this.TreeKeyDown);

			m_host = new ToolStripControlHost(m_tree);
			m_host.AutoSize = false;
			m_host.Margin = Padding.Empty;
			m_host.Padding = Padding.Empty;
			m_dropDown = new ToolStripDropDown();
			m_dropDown.Padding = Padding.Empty;
			m_dropDown.Items.Add(m_host);

			Controls.Add(m_text);
			Controls.Add(m_button);
			Height = m_text.PreferredHeight;
		}

		/// <summary>
		/// Joins the node texts of SelectedNodeFullPath.
		/// </summary>
		public string BranchSeparator
		{
			get { return m_sBranchSeparator; }
			set { m_sBranchSeparator = value; }
		}

		/// <summary>
		/// The images of the tree's nodes.
		/// </summary>
		public ImageList Imagelist
		{
			get { return m_tree.ImageList; }
			set { m_tree.ImageList = value; }
		}

		public TreeNodeCollection Nodes { get { return m_tree.Nodes; } }

		public TreeView Tree { get { return m_tree; } }

		/// <summary>
		/// The picked node; null until one is picked.
		/// </summary>
		public TreeNode SelectedNode
		{
			get { return m_selectedNode; }
			set
			{
				m_selectedNode = value;
				m_tree.SelectedNode = value;
			}
		}

		/// <summary>
		/// The texts from the root down to the picked node, joined by BranchSeparator.
		/// </summary>
		public string SelectedNodeFullPath
		{
			get
			{
				if (m_selectedNode == null) return String.Empty;
				StringBuilder path = new StringBuilder(m_selectedNode.Text);
				for (TreeNode node = m_selectedNode.Parent; node != null; node = node.Parent)
					path.Insert(0, node.Text + m_sBranchSeparator);
				return path.ToString();
			}
		}

		/// <summary>
		/// When set, only nodes without children can be picked; a click on another node opens or
		/// closes it.
		/// </summary>
		public bool AbsoluteChildrenSelectableOnly
		{
			get { return m_bAbsoluteChildrenSelectableOnly; }
			set { m_bAbsoluteChildrenSelectableOnly = value; }
		}

		/// <summary>
		/// The text shown in the box (the picked node's path).
		/// </summary>
		public override string Text
		{
			get { return m_text.Text; }
			set
			{
				m_text.Text = value;
				base.Text = value;
			}
		}

		/// <summary>
		/// Picks a node as a user does: when it may be picked it becomes the selected node, its path
		/// the text, and the drop-down closes. Returns false for a node that may not be picked.
		/// </summary>
		public bool PickNode(TreeNode node)
		{
			if (node == null || (m_bAbsoluteChildrenSelectableOnly && node.Nodes.Count > 0))
				return false;
			SelectedNode = node;
			Text = SelectedNodeFullPath;
			m_dropDown.Close();
			return true;
		}

		private void ShowTree(object sender, EventArgs e)
		{
			m_host.Size = new Size((m_nTreeWidth > 0) ? m_nTreeWidth : Width, m_nTreeHeight);
			m_tree.SelectedNode = m_selectedNode;
			m_dropDown.Show(this, new Point(0, Height));
			m_tree.Focus();
		}

		private void TreeNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			TreeViewHitTestLocations where = m_tree.HitTest(e.Location).Location;
			if (where != TreeViewHitTestLocations.Label && where != TreeViewHitTestLocations.Image)
				return;
			if (!PickNode(e.Node))
				e.Node.Toggle();
		}

		private void TreeKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
				PickNode(m_tree.SelectedNode);
			else if (e.KeyCode == Keys.Escape)
				m_dropDown.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				m_dropDown.Dispose();
			base.Dispose(disposing);
		}

		private readonly int m_nTreeWidth;
		private readonly int m_nTreeHeight;
		private readonly TextBox m_text;
		private readonly Button m_button;
		private readonly TreeView m_tree;
		private readonly ToolStripControlHost m_host;
		private readonly ToolStripDropDown m_dropDown;
		private TreeNode m_selectedNode;
		private string m_sBranchSeparator = "\\";
		private bool m_bAbsoluteChildrenSelectableOnly;
	};
}
