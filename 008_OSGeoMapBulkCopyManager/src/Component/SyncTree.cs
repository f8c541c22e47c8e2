using System;
using System.Windows.Forms;

namespace OSGeo.Map.BulkCopyManager.Component
{
    /// <summary>
    /// Keeps two trees of the same structure together: selecting a node in one selects the node of the
    /// same path in the other. Paths are built from node names, which stay when a target node is renamed.
    /// </summary>
    public class SyncTree
    {
        public SyncTree(TreeView source, TreeView target)
        {
            source.AfterSelect += delegate(object sender, TreeViewEventArgs e) { Utility.SelectLike(source, e.Node, target); };
            target.AfterSelect += delegate(object sender, TreeViewEventArgs e) { Utility.SelectLike(target, e.Node, source); };
        }

        public static class Utility
        {
            private const char Separator = '\t';

            public static string DefaultSchemaText
            {
                get { return LocalizedStrings.GetString("SyncTree.DefaultSchemaText"); }
            }

            public static string DefaultClassText
            {
                get { return LocalizedStrings.GetString("SyncTree.DefaultClassText"); }
            }

            public static string DefaultPropertyText
            {
                get { return LocalizedStrings.GetString("SyncTree.DefaultPropertyText"); }
            }

            /// <summary>
            /// The names from the top node down to node; "" for no node.
            /// </summary>
            public static string GetNodePath(TreeView tree, TreeNode node)
            {
                string path = "";
                for (; node != null; node = node.Parent)
                {
                    path = path.Length == 0 ? node.Name : node.Name + Separator + path;
                }
                return path;
            }

            /// <summary>
            /// The node of the tree at the path, or null.
            /// </summary>
            public static TreeNode FindNode(TreeView tree, string path)
            {
                if (tree == null || string.IsNullOrEmpty(path))
                {
                    return null;
                }
                TreeNodeCollection nodes = tree.Nodes;
                TreeNode found = null;
                foreach (string name in path.Split(Separator))
                {
                    found = null;
                    foreach (TreeNode node in nodes)
                    {
                        if (node.Name == name)
                        {
                            found = node;
                            break;
                        }
                    }
                    if (found == null)
                    {
                        return null;
                    }
                    nodes = found.Nodes;
                }
                return found;
            }

            /// <summary>
            /// Rebuilds the to tree with the nodes of the from tree: same names and images; an unchecked
            /// source node shows the default text of its kind, any other its own text.
            /// </summary>
            public static void CloneStructure(TreeView from, TreeView to)
            {
                to.BeginUpdate();
                to.Nodes.Clear();
                CloneNodes(from.Nodes, to.Nodes);
                to.EndUpdate();
            }

            internal static TreeNode CloneNode(TreeNode node)
            {
                TreeNode clone = new TreeNode(node.Text);
                clone.Name = node.Name;
                clone.ImageIndex = node.ImageIndex;
                clone.SelectedImageIndex = node.SelectedImageIndex;
                CheckBoxTreeNode source = node as CheckBoxTreeNode;
                if (source != null && source.State == CheckBoxTreeNode.CheckState.Unchecked)
                {
                    clone.Text = source.Type == NodeType.Schema ? DefaultSchemaText :
                        source.Type == NodeType.Class || source.Type == NodeType.Table ? DefaultClassText : DefaultPropertyText;
                }
                return clone;
            }

            private static void CloneNodes(TreeNodeCollection from, TreeNodeCollection to)
            {
                foreach (TreeNode node in from)
                {
                    TreeNode clone = CloneNode(node);
                    to.Add(clone);
                    CloneNodes(node.Nodes, clone.Nodes);
                }
            }

            internal static void ExpandLike(TreeView tree, TreeNode node, TreeView other)
            {
                TreeNode match = FindNode(other, GetNodePath(tree, node));
                if (match != null && match.IsExpanded != node.IsExpanded)
                {
                    if (node.IsExpanded)
                    {
                        match.Expand();
                    }
                    else
                    {
                        match.Collapse();
                    }
                }
            }

            internal static void SelectLike(TreeView tree, TreeNode node, TreeView other)
            {
                TreeNode match = FindNode(other, GetNodePath(tree, node));
                if (match != null && other.SelectedNode != match)
                {
                    other.SelectedNode = match;
                }
            }
        }
    }
}
