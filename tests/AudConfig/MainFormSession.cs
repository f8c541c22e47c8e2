using System;
using System.Windows.Forms;
using AudConfig;
using Xunit;

namespace Tests.AudConfig
{
    /// <summary>
    /// The main form as AudCfgLoader opens it, after a login with the sample password of a level,
    /// over fresh copies of the sample files.
    /// </summary>
    sealed class MainFormSession : IDisposable
    {
        public readonly AudCfgMainForm4 Form;

        public MainFormSession(int level)
        {
            AudConfigFiles.Reset();
            Assert.True(AudCfgSecurityManager.GlobalManager.Login(level, "pass" + level));
            Form = new AudCfgMainForm4();
            Form.Show();
            Application.DoEvents();
        }

        public object CurrentSet
        {
            get { return Dialogs.Field<object>(Form, "curConfigSet"); }
        }

        public TreeView Tree
        {
            get { return Dialogs.Field<TreeView>(CurrentSet, "treeView1"); }
        }

        /// <summary>Selects the category node with these texts in the current set's tree, as a click does.</summary>
        public T Select<T>(params string[] path) where T : class
        {
            TreeNodeCollection nodes = Tree.Nodes;
            TreeNode node = null;
            foreach (string text in path)
            {
                node = null;
                foreach (TreeNode child in nodes)
                {
                    if (child.Text == text)
                    {
                        node = child;
                    }
                }
                Assert.NotNull(node);
                nodes = node.Nodes;
            }
            Tree.SelectedNode = node;
            Application.DoEvents();
            return ((AudCfgCategoryNodeTag)node.Tag).Panel as T;
        }

        public void Click(string handler)
        {
            Dialogs.Call(Form, handler, this, EventArgs.Empty);
            Application.DoEvents();
        }

        public void Dispose()
        {
            if (!Form.IsDisposed)
            {
                Click("buttonCancel_Click");
            }
            Form.Dispose();
            AudConfigFiles.Clear();
        }
    }
}
