using System;
using System.Drawing;
using System.Windows.Forms;
using OSGeo.Map.BulkCopyManager.Component;

namespace OSGeo.Map.BulkCopyManager
{
    /// <summary>
    /// The kind of FDO element a tree node stands for, in the order of the form's image list keys.
    /// </summary>
    public enum NodeType
    {
        Schema,
        Table,
        Class,
        Property,
        Geometry
    }

    /// <summary>
    /// A tree node with three check states. Name holds the FDO name, Text the shown name.
    /// </summary>
    public class CheckBoxTreeNode : TreeNode
    {
        public enum CheckState
        {
            Unchecked,
            Checked,
            PatialChecked
        }

        private NodeType type;

        public CheckBoxTreeNode(string name, string text, NodeType type)
            : base(text)
        {
            Name = name;
            this.type = type;
            ImageIndex = (int)type;
            SelectedImageIndex = (int)type;
        }

        public CheckState State { get; internal set; }

        public NodeType Type
        {
            get { return type; }
        }
    }

    /// <summary>
    /// State is the state the node had before the change.
    /// </summary>
    public class CheckBoxTreeNodeStateChangeEventArgs : EventArgs
    {
        private CheckBoxTreeNode node;
        private CheckBoxTreeNode.CheckState state;

        public CheckBoxTreeNodeStateChangeEventArgs(CheckBoxTreeNode node, CheckBoxTreeNode.CheckState state)
        {
            this.node = node;
            this.state = state;
        }

        public CheckBoxTreeNode Node
        {
            get { return node; }
        }

        public CheckBoxTreeNode.CheckState State
        {
            get { return state; }
        }
    }

    public delegate void CheckBoxTreeNodeStateChangeHandler(object sender, CheckBoxTreeNodeStateChangeEventArgs e);

    /// <summary>
    /// A tree of CheckBoxTreeNodes whose check boxes have three states: ticking a node ticks all its
    /// children, and a parent is checked when all its children are, partly checked when some are. A partly
    /// checked node shows a ticked box and a gray label. AfterNodeCheckStateChange fires once for each node
    /// whose state changed.
    /// </summary>
    public class CheckBoxTreeView : TreeView
    {
        private bool updating;

        public event CheckBoxTreeNodeStateChangeHandler AfterNodeCheckStateChange;

        /// <summary>
        /// The tree that expands and collapses with this one.
        /// </summary>
        public TreeView BindTreeView { get; set; }

        public void SetState(CheckBoxTreeNode node, CheckBoxTreeNode.CheckState state)
        {
            if (node == null)
            {
                return;
            }
            SetSubtreeState(node, state);
            for (CheckBoxTreeNode parent = node.Parent as CheckBoxTreeNode; parent != null; parent = parent.Parent as CheckBoxTreeNode)
            {
                int checkedCount = 0;
                int uncheckedCount = 0;
                foreach (CheckBoxTreeNode child in parent.Nodes)
                {
                    if (child.State == CheckBoxTreeNode.CheckState.Checked)
                    {
                        checkedCount++;
                    }
                    else if (child.State == CheckBoxTreeNode.CheckState.Unchecked)
                    {
                        uncheckedCount++;
                    }
                }
                ChangeState(parent, checkedCount == parent.Nodes.Count ? CheckBoxTreeNode.CheckState.Checked :
                    uncheckedCount == parent.Nodes.Count ? CheckBoxTreeNode.CheckState.Unchecked : CheckBoxTreeNode.CheckState.PatialChecked);
            }
        }

        private void SetSubtreeState(CheckBoxTreeNode node, CheckBoxTreeNode.CheckState state)
        {
            ChangeState(node, state);
            foreach (CheckBoxTreeNode child in node.Nodes)
            {
                SetSubtreeState(child, state);
            }
        }

        private void ChangeState(CheckBoxTreeNode node, CheckBoxTreeNode.CheckState state)
        {
            CheckBoxTreeNode.CheckState old = node.State;
            node.State = state;
            updating = true;
            node.Checked = state != CheckBoxTreeNode.CheckState.Unchecked;
            updating = false;
            if (old != state)
            {
                Invalidate();
                if (AfterNodeCheckStateChange != null)
                {
                    AfterNodeCheckStateChange(this, new CheckBoxTreeNodeStateChangeEventArgs(node, old));
                }
            }
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            if (!updating && e.Node is CheckBoxTreeNode)
            {
                SetState((CheckBoxTreeNode)e.Node, e.Node.Checked ? CheckBoxTreeNode.CheckState.Checked : CheckBoxTreeNode.CheckState.Unchecked);
            }
        }

        /// <summary>
        /// Draws each label: gray when partly checked, highlighted when selected.
        /// </summary>
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            CheckBoxTreeNode node = e.Node as CheckBoxTreeNode;
            if (!e.Bounds.IsEmpty)
            {
                bool selected = (e.State & TreeNodeStates.Selected) != 0;
                Color fore = selected ? SystemColors.HighlightText :
                    node != null && node.State == CheckBoxTreeNode.CheckState.PatialChecked ? SystemColors.GrayText : ForeColor;
                e.Graphics.FillRectangle(selected ? SystemBrushes.Highlight : SystemBrushes.Window, e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.Node.Text, Font, e.Bounds, fore, TextFormatFlags.VerticalCenter);
            }
            base.OnDrawNode(e);
        }

        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            base.OnAfterExpand(e);
            SyncTree.Utility.ExpandLike(this, e.Node, BindTreeView);
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            base.OnAfterCollapse(e);
            SyncTree.Utility.ExpandLike(this, e.Node, BindTreeView);
        }
    }

    /// <summary>
    /// The target tree: the same structure as the source tree it is bound to, showing the target names.
    /// </summary>
    public class SyncTreeView : TreeView
    {
        /// <summary>
        /// The tree that expands and collapses with this one.
        /// </summary>
        public TreeView BindTreeView { get; set; }

        /// <summary>
        /// Draws the selected label that the handlers leave to the default drawing, which on Mono has no
        /// highlight under its highlight text.
        /// </summary>
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            base.OnDrawNode(e);
            if (e.DrawDefault && (e.State & TreeNodeStates.Selected) != 0)
            {
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.Node.Text, Font, e.Bounds, SystemColors.HighlightText, TextFormatFlags.VerticalCenter);
                e.DrawDefault = false;
            }
        }

        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            base.OnAfterExpand(e);
            SyncTree.Utility.ExpandLike(this, e.Node, BindTreeView);
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            base.OnAfterCollapse(e);
            SyncTree.Utility.ExpandLike(this, e.Node, BindTreeView);
        }
    }
}
