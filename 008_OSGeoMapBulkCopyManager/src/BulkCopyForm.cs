/*
 * Lets a user choose a source and a target feature source, mirror the source schema tree into an
 * editable target tree, map each checked schema, class and property to a target name, and then run
 * an FDO bulk copy between them. IntializeConnection must fill gws before Load, because Load lists
 * every feature source from it and then applies any Configuration. Choosing a source builds both
 * trees; choosing a target attaches the target's schemas to ExtraInfoNodes, which ExtraInfoManager
 * looks up by node path and which feed the name dropdown. The start button validates names, builds
 * the BulkCopy from the trees and shows a progress dialog. A one-shot timer then runs the copy on
 * the UI thread. The flags copying, copySucceed and copyCancelled, plus copiedNum and
 * exceptionCausedByCopy, carry the outcome to the result dialog and to FormClosing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Autodesk.Fdo.Fdo.Utilities.BulkCopy;
using Autodesk.Gis.Map.GeospatialManager;
using ExceptionHandler;
using OSGeo.FDO.Commands;
using OSGeo.FDO.Commands.LongTransaction;
using OSGeo.FDO.Connections;
using OSGeo.FDO.Connections.Capabilities;
using OSGeo.FDO.Runtime;
using OSGeo.FDO.Schema;
using Autodesk.AutoCAD.DatabaseServices;
using System.Runtime.InteropServices;
using OSGeo.Map.BulkCopyManager.Dialog;
using OSGeo.Map.BulkCopyManager.Component;

namespace OSGeo.Map.BulkCopyManager
{
    public partial class BulkCopyForm : Form
    {
        /// <summary>
        /// The help button calls GetHelpPath to get the help file path; with no subscriber an empty
        /// path is passed to InvokeHelp.
        /// </summary>
        public delegate string GetHelp();
        public event GetHelp GetHelpPath;
        /// <summary>
        /// Target tree nodes carry one of these two strings in Tag. BeforeLabelEdit, DrawNode,
        /// AfterSelect and UpdateExtraInfoNode compare against them, and a null Tag is handled like
        /// Disabled.
        /// </summary>
        private const string TREENODE_DISABLED = "Disabled";
        private const string TREENODE_ENABLED = "Enabled";
        /// <summary>
        /// Placeholder texts, loaded once per type from the localized resources.
        /// </summary>
        private static string NewSchemaText = LocalizedStrings.GetString("BulckCopyForm.NewSchemaText");
        private static string NewClassText = LocalizedStrings.GetString("BulckCopyForm.NewClassText");
        private static string NewPropertyText = LocalizedStrings.GetString("BulckCopyForm.NewPropertyText");
        /// <summary>
        /// ForeColor given to target nodes when their source node becomes unchecked, or checked or
        /// partially checked.
        /// </summary>
        private Color TREENODE_DISABLED_COLOR = System.Drawing.Color.Gray;
        private Color TREENODE_ENABLED_COLOR = System.Drawing.Color.Black;
        /// <summary>
        /// Maximum name lengths indexed by tree level as passed to ValidateName: 0 schema (30), 1
        /// class (200), 2 property (200).
        /// </summary>
        private int[] MAX_NAME = new int[] { 30, 200, 200 };
        /// <summary>
        /// Replaces MAX_NAME[2] for property names when the target provider name contains
        /// SHP_PROVIDER_NAME.
        /// </summary>
        private int MAX_NAME_SHP = 12;
        private String SHP_PROVIDER_NAME = "OSGEO.SHP";
        /// <summary>
        /// Format string filled by CheckNames with the reserved characters as {0} and the maximum
        /// length as {1}.
        /// </summary>
        private String InvalidTargetName = LocalizedStrings.GetString("BulkCopyForm.InvalidTargetName");
        private bool copySucceed = true;
        /// <summary>
        /// Whether the start warning dialog is shown; it takes the dialog's ShowAgain value after
        /// each display, whether the user confirmed or cancelled, and lasts for this form instance.
        /// </summary>
        private bool showAgain = true;

        /// <summary>
        /// Sets the thread culture from the host's registry product root key, then builds controls
        /// and members in a fixed order.
        /// </summary>
        public BulkCopyForm()
        {
            // The language id is the hex text after the last ':' in the key; for example a key
            // ending in ":409" gives Convert.ToInt32("0x409", 16) = 1033. Any failure, such as
            // non-hex text or an unknown id, is swallowed and leaves the culture unchanged.
            try
            {
                // Convert product root language id to culture id
                string productRootLangId = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.RegistryProductRootKey;
                int index = productRootLangId.LastIndexOf(':');
                int langId = Convert.ToInt32("0x" + productRootLangId.Substring(index + 1), 16);
                Thread.CurrentThread.CurrentCulture = new CultureInfo(langId);
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            }
            catch (Exception ) {}

            // InitializeComponent must run first, because InitializeMemeber writes
            // EnableDefaultValueSetting, which touches cmbPropertyType and txtPropertyValue.
            InitializeComponent();
            InitializeLayout();
            InitializeMemeber();
        }

        /// <summary>
        /// Creates the dropdown popup used for choosing target names and a BulkCopy with the
        /// default transaction size. It also disables the default value controls and wires the
        /// BackgroundWorker handlers.
        /// </summary>
        private void InitializeMemeber()
        {
            options = new PopupWindow();
            options.SelectedValueChanged += new EventHandler(options_SelectedValueChanged);
            bulkCopy = new Autodesk.Fdo.Fdo.Utilities.BulkCopy.BulkCopy();
            bulkCopy.TransactionSize = DEFAULT_TRANSACTION_SIZE;
            EnableDefaultValueSetting = false;

            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
        }
        /// <summary>
        /// progressDialog is created for each copy in startCopyButton_Click. copyCancelled is
        /// written by the dialog's cancel event and read by bulkCopy_ObjectAdded, both on the UI
        /// thread.
        /// </summary>
        BulkCopyProgressDialog progressDialog;
        bool copyCancelled;
        /// <summary>
        /// Sets only a flag; the next ObjectAdded callback turns it into args.Status = Cancelled,
        /// so the copy stops at an object boundary.
        /// </summary>
        private void progressDialog_CopyCancelled(object sender, EventArgs e)
        {
            // The worker thread will stop until ObjectAdded event is completed.
            copyCancelled = true;
        }

        /// <summary>
        /// Closes the modal progress dialog through HideBulkCopyProgressDialog, so the ShowDialog
        /// call in ShowBulkCopyProgressDialog returns and reports the outcome.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            HideBulkCopyProgressDialog();
        }

        /// <summary>
        /// Restores the controls and flags changed at the start of a copy, then logs the copied
        /// count or pushes the stored exception. It shows the log window only when the log has
        /// content.
        /// </summary>
        private void FinishCopy()
        {
            EnableControls(true);
            this.UseWaitCursor = false;
            this.copying = false;

            if (copySucceed)
            {
                ExceptionHandler.Handler.LogMessage(string.Format(LocalizedStrings.GetString("BulkCopyForm.CopyCompleteMessge"), copiedNum));
            }
            else
            {
                ExceptionHandler.Handler.Push(this.exceptionCausedByCopy);
            }

            if (!LogFileHelper.Instance.IsEmpty)
            {
                DisplayLogFile();
            }
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread; BeginInvoke queues the modal progress dialog onto
        /// the UI thread, so this method does not wait for it.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.BeginInvoke(new MethodInvoker(ShowBulkCopyProgressDialog));

            this.copiedNum = 0;
            this.copySucceed = true;
            this.exceptionCausedByCopy = null;
            this.copying = true;

            try
            {
                // The worker argument must be a BulkCopy instance, or the cast throws and is
                // recorded as a failed copy.
                Autodesk.Fdo.Fdo.Utilities.BulkCopy.BulkCopy bulkCopy = (Autodesk.Fdo.Fdo.Utilities.BulkCopy.BulkCopy)e.Argument;
                this.copiedNum = bulkCopy.Execute();

                String connProviderName = bulkCopy.TargetConnection.ConnectionInfo.ProviderName;
                // The provider check is case-insensitive through ToUpper; for example "OSGeo.SDF"
                // becomes "OSGEO.SDF", which matches, and the target connection is closed and
                // reopened after the copy.
                String valUpperCasedProviderName = connProviderName.ToUpper();
                if (valUpperCasedProviderName.Contains("SDF") || valUpperCasedProviderName.Contains("SHP"))
                {
                    bulkCopy.TargetConnection.Close();
                    bulkCopy.TargetConnection.Open();
                }

            }
            catch (Exception exception)
            {
                // Any exception from Execute or the reopen is kept for later reporting instead of
                // propagating; copiedNum keeps the value it had, 0 if Execute threw.
                this.exceptionCausedByCopy = exception;
                this.copySucceed = false;
                return;
            }
        }

        /// <summary>
        /// Same steps as worker_DoWork, but it copies with the bulkCopy field instead of a worker
        /// argument.
        /// </summary>
        void tester_DoWork()
        {
            this.BeginInvoke(new MethodInvoker(ShowBulkCopyProgressDialog));

            this.copiedNum = 0;
            this.copySucceed = true;
            this.exceptionCausedByCopy = null;
            this.copying = true;

            try
            {
                this.copiedNum = bulkCopy.Execute();

                String connProviderName = bulkCopy.TargetConnection.ConnectionInfo.ProviderName;
                String valUpperCasedProviderName = connProviderName.ToUpper();
                if (valUpperCasedProviderName.Contains("SDF") || valUpperCasedProviderName.Contains("SHP"))
                {
                    bulkCopy.TargetConnection.Close();
                    bulkCopy.TargetConnection.Open();
                }

            }
            catch (Exception exception)
            {
                this.exceptionCausedByCopy = exception;
                this.copySucceed = false;
                return;
            }
        }

        /// <summary>
        /// Runs the copy on the calling thread with the same state reset and SDF/SHP reopen.
        /// Controls stay disabled and the wait cursor stays on until FinishCopy or
        /// SynchronizeBulkCopyEnd restores them.
        /// </summary>
        private void StartCopy()
        {
            this.UseWaitCursor = true;
            EnableControls(false);


            this.copiedNum = 0;
            this.copySucceed = true;
            this.exceptionCausedByCopy = null;
            this.copying = true;

            try
            {
                this.copiedNum = bulkCopy.Execute();

                String connProviderName = bulkCopy.TargetConnection.ConnectionInfo.ProviderName;
                String valUpperCasedProviderName = connProviderName.ToUpper();
                if (valUpperCasedProviderName.Contains("SDF") || valUpperCasedProviderName.Contains("SHP"))
                {
                    bulkCopy.TargetConnection.Close();
                    bulkCopy.TargetConnection.Open();
                }

            }
            catch (Exception exception)
            {
                this.exceptionCausedByCopy = exception;
                this.copySucceed = false;
                return;
            }
        }
        #region Pop Down ComboBox

        /// <summary>
        /// Fired when the user picks a name in the popup; it relies on targetTreeView.SelectedNode,
        /// which MouseDown sets before showing the popup.
        /// </summary>
        void options_SelectedValueChanged(object sender, EventArgs e)
        {
            // An empty choice, or the name the node already shows, changes nothing; in every case
            // the popup is hidden afterwards.
            if (!options.SelectedValue.Equals("") && !options.SelectedValue.Equals(targetTreeView.SelectedNode.Text))
            {
                targetTreeView.SelectedNode.Text = options.SelectedValue;
                // Update Extra Info Nodes
                UpdateExtraInfoNode(targetTreeView.SelectedNode, options.SelectedValue);
            }
            options.Hide();
        }

        /// <summary>
        /// e.Label is null when the edit ends without a change, so nothing happens. A blank or
        /// whitespace-only label sets CancelEdit, which restores the old text. Any other label
        /// becomes the ExtraInfoNode's TargetName and refreshes candidate lists below it.
        /// </summary>
        private void targetTreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Label != null)
            {
                if (e.Label.Trim().Length > 0)
                {
                    UpdateExtraInfoNode(e.Node, e.Label);
                }
                else
                {
                    e.CancelEdit = true;
                }
            }
        }

        /// <summary>
        /// Only enabled target nodes, meaning those whose source node is checked or partially
        /// checked, can be renamed in place.
        /// </summary>
        private void targetTreeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Node.Tag == null || e.Node.Tag.Equals(TREENODE_DISABLED))
            {
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// Draws a small black down-arrow triangle in the square right of an enabled node's label
        /// when the node has at least one candidate target name. For a 16-pixel high node whose
        /// arrow square starts at (100,20), the points are (104,25), (112,25) and (108,29).
        /// </summary>
        private void targetTreeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (e.Node.Tag != null && e.Node.Tag.Equals(TREENODE_ENABLED) &&
                this.GetTargetNodeValues(e.Node).Count > 0)
            {
                Rectangle rect = DownArrowBounds(e.Node);
                Point topLeft = new Point(rect.X + rect.Width / 4, rect.Y + rect.Height / 3);
                Point topRight = new Point(topLeft.X, topLeft.Y);
                topRight.Offset(rect.Width / 2, 0);
                Point bot = new Point(topLeft.X, topLeft.Y);
                bot.Offset(rect.Width / 4, rect.Height / 4);
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.FillPolygon(Brushes.Black, new Point[] { topLeft, topRight, bot, topLeft });
            }
            // Resets smoothing so the default text drawing that follows is not antialiased.
            e.Graphics.SmoothingMode = SmoothingMode.None;

            if (e.Node.IsEditing)
            {
                // A workaround for: when click the down arrow then the e.Node.IsEditing would be true, the text will be drawn in Edit mode,
                // so I have to skip the drawing when the node is in Edit mode.
                e.Graphics.FillRectangle(Brushes.White, NodeBounds(e.Node));
                e.DrawDefault = false;
                return;
            }

            // The arrow square lies outside node.Bounds, so the default text drawing does not
            // paint over the triangle drawn above.
            e.DrawDefault = true;
        }

        /// <summary>
        /// The popup is a separate window, so it has to be hidden explicitly when the target tree
        /// loses focus.
        /// </summary>
        private void targetTreeView_Leave(object sender, EventArgs e)
        {
            if (options.Visible)
            {
                options.Hide();
            }
        }

        /// <summary>
        /// Left clicks only. The node under the cursor becomes selected; a click inside its arrow
        /// square opens the name popup, and a click elsewhere on a node hides it. Clicks on empty
        /// tree space return before either happens.
        /// </summary>
        private void targetTreeView_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            TreeNode node = targetTreeView.GetNodeAt(e.X, e.Y);
            if (node == null)
            {
                return;
            }

            targetTreeView.SelectedNode = node;

            Rectangle rect = DownArrowBounds(node);
            if (rect.Contains(e.X, e.Y))
            {
                // The two trees share one structure, so a path taken from the target tree also
                // finds the matching source node. The popup opens only for nodes whose source is
                // checked or partially checked.
                string path = SyncTree.Utility.GetNodePath(targetTreeView, node);
                CheckBoxTreeNode source = (CheckBoxTreeNode)SyncTree.Utility.FindNode(sourceTreeView, path);
                if (source != null && source.State != CheckBoxTreeNode.CheckState.Unchecked)
                {
                    // The ExtraInfoNode must exist for this path, because InitDropDown reads its
                    // Type without a null check.
                    ExtraInfoNode extraNode = ExtraInfoManager.Manager.Find(path);
                    InitDropDown(extraNode);

                    // With no candidate names the popup stays closed, which matches DrawNode
                    // drawing no arrow.
                    if (options.Values.Length > 0)
                    {
                        Rectangle bounds = node.Bounds;
                        // The popup opens directly under the node's label, converted from tree
                        // client coordinates to screen coordinates.
                        Point showAt = new Point(bounds.X, node.Bounds.Y + node.Bounds.Height);
                        options.Location = targetTreeView.PointToScreen(showAt);
                        options.Show(false);
                    }
                }
            }
            else
            {
                options.Hide();
            }
        }

        private void targetTreeView_MouseLeave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Root-level nodes (schemas) and disabled nodes turn off the add-property inputs, so
        /// properties can only be added under enabled class-level or deeper nodes.
        /// </summary>
        private void targetTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Level == 0 || e.Node.Tag == null || e.Node.Tag.Equals(TREENODE_DISABLED))
            {
                btnAddProperty.Enabled = false;
                txtPropertyName.Enabled = false;
                cmbPropertyType.Enabled = false;
                txtPropertyValue.Enabled = false;
            }
            else
            {
                btnAddProperty.Enabled = true;
                txtPropertyName.Enabled = true;
                cmbPropertyType.Enabled = true;
                txtPropertyValue.Enabled = true;
            }
        }

        private void targetTreeView_MouseUp(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Does nothing until a target is selected. It then refreshes the target version list when
        /// the provider supports long transactions, and otherwise empties and disables it. Finally
        /// it hands the target's schemas to every top-level target node so their ExtraInfoNodes get
        /// candidate lists.
        /// </summary>
        private void InitExtraInfoNodes()
        {

            if (targetConnectionName.SelectedIndex != -1)
            {
                IConnection connection = GetTargetConnection();
                if (connection == null)
                {
                    return;
                }

                if (connection.ConnectionCapabilities.SupportsLongTransactions())
                {
                    InitVersion(targetVersion, connection);
                    targetVersion.Enabled = true;
                }
                else
                {
                    targetVersion.Items.Clear();
                    targetVersion.Enabled = false;
                }

                FeatureSchemaCollection featureSchemas = CopyManager.GetSchemas(connection);
                foreach (TreeNode child in targetTreeView.Nodes)
                {
                    CopyManager.ApplySchemaCollection(child, featureSchemas);
                }
            }

        }

        // After change source connection, all the extra info nodes of source 
        // and target nodes should be updated.
        private void ForceUpdateAllExtraInfoNodesBySourceTree(TreeNode node)
        {
            // Unlike UpdateAllExtraInfoNodes, this updates every mapped node whatever its check
            // state, using the source node's text as the target name.
            CheckBoxTreeNode source = node as CheckBoxTreeNode;
            if (source != null)
            {
                TreeNode target = SyncTree.Utility.FindNode(targetTreeView, SyncTree.Utility.GetNodePath(sourceTreeView, source));
                if (target != null)
                {
                    UpdateExtraInfoNode(target, source.Text);
                }
            }
            // The recursion reads source.Nodes, so every node passed in is expected to be a
            // CheckBoxTreeNode.
            foreach (TreeNode child in source.Nodes)
            {
                ForceUpdateAllExtraInfoNodesBySourceTree(child);
            }
        }

        /// <summary>
        /// A new source rebuilds both trees from the ground up: versions, source tree, cloned
        /// target structure, target schema lists, then target names reset to the source names.
        /// </summary>
        private void SourceConnectionName_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox.SelectedIndex != -1)
            {
                // Check Version
                IConnection connection = GetSourceConnection();
                if (connection == null)
                {
                    return;
                }

                // Long-transaction sources get a version list to pick from; others get an empty,
                // disabled version box.
                if (connection.ConnectionCapabilities.SupportsLongTransactions())
                {
                    InitVersion(sourceVersion, connection);
                    sourceVersion.Enabled = true;
                }
                else
                {
                    sourceVersion.Items.Clear();
                    sourceVersion.Enabled = false;
                }
                // Init Source
                CopyManager.GenerateSourceTreeView(connection,
                                            sourceTreeView,
                                            targetTreeView);
                // Copies the source tree's shape into the target tree, so every path lookup
                // between the two trees finds a partner node.
                SyncTree.Utility.CloneStructure(sourceTreeView, targetTreeView);
                sourceTreeView.ExpandAll();
                // Selects the first schema when the source has any, which fires AfterSelect and
                // sets the add-property inputs accordingly.
                if (sourceTreeView.Nodes.Count > 0)
                {
                    sourceTreeView.SelectedNode = sourceTreeView.Nodes[0];
                }
                // after a new connection is specified, the ExtraInfoNodes will be cleared in GenerateSourceTreeView,
                // and need to be initialized again here. Otherwise the BulkCopy would crash.
                InitExtraInfoNodes();
                // foreach extra info nodes that is in the Source, re set its TargetName. . 
                // in case some name doesn't match the existing target features
                foreach (TreeNode child in sourceTreeView.Nodes)
                {
                    // Runs after InitExtraInfoNodes, so the target schemas are already attached
                    // when each name is rechecked against them.
                    this.ForceUpdateAllExtraInfoNodesBySourceTree(child);
                }
            }
        }

        /// <summary>
        /// A new target reloads candidate names, then reapplies every source check state to the
        /// target tree. The invalidate repaints the dropdown arrows, whose presence depends on the
        /// new candidates.
        /// </summary>
        private void TargetConnectionName_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox.SelectedIndex != -1)
            {
                InitExtraInfoNodes();

                foreach (TreeNode child in sourceTreeView.Nodes)
                {
                    UpdateAllExtraInfoNodes(child);
                }
                targetTreeView.Invalidate();
            }
        }

        /// <summary>
        /// Checked and partially checked source nodes make their target node enabled, copy the
        /// source text and refresh its ExtraInfoNode. Unchecked nodes are left as they are, but
        /// their children are still visited.
        /// </summary>
        private void UpdateAllExtraInfoNodes(TreeNode node)
        {
            CheckBoxTreeNode source = node as CheckBoxTreeNode;
            if (source != null && source.State != CheckBoxTreeNode.CheckState.Unchecked)
            {
                TreeNode target = SyncTree.Utility.FindNode(targetTreeView, SyncTree.Utility.GetNodePath(sourceTreeView, source));
                if (target != null)
                {
                    switch (source.State)
                    {
                        case CheckBoxTreeNode.CheckState.Checked:
                            target.ForeColor = TREENODE_ENABLED_COLOR;
                            target.Tag = TREENODE_ENABLED;
                            target.Text = source.Text;
                            // Note: must update this first, otherwise the BulkCopy crashes.
                            UpdateExtraInfoNode(target, source.Text);
                            break;
                        case CheckBoxTreeNode.CheckState.PatialChecked:
                            target.ForeColor = TREENODE_ENABLED_COLOR;
                            target.Tag = TREENODE_ENABLED;
                            target.Text = source.Text;
                            UpdateExtraInfoNode(target, source.Text);
                            break;
                        case CheckBoxTreeNode.CheckState.Unchecked:
                            target.ForeColor = TREENODE_DISABLED_COLOR;
                            target.Tag = TREENODE_DISABLED;
                            switch (source.Type)
                            {
                                case NodeType.Schema:
                                    target.Text = SyncTree.Utility.DefaultSchemaText;
                                    break;
                                case NodeType.Table:
                                case NodeType.Class:
                                    target.Text = SyncTree.Utility.DefaultClassText;
                                    break;
                                case NodeType.Property:
                                case NodeType.Geometry:
                                    target.Text = SyncTree.Utility.DefaultPropertyText;
                                    break;
                            }
                            break;
                    }
                }
            }

            // Recursively invoke the update
            foreach (TreeNode child in source.Nodes)
            {
                UpdateAllExtraInfoNodes(child);
            }
        }

        /// <summary>
        /// Empties both trees and closes the popup window, which is not a child control of the
        /// form.
        /// </summary>
        private void BulkCopyForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            sourceTreeView.Nodes.Clear();
            targetTreeView.Nodes.Clear();
            options.Close();
        }

        /// <summary>
        /// Returns early when neither the node's current state nor e.State is Unchecked, so a
        /// change between checked and partially checked leaves the target node alone. When a node
        /// becomes unchecked its target node turns gray, is tagged Disabled and shows the
        /// placeholder text for its node type, without touching its ExtraInfoNode.
        /// </summary>
        private void sourceTreeView_AfterNodeCheckStateChange(object sender, CheckBoxTreeNodeStateChangeEventArgs e)
        {
            CheckBoxTreeNode source = e.Node;
            if (source.State != CheckBoxTreeNode.CheckState.Unchecked &&
                    e.State != CheckBoxTreeNode.CheckState.Unchecked)
            {
                return;
            }

            TreeNode target = SyncTree.Utility.FindNode(targetTreeView, SyncTree.Utility.GetNodePath(sourceTreeView, source));
            if (target != null)
            {
                switch (source.State)
                {
                    case CheckBoxTreeNode.CheckState.Checked:
                        target.ForeColor = TREENODE_ENABLED_COLOR;
                        target.Tag = TREENODE_ENABLED;
                        target.Text = source.Text;
                        UpdateExtraInfoNode(target, source.Text);
                        break;
                    case CheckBoxTreeNode.CheckState.PatialChecked:
                        target.ForeColor = TREENODE_ENABLED_COLOR;
                        target.Tag = TREENODE_ENABLED;
                        target.Text = source.Text;
                        UpdateExtraInfoNode(target, source.Text);
                        break;
                    case CheckBoxTreeNode.CheckState.Unchecked:
                        target.ForeColor = TREENODE_DISABLED_COLOR;
                        target.Tag = TREENODE_DISABLED;
                        switch (source.Type)
                        {
                            case NodeType.Schema:
                                target.Text = SyncTree.Utility.DefaultSchemaText;
                                break;
                            case NodeType.Table:
                            case NodeType.Class:
                                target.Text = SyncTree.Utility.DefaultClassText;
                                break;
                            case NodeType.Property:
                            case NodeType.Geometry:
                                target.Text = SyncTree.Utility.DefaultPropertyText;
                                break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Needs a selected target node. Its path locates the ExtraInfoNode that
        /// CopyManager.AddNewProperty receives together with both trees.
        /// </summary>
        private void OnAddProperty(Object sender, EventArgs e)
        {
            // Figure out the schema name, class name, and the property name
            TreeNode targetNode = targetTreeView.SelectedNode;
            string path = SyncTree.Utility.GetNodePath(targetTreeView, targetNode);
            ExtraInfoNode extraNode = ExtraInfoManager.Manager.Find(path);
            // Currently only support to add new property from source for a class.
            CopyManager.AddNewProperty(extraNode, sourceTreeView, targetTreeView);
        }

        private void OnDeleteProperty(Object sender, EventArgs e)
        {
            // Figure out the schema name, class name, and the property name
            TreeNode targetNode = targetTreeView.SelectedNode;
            string path = SyncTree.Utility.GetNodePath(targetTreeView, targetNode);
            ExtraInfoNode extraNode = ExtraInfoManager.Manager.Find(path);
        }
        #endregion

        #region Interface Functions
        /// <summary>
        /// Write-only switch that turns the default value inputs (type combo and value box) on or
        /// off together.
        /// </summary>
        public bool EnableDefaultValueSetting
        {
            set
            {
                cmbPropertyType.Enabled = value;
                txtPropertyValue.Enabled = value;
            }
        }

        /// <summary>
        /// Shows the destination context menu at x,y relative to sender, which must be a Control or
        /// the cast throws.
        /// </summary>
        public void PopupMenu(object sender, int x, int y)
        {
            DestinationContextMenu.Show((Control)sender, x, y);
        }

        public void SetPopupMenu(object sender)
        {
            ((Control)sender).ContextMenuStrip = DestinationContextMenu;
        }

        /// <summary>
        /// These accessors hand out the option checkboxes themselves, so callers can read or change
        /// their Checked state directly.
        /// </summary>
        public CheckBox GetIgnoreInsertErrors()
        {
            return IgnoreInsertErrors;
        }

        public CheckBox GetIgnoreUnmatchedData()
        {
            return IgnoreUnmatchedData;
        }

        public CheckBox GetIgnoreCoordinateSystem()
        {
            return IgnoreCoordinateSystem;
        }
        #endregion


        /// <summary>
        /// Lists every feature source held by gws in the source list, the target list or both,
        /// depending on its command capabilities; a source that qualifies for both appears twice.
        /// gws must already be set by IntializeConnection.
        /// </summary>
        private void InitConnection()
        {

            IGWSFeatureSourceCollection fsc = gws.FeatureSourceCollection;
            sourceConnectionName.Items.Clear();
            targetConnectionName.Items.Clear();

            foreach (string name in fsc.Names)
            {
                // StartSession is called here to get a connection for the capability checks.
                IConnection connection = fsc.Find(name).StartSession().Connection;
                if (ValidateSourceConnection(connection))
                {
                    sourceConnectionName.Items.Add(name);
                }
                if (ValidateTargetConnection(connection))
                {
                    targetConnectionName.Items.Add(name);
                }
            }
        }

        /// <summary>
        /// Pairs connectionNames[i] with connections[i], so connections needs at least as many
        /// entries as connectionNames. Each source is connected before it is added. The returned
        /// IGWS replaces any earlier one held by this form.
        /// </summary>
        public IGWS IntializeConnection(List<string> connectionNames, List<IConnection> connections)
        {
            gws = new IGWS();

            IGWSFeatureSourceCollection fsc = gws.FeatureSourceCollection;

            for (int i = 0; i < connectionNames.Count; i++)
            {
                IGWSFeatureSource source = IGWSFeatureSource.Create(connections[i]);
                source.Connect();
                fsc.Add(connectionNames[i], source);
            }

            return gws;
        }
        // Given a target name, The allowed target elements are returned.
        private void InitDropDown(ExtraInfoNode node)
        {
            // Fills the popup with the candidate names for the node's type: target schema names
            // for schemas, class names for classes and tables, property names for properties and
            // geometry. A null collection leaves the list empty.
            List<string> values = new List<string>();
            switch (node.Type)
            {
                case NodeType.Schema:
                    if (node.Schemas != null)
                    {
                        foreach (FeatureSchema item in node.Schemas)
                        {
                            values.Add(item.Name);
                        }
                    }
                    break;
                case NodeType.Class:
                case NodeType.Table:
                    if (node.Classes != null)
                    {
                        foreach (ClassDefinition item in node.Classes)
                        {
                            values.Add(item.Name);
                        }
                    }
                    break;
                case NodeType.Property:
                case NodeType.Geometry:
                    if (node.Properties != null)
                    {
                        foreach (PropertyDefinition item in node.Properties)
                        {
                            values.Add(item.Name);
                        }
                    }
                    break;
            }

            options.Values = values.ToArray();
        }

        /// <summary>
        /// The same name collection as InitDropDown, but it returns the list and returns an empty
        /// one when no ExtraInfoNode exists for the path. DrawNode calls it for every enabled node
        /// it paints.
        /// </summary>
        private List<string> GetTargetNodeValues(TreeNode targetNode)
        {
            string path = SyncTree.Utility.GetNodePath(targetTreeView, targetNode);
            ExtraInfoNode node = ExtraInfoManager.Manager.Find(path);
            List<string> values = new List<string>();
            if (node != null)
            {
                switch (node.Type)
                {
                    case NodeType.Schema:
                        if (node.Schemas != null)
                        {
                            foreach (FeatureSchema item in node.Schemas)
                            {
                                values.Add(item.Name);
                            }
                        }
                        break;
                    case NodeType.Class:
                    case NodeType.Table:
                        if (node.Classes != null)
                        {
                            foreach (ClassDefinition item in node.Classes)
                            {
                                values.Add(item.Name);
                            }
                        }
                        break;
                    case NodeType.Property:
                    case NodeType.Geometry:
                        if (node.Properties != null)
                        {
                            foreach (PropertyDefinition item in node.Properties)
                            {
                                values.Add(item.Name);
                            }
                        }
                        break;
                }
            }
            return values;
        }

        /// <summary>
        /// This button is also the form's CancelButton, so Escape closes the form too; FormClosing
        /// refuses while a copy is running.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Returns null when no source is chosen. Otherwise it looks up the feature source by the
        /// displayed name and calls StartSession on every call.
        /// </summary>
        private IConnection GetSourceConnection()
        {
            if (sourceConnectionName.SelectedIndex == -1)
            {
                return null;
            }
            IGWSFeatureSourceCollection fsc = gws.FeatureSourceCollection;
            IGWSFeatureSource source = fsc.Find(sourceConnectionName.Items[sourceConnectionName.SelectedIndex].ToString());
            IGWSFeatureSourceSession session = source.StartSession();
            return session.Connection;
        }

        private IConnection GetTargetConnection()
        {
            if (targetConnectionName.SelectedIndex == -1)
            {
                return null;
            }
            IGWSFeatureSourceCollection fsc = gws.FeatureSourceCollection;
            IGWSFeatureSource source = fsc.Find(targetConnectionName.Items[targetConnectionName.SelectedIndex].ToString());
            IGWSFeatureSourceSession session = source.StartSession();
            return session.Connection;
        }

        /// <summary>
        /// Disconnects the selected target feature source and starts a new session on it; nothing
        /// happens when no target is selected or the name is not found.
        /// </summary>
        private void ReopenTargetConnection()
        {
            IGWSFeatureSourceCollection fsc = gws.FeatureSourceCollection;
            if (targetConnectionName.SelectedIndex != -1)
            {
                IGWSFeatureSource source = fsc.Find(targetConnectionName.Items[targetConnectionName.SelectedIndex].ToString());
                if (source != null)
                {
                    source.Disconnect();
                    source.StartSession();
                }
            }
        }

        /// <summary>
        /// Calls must pair false then true. Disabling stores the version boxes' enabled state and
        /// enabling restores it; for example, a source box enabled for long transactions and a
        /// disabled target box return to enabled and disabled. Calling true first would restore the
        /// default false values.
        /// </summary>
        private void EnableControls(bool enable)
        {
            if (enable)
            {
                sourceVersion.Enabled = sourceVersionEnableState;
                targetVersion.Enabled = targetVersionEnableState;
            }
            else
            {
                sourceVersionEnableState = sourceVersion.Enabled;
                targetVersionEnableState = targetVersion.Enabled;

                sourceVersion.Enabled = enable;
                targetVersion.Enabled = enable;
            }

            sourceConnectionName.Enabled = enable;
            targetConnectionName.Enabled = enable;
            startCopyButton.Enabled = enable;
        }

        /// <summary>
        /// Shows the log modally, then deletes the log file once the window closes.
        /// </summary>
        private void DisplayLogFile()
        {
            LogFileWindow window = new LogFileWindow();
            window.Log = LogFileHelper.Instance.Content;
            window.ShowDialog();
            File.Delete(LogFileHelper.Instance.LogFilename);
        }

        /// <summary>
        /// Checks, in order: both connections set, at least one mapped schema, at most one schema
        /// when the target supports only one, and different connection strings. The first three
        /// failures log a message and return false. Matching connection strings return whatever
        /// Handler.Warn returns.
        /// </summary>
        public static bool IsValidBulkCopySetting(Autodesk.Fdo.Fdo.Utilities.BulkCopy.BulkCopy bulkCopy)
        {
            IConnection source = bulkCopy.SourceConnection;
            IConnection target = bulkCopy.TargetConnection;
            if (source == null || target == null)
            {
                ExceptionHandler.Handler.LogMessage(LocalizedStrings.GetString("BulkCopyForm.ConnectionNotSetErrorMsg"));
                return false;
            }
            if (bulkCopy.MappingSchemas.Count == 0)
            {
                ExceptionHandler.Handler.LogMessage(LocalizedStrings.GetString("BulkCopyForm.NoItemSelected"));
                return false;
            }

            if (!target.SchemaCapabilities.SupportsMultipleSchemas)
            {
                if (bulkCopy.MappingSchemas.Count > 1)
                {
                    ExceptionHandler.Handler.LogMessage(LocalizedStrings.GetString("BulkCopyForm.NotSupportMultipleSchemasCopy"));
                    return false;
                }
            }

            if (source.ConnectionString.Equals(target.ConnectionString))
            {
                return ExceptionHandler.Handler.Warn(LocalizedStrings.GetString("BulkCopyForm.SourceTargetDuplicate"));
            }

            return true;
        }

        /// <summary>
        /// maxIndex selects the level: 0 schema, 1 class, 2 property. A null name counts as valid
        /// and leaves maxLen and reservedChars untouched; otherwise both are set for the error
        /// message. For example, the 17-character property name "PARCEL_OWNER_NAME" on an SHP
        /// target exceeds the limit of 12 and is invalid.
        /// </summary>
        private bool ValidateName(String name, int maxIndex, IConnection connection, ref int maxLen, ref String reservedChars)
        {
            bool valid = true;
            if (name == null)
            {
                return true;
            }

            maxLen = -1;
            reservedChars = "";
            int len = name.Length;

            // An empty name is invalid, but the length and character checks still run so maxLen
            // and reservedChars get filled.
            if (len <= 0)
            {
                valid = false;
            }

            if (2 == maxIndex && connection.ConnectionInfo.ProviderName.ToUpper().Contains(SHP_PROVIDER_NAME))
            {
                maxLen = MAX_NAME_SHP;
            }
            else
            {
                maxLen = MAX_NAME[maxIndex];
            }

            if (len > maxLen)
            {
                valid = false;
            }

            reservedChars = connection.SchemaCapabilities.ReservedCharactersForName;

            // Class names on SHP targets also reject the platform's invalid file name characters.
            // NUL, CR, LF and any character already in the reserved list are not appended.
            if (connection.ConnectionInfo.ProviderName.ToUpper().Contains("OSGEO.SHP") && (1 == maxIndex))
            {
                Char[] invaildChars = System.IO.Path.GetInvalidFileNameChars();
                foreach (Char c in invaildChars)
                {
                    if (c != 0x0 && c != '\r' && c != '\n' && (reservedChars == null || !reservedChars.Contains(c.ToString())))
                    {
                        reservedChars += c;
                    }
                }
            }


            // The first reserved character found in the name makes it invalid. A null reserved
            // list means no character check and is turned into "" for the message.
            if (reservedChars != null)
            {
                for (int i = 0; i < len; i++)
                {
                    if (reservedChars.Contains(name[i].ToString()))
                    {
                        valid = false;
                        break;
                    }
                }
            }
            else
            {
                reservedChars = "";
            }


            return valid;
        }

        /// <summary>
        /// Walks schema, class and property levels of the source tree and validates each
        /// non-unchecked node's ExtraInfoNode.TargetName for its level. It expects an ExtraInfoNode
        /// for every such node. After the first failure no further name is validated, so errorNode,
        /// maxLen and reservedChars still describe the failing node.
        /// </summary>
        private bool CheckNames(IConnection connection)
        {
            bool valid = true;
            int maxLen = -1;
            String reservedChars = "";
            TreeNode errorNode = null;
            ExtraInfoNode extraSchemaNode, extraClassNode, extraPropertyNode;
            string path = "";
            foreach (CheckBoxTreeNode schemaNode in sourceTreeView.Nodes)
            {
                if (schemaNode.State != CheckBoxTreeNode.CheckState.Unchecked)
                {
                    // This check and the one at class level end the outer loops after a failure
                    // has been recorded one level further down.
                    if (!valid)
                    {
                        break;
                    }
                    path = SyncTree.Utility.GetNodePath(sourceTreeView, schemaNode);
                    extraSchemaNode = ExtraInfoManager.Manager.Find(path);
                    if (!ValidateName(extraSchemaNode.TargetName, 0, connection, ref maxLen, ref reservedChars))
                    {
                        errorNode = SyncTree.Utility.FindNode(targetTreeView, path);
                        valid = false;
                        break;
                    }

                    foreach (CheckBoxTreeNode classNode in schemaNode.Nodes)
                    {
                        if (classNode.State != CheckBoxTreeNode.CheckState.Unchecked)
                        {
                            if (!valid)
                            {
                                break;
                            }
                            path = SyncTree.Utility.GetNodePath(sourceTreeView, classNode);
                            extraClassNode = ExtraInfoManager.Manager.Find(path);
                            if (!ValidateName(extraClassNode.TargetName, 1, connection, ref maxLen, ref reservedChars))
                            {
                                errorNode = SyncTree.Utility.FindNode(targetTreeView, path);
                                valid = false;
                                break;
                            }
                            foreach (CheckBoxTreeNode propertyNode in classNode.Nodes)
                            {
                                if (propertyNode.State != CheckBoxTreeNode.CheckState.Unchecked)
                                {
                                    path = SyncTree.Utility.GetNodePath(sourceTreeView, propertyNode);
                                    extraPropertyNode = ExtraInfoManager.Manager.Find(path);
                                    if (!ValidateName(extraPropertyNode.TargetName, 2, connection, ref maxLen, ref reservedChars))
                                    {
                                        errorNode = SyncTree.Utility.FindNode(targetTreeView, path);
                                        valid = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                }
            }

            if (!valid)
            {
                // For example, a failing property on an SHP target reports the provider's reserved
                // characters and a maximum length of 12. The matching target node is then selected
                // and opened for editing so the user can correct it at once.
                string errorStr = string.Format(InvalidTargetName, reservedChars, maxLen);
                ExceptionHandler.Handler.LogMessage(errorStr);
                if (errorNode != null)
                {
                    targetTreeView.SelectedNode = errorNode;
                    errorNode.BeginEdit();
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// The target connection is needed first, because name validation depends on its provider
        /// and schema capabilities. After that the BulkCopy is configured, rebuilt from the trees,
        /// validated and confirmed, and the copy is left to the timer tick.
        /// </summary>
        private void startCopyButton_Click(object sender, EventArgs e)
        {
            IConnection targetConnection = GetTargetConnection();
            if (targetConnection == null)
            {
                ExceptionHandler.Handler.LogMessage(LocalizedStrings.GetString("BulkCopyForm.ConnectionNotSetErrorMsg"));
                return;
            }

            if (!CheckNames(targetConnection))
            {
                return;
            }

            // Initialize the bulk copy
            bulkCopy.LogFile = LogFileHelper.Instance.NewLogFileName;
            bulkCopy.SourceConnection = GetSourceConnection();
            bulkCopy.TargetConnection = GetTargetConnection();
            // The three checkboxes are combined into the option flags by CopyManager.SetOptions.
            bulkCopy.Options = (int)CopyManager.SetOptions(
                IgnoreInsertErrors.Checked,
                IgnoreUnmatchedData.Checked,
                IgnoreCoordinateSystem.Checked);
            bulkCopy.TransactionSize = DEFAULT_TRANSACTION_SIZE;

            // GetBulkCopyFromTree returns the BulkCopy the field then holds; later steps and the
            // timer tick use that instance.
            bulkCopy = CopyManager.GetBulkCopyFromTree(bulkCopy, sourceTreeView, targetTreeView);
            if (!IsValidBulkCopySetting(bulkCopy))
            {
                return;
            }

            // Pop up a warning message before the operation is actually executed.
            if (showAgain)
            {
                
                BulkCopyStartWarningDialog bulkCopyStartWarningDialog = new BulkCopyStartWarningDialog();
                if (bulkCopyStartWarningDialog.ShowDialog() != DialogResult.OK)
                {
                    showAgain = bulkCopyStartWarningDialog.ShowAgain;
                    return;
                }
                else
                {
                    showAgain = bulkCopyStartWarningDialog.ShowAgain;
                }
            }

            // A new progress dialog is created for every copy, and its cancel event is
            // unsubscribed again in SynchronizeBulkCopyEnd.
            progressDialog = new BulkCopyProgressDialog();
            progressDialog.CopyCancelled += new EventHandler(progressDialog_CopyCancelled);
            isFirstCallback = true;
            progressDialog.Show();

            // The copy starts on the next timer tick (100 ms by default, no Interval is set),
            // after the modeless progress dialog has been shown and control has returned to the
            // message loop.
            scheduleTimer.Enabled = true;

        }

        private void scheduleTimer_Tick(Object sender, System.EventArgs e)
        {
            // Disabled first so the tick fires only once per start click.
            scheduleTimer.Enabled = false;

            SynchronizeBulkCopyStart();

            SynchronizeBulkCopyEnd();
        }

        /// <summary>
        /// Reset for each copy so the first ObjectAdded callback switches the progress dialog into
        /// its data-copying display.
        /// </summary>
        bool isFirstCallback = true;
        /// <summary>
        /// Runs the copy on the UI thread. The ObjectAdded handler keeps the window responsive and
        /// carries cancellation. Removing the handler with a new delegate works because delegates
        /// compare by target and method, so handlers do not pile up across copies.
        /// </summary>
        private void SynchronizeBulkCopyStart()
        {
            copyCancelled = false;
            this.UseWaitCursor = true;
            EnableControls(false);

            copiedNum = 0;
            copySucceed = true;
            exceptionCausedByCopy = null;
            copying = true;

            try
            {
                bulkCopy.ObjectAdded += new ObjectAddedEventHandler(bulkCopy_ObjectAdded);
                copiedNum = bulkCopy.Execute(10);
                bulkCopy.ObjectAdded -= new ObjectAddedEventHandler(bulkCopy_ObjectAdded);

                // Same case-insensitive SDF/SHP close-and-reopen of the target connection as in
                // the other copy paths.
                String connProviderName = bulkCopy.TargetConnection.ConnectionInfo.ProviderName;
                String valUpperCasedProviderName = connProviderName.ToUpper();
                if (valUpperCasedProviderName.Contains("SDF") || valUpperCasedProviderName.Contains("SHP"))
                {
                    bulkCopy.TargetConnection.Close();
                    bulkCopy.TargetConnection.Open();
                }

            }
            catch (Exception copyException)
            {
                // The exception is stored for SynchronizeBulkCopyEnd and the handler is detached
                // here too, so a failed copy leaves no subscription behind.
                this.exceptionCausedByCopy = copyException;
                this.copySucceed = false;
                bulkCopy.ObjectAdded -= new ObjectAddedEventHandler(bulkCopy_ObjectAdded);
            }
        }

        /// <summary>
        /// Closes the progress dialog, restores controls and flags, then shows the copied count on
        /// success or cancellation, or pushes the stored exception otherwise.
        /// </summary>
        private void SynchronizeBulkCopyEnd()
        {
            if (progressDialog != null)
            {
                progressDialog.CopyCancelled -= new EventHandler(progressDialog_CopyCancelled);
                progressDialog.Close();
            }

            EnableControls(true);
            this.UseWaitCursor = false;
            this.copying = false;
            // Note: copyCancelled == true means the copy operation has succeed, too.
            if (copySucceed || copyCancelled)
            {
                BulkCopyResultInfoDialog bulkCopyResultInfoWindow = new BulkCopyResultInfoDialog();
                bulkCopyResultInfoWindow.CopiedNum = copiedNum;
                bulkCopyResultInfoWindow.ShowDialog();
                return;
            }
            else
            {
                ExceptionHandler.Handler.Push(this.exceptionCausedByCopy);
            }
        }

        /// <summary>
        /// Called by Execute for added objects on the UI thread. The first call switches the
        /// progress dialog to data copying.
        /// </summary>
        void bulkCopy_ObjectAdded(IProgressArgs args)
        {
            if (isFirstCallback)
            {
                if (progressDialog != null)
                {
                    progressDialog.StartCopyData();
                }
                isFirstCallback = false;
            }
            // Pumps every pending window message while Execute is still running on this thread, so
            // the progress dialog repaints and its cancel click can reach
            // progressDialog_CopyCancelled.
            Application.DoEvents();

            // Checked after DoEvents, so a cancel click handled during this callback already stops
            // the copy at this object.
            if (copyCancelled)
            {
                args.Status = ProgressStatus.Cancelled;
            }
        }

        /// <summary>
        /// A source must offer DescribeSchema, Select and GetSpatialContexts; the scan stops once
        /// all three have been seen. An empty command list gives false. Qualifying connections are
        /// then filtered by provider name.
        /// </summary>
        public static bool ValidateSourceConnection(IConnection connection)
        {
            bool ret = false;
            bool supportDescribe = false;
            bool supportSelect = false;
            bool supportsGetSpatialContexts = false;
            int[] commands = connection.CommandCapabilities.Commands;
            foreach (int c in commands)
            {
                CommandType commandType = (CommandType)c;
                if (commandType == CommandType.CommandType_DescribeSchema)
                {
                    supportDescribe = true;
                }
                if (CommandType.CommandType_Select == commandType)
                {
                    supportSelect = true;
                }
                if (CommandType.CommandType_GetSpatialContexts == commandType)
                {
                    supportsGetSpatialContexts = true;
                }
                if (supportDescribe && supportSelect && supportsGetSpatialContexts)
                {
                    ret = true;
                    break;
                }
            }

            if (!ret)
            {
                return ret;
            }

            return ValidateSourceProvider(connection.ConnectionInfo.ProviderName);
        }

        /// <summary>
        /// Case-insensitive substring match; for example "OSGeo.WMS" becomes "OSGEO.WMS" and is
        /// rejected as a source.
        /// </summary>
        public static bool ValidateSourceProvider(string providerName)
        {
            string upperCasedProviderName = providerName.ToUpper();
            if (upperCasedProviderName.Contains("OSGEO.WMS") || upperCasedProviderName.Contains("AUTODESK.RASTER"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike sources, targets are judged only by their command list; no provider name is
        /// excluded, and an empty list gives false.
        /// </summary>
        public static bool ValidateTargetConnection(IConnection connection)
        {
            bool ret = false;
            bool supportsCreateSchema = false;
            bool supportInsert = false;
            bool supportDescribe = false;
            bool supportsGetSpatialContexts = false;
            int[] commands = connection.CommandCapabilities.Commands;
            foreach (int c in commands)
            {
                CommandType commandType = (CommandType)c;
                if (commandType == CommandType.CommandType_ApplySchema)
                {
                    supportsCreateSchema = true;
                }
                // A target needs ApplySchema, Insert, DescribeSchema and GetSpatialContexts. The scan
                // stops as soon as all four are seen.
                if (CommandType.CommandType_Insert == commandType)
                {
                    supportInsert = true;
                }
                if (CommandType.CommandType_DescribeSchema == commandType)
                {
                    supportDescribe = true;
                }
                if (CommandType.CommandType_GetSpatialContexts == commandType)
                {
                    supportsGetSpatialContexts = true;
                }
                if (supportsCreateSchema && supportInsert && supportDescribe && supportsGetSpatialContexts)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Opens the bulk copy help topic in the host's help system, using the path supplied by
        /// GetHelpPath when there is a subscriber.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            String helpFile = "";
            if (GetHelpPath != null)
            {
                helpFile = GetHelpPath();
            }
            Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(helpFile, "bulk_copy_dialog_box");
        }

        /// <summary>
        /// Saves the current mapping and options to XML. The BulkCopy field is rebuilt from the
        /// trees before the file dialog opens, so it is replaced even when the user cancels.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = LocalizedStrings.GetString("BulkCopyForm.XMLFileDescription");
            dlg.DefaultExt = "xml";
            bulkCopy.Options = (int)CopyManager.SetOptions(
                IgnoreInsertErrors.Checked,
                IgnoreUnmatchedData.Checked,
                IgnoreCoordinateSystem.Checked);
            bulkCopy = CopyManager.GetBulkCopyFromTree(bulkCopy, sourceTreeView, targetTreeView);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (File.Exists(dlg.FileName))
                {
                    // An existing read-only file gets a warning and nothing is written; write
                    // errors are shown as a warning message instead of propagating.
                    if ((File.GetAttributes(dlg.FileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        MessageBox.Show(LocalizedStrings.GetString("SaveMapping.FileReadOnly"), LocalizedStrings.GetString("MessageBox.WarningTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                try
                {
                    bulkCopy.WriteXml(dlg.FileName);
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message, LocalizedStrings.GetString("MessageBox.WarningTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Loads a mapping from XML into the BulkCopy field and applies it to both trees and the
        /// option checkboxes. A read failure or an empty mapping logs an error and leaves the trees
        /// unchanged.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = LocalizedStrings.GetString("BulkCopyForm.XMLFileDescription");
            dlg.DefaultExt = "xml";

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    bulkCopy.ReadXml(dlg.FileName);
                }
                catch (Exception)
                {
                    ExceptionHandler.Handler.LogMessage(LocalizedStrings.GetString("BulkCopyForm.XMLFileErrorMsg"));
                    return;
                }
                if (bulkCopy.MappingSchemas.Count == 0)
                {
                    ExceptionHandler.Handler.LogMessage(LocalizedStrings.GetString("BulkCopyForm.XMLFileErrorMsg"));
                    return;
                }

                IConnection sourceConnection = GetSourceConnection();
                IConnection targetConnection = GetTargetConnection();
                // Both connections must be chosen, because the trees the mapping is applied to
                // come from them.
                if (sourceConnection == null || targetConnection == null)
                {
                    ExceptionHandler.Handler.LogMessage(LocalizedStrings.GetString("BulkCopyForm.ConnectionNotSetErrorMsg"));
                    return;
                }

                // Redraw is suspended and both trees collapsed while the mapping is applied, then
                // resumed after the checkboxes are set.
                sourceTreeView.BeginUpdate();
                targetTreeView.BeginUpdate();
                sourceTreeView.CollapseAll();
                targetTreeView.CollapseAll();
                bool ret = CopyManager.ApplyBulkCopyToTree(bulkCopy, sourceTreeView, targetTreeView);
                // The local options dictionary hides the PopupWindow field within this block; its
                // three keys map back to the three checkboxes.
                Dictionary<String, bool> options = CopyManager.GetOptions((BulkCopyOptions)bulkCopy.Options);
                this.IgnoreInsertErrors.Checked = options["ignore_insert_errors"];
                this.IgnoreUnmatchedData.Checked = options["ignore_unmatched_data"];
                this.IgnoreCoordinateSystem.Checked = options["ignore_coordinate_system"];

                sourceTreeView.EndUpdate();
                targetTreeView.EndUpdate();
                // A false result from ApplyBulkCopyToTree logs a message, but the parts already
                // applied stay in place.
                if (!ret)
                {
                    ExceptionHandler.Handler.LogMessage(LocalizedStrings.GetString("BulkCopyForm.ApplyXMLFileErrorMsg"));
                }
            }
        }

        /// <summary>
        /// Replaces the combo contents with every long transaction name from the connection's
        /// reader, then closes the reader.
        /// </summary>
        private void InitVersion(ComboBox combo, IConnection connection)
        {
            combo.Items.Clear();

            ILongTransactionReader versionReader = CopyManager.GetVersions(connection);
            while (versionReader.ReadNext())
            {
                combo.Items.Add(versionReader.GetName());
            }
            versionReader.Close();
        }

        /// <summary>
        /// Choosing a version activates that long transaction on the source connection through
        /// CopyManager.ActiveVersion.
        /// </summary>
        private void sourceVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox.SelectedIndex >= 0)
            {
                IConnection connection = GetSourceConnection();
                if (connection != null)
                {
                    CopyManager.ActiveVersion(connection, comboBox.Items[comboBox.SelectedIndex].ToString());
                }
            }
        }

        private void targetVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox.SelectedIndex >= 0)
            {
                IConnection connection = GetTargetConnection();
                if (connection != null)
                {
                    CopyManager.ActiveVersion(connection, comboBox.Items[comboBox.SelectedIndex].ToString());
                }
            }
        }

        /// <summary>
        /// Set by IntializeConnection and read by every connection lookup; it must be set before
        /// the form loads.
        /// </summary>
        private IGWS gws;
        /// <summary>
        /// Created in InitializeMemeber and replaced whenever a mapping is rebuilt from the trees.
        /// </summary>
        private Autodesk.Fdo.Fdo.Utilities.BulkCopy.BulkCopy bulkCopy;
        private BackgroundWorker worker;
        private int copiedNum;
        /// <summary>
        /// True while a copy runs; FormClosing reads it to refuse closing.
        /// </summary>
        private bool copying;
        private Exception exceptionCausedByCopy;
        /// <summary>
        /// Version box states saved by EnableControls(false) and restored by EnableControls(true).
        /// </summary>
        private bool sourceVersionEnableState;
        private bool targetVersionEnableState;
        private PopupWindow options;
        /// <summary>
        /// Optional preset applied in Load to select feature sources and check classes.
        /// </summary>
        private BulkCopyConfiguration configuration;
        /// <summary>
        /// Applied both when the BulkCopy is created and again before each copy.
        /// </summary>
        private const int DEFAULT_TRANSACTION_SIZE = 200;

        /// <summary>
        /// The SyncTree is built for its effect on the two trees and is not stored. Connections
        /// must be listed before InitConfiguration, which selects them by name.
        /// </summary>
        private void BulkCopyForm_Load(object sender, EventArgs e)
        {
            new SyncTree(sourceTreeView, targetTreeView);
            InitConnection();
            InitConfiguration();

            cmbPropertyType.Items.Clear();
            string[] vals = Enum.GetNames(typeof(DataType));
            foreach (string val in vals)
            {
                // Keeps the text after the first underscore of each DataType name, for example
                // "DataType_String" gives "String". A name without an underscore is kept whole,
                // because IndexOf returns -1.
                cmbPropertyType.Items.Add(val.Substring(val.IndexOf('_') + 1));
            }

            sourceTreeView.ExpandAll();
            if (sourceTreeView.Nodes.Count > 0)
            {
                sourceTreeView.SelectedNode = sourceTreeView.Nodes[0];
            }
        }

        /// <summary>
        /// Must be set before the form loads for its selections to be applied.
        /// </summary>
        public BulkCopyConfiguration Configuration
        {
            get { return configuration; }
            set { configuration = value; }
        }

        private void BulkCopyForm_Shown(object sender, EventArgs e)
        {
            sourceTreeView.Focus();
        }

        /// <summary>
        /// Selecting a source fires SourceConnectionName_SelectedIndexChanged, which builds the
        /// trees before the loop below looks up nodes. FindString matches by prefix, so "Parcels"
        /// can select "Parcels2" if that item sorts first; a missing name gives -1 and no
        /// selection.
        /// </summary>
        private void InitConfiguration()
        {
            if (configuration == null)
            {
                return;
            }

            sourceConnectionName.SelectedIndex = sourceConnectionName.FindString(configuration.FromFeatureSource);
            targetConnectionName.SelectedIndex = targetConnectionName.FindString(configuration.ToFeatureSource);
            int schemaIndex = -1;
            int classIndex = -1;
            foreach (BulkCopyItem item in configuration.Items)
            {
                // IndexOfKey looks nodes up by Name; schemas and classes not found are skipped
                // without a message.
                schemaIndex = sourceTreeView.Nodes.IndexOfKey(item.Schema);
                if (schemaIndex != -1)
                {
                    TreeNode schemaNode = sourceTreeView.Nodes[schemaIndex];
                    schemaNode.Expand();
                    foreach (string className in item.Classes)
                    {
                        classIndex = schemaNode.Nodes.IndexOfKey(className);
                        if (classIndex != -1)
                        {
                            TreeNode classNode = schemaNode.Nodes[classIndex];
                            sourceTreeView.SetState(classNode as CheckBoxTreeNode, CheckBoxTreeNode.CheckState.Checked);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closing is refused while a copy is running and allowed otherwise.
        /// </summary>
        private void BulkCopyForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (copying)
            {
                e.Cancel = true;
                return;
            }
            e.Cancel = false;
        }

        /// <summary>
        /// F1 opens the same help topic as the help button.
        /// </summary>
        private void BulkCopyForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            button5_Click(sender, hlpevent);
        }

        /// <summary>
        /// Only enables the default value inputs.
        /// </summary>
        private void btnAddProperty_Click(object sender, EventArgs e)
        {
            cmbPropertyType.Enabled = true;
            txtPropertyValue.Enabled = true;
        }

        /// <summary>
        /// Win32 message queue functions from user32, declared for direct use of the thread message
        /// queue.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool PostThreadMessage(uint idThread, uint wMsg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetMessage(out Message mMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool TranslateMessage(ref Message mMsg);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool DispatchMessage(ref Message mMsg);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int PeekMessage(out Message mMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg);

        //show and hide BulkCopyProgressDialog
        private void ShowBulkCopyProgressDialog()
        {
            // Created on first use, then shown modally; this call blocks until
            // HideBulkCopyProgressDialog closes it with OK or the user cancels. Afterwards it
            // restores the controls and reports success, or pushes the stored exception.
            if (this.progressDialog == null)
            {
                this.progressDialog = new BulkCopyProgressDialog();
            }
            if (this.progressDialog.ShowDialog() == DialogResult.Cancel)
            {
                MessageBox.Show("Cancel operation hasn't been implemented due to the absence of BulkCopy API support.");
            }

            EnableControls(true);
            this.UseWaitCursor = false;
            this.copying = false;

            if (copySucceed)
            {
                BulkCopyResultInfoDialog bulkCopyResultInfoWindow = new BulkCopyResultInfoDialog();
                bulkCopyResultInfoWindow.CopiedNum = this.copiedNum;
                // A Yes answer in the result dialog opens the log window when the log has content,
                // and otherwise logs a no-log message.
                if (bulkCopyResultInfoWindow.ShowDialog() == DialogResult.Yes)
                {
                	if (!LogFileHelper.Instance.IsEmpty)
	                {
	                    DisplayLogFile();
	                }
	                else
	                {
	                    ExceptionHandler.Handler.LogMessage(LocalizedStrings.GetString("BulkCopyForm.NoLogMessage"));
	                }
                }
            }
            else
            {
                ExceptionHandler.Handler.Push(this.exceptionCausedByCopy);
            }
        }

        private void HideBulkCopyProgressDialog()
        {
            // Setting OK before Close makes the modal ShowDialog return OK, not Cancel.
            // progressDialog must already exist.
            this.progressDialog.DialogResult = DialogResult.OK;
            this.progressDialog.Close();
        }


        /// <summary>
        /// A square one node-height wide, just right of the label; for node bounds (40,20,60,16) it
        /// is (100,20,16,16).
        /// </summary>
        private Rectangle DownArrowBounds(TreeNode node)
        {
            Rectangle nodeRect = node.Bounds;
            return new Rectangle(nodeRect.X + node.Bounds.Width, node.Bounds.Y, node.Bounds.Height, node.Bounds.Height);
        }

        /// <summary>
        /// Label plus arrow square; for the same node this gives (40,20,76,16), the area blanked
        /// while the label is edited.
        /// </summary>
        private Rectangle NodeBounds(TreeNode node)
        {
            return Rectangle.Union(node.Bounds, DownArrowBounds(node));
        }

        /// <summary>
        /// Stores text as the ExtraInfoNode's TargetName and refreshes the candidate lists of the
        /// levels below. The path comes from node.TreeView, so either tree's node can be passed. An
        /// ExtraInfoNode must exist for the path, and property nodes only get their TargetName set.
        /// </summary>
        private void UpdateExtraInfoNode(TreeNode node, string text)
        {
            if (node != null)
            {
                string path = SyncTree.Utility.GetNodePath(node.TreeView, node);
                ExtraInfoNode extraNode = ExtraInfoManager.Manager.Find(path);
                extraNode.TargetName = text;
                switch (extraNode.Type)
                {
                    case NodeType.Schema:
                        // When the schema name matches a target schema, each class below gets that
                        // schema's classes as candidates. If it matches none, every class and
                        // property candidate list below is cleared.
                        FeatureSchema featureSchema = CopyManager.GetSchema(extraNode.Schemas, extraNode.TargetName);
                        if (featureSchema != null)
                        {
                            foreach (TreeNode classNode in node.Nodes)
                            {
                                CopyManager.ApplyClassCollection(classNode, featureSchema.Classes);

                                TreeNode classTarget = classNode;
                                // If the classNode is on sourceTree, then need to find the corresponding targetNode.
                                // Sometimes in updating the ExtraInfoNode, this situation may happen.
                                if (classNode.TreeView == sourceTreeView)
                                    classTarget = SyncTree.Utility.FindNode(targetTreeView, SyncTree.Utility.GetNodePath(sourceTreeView, classNode));
                                foreach (TreeNode propertyNode in classNode.Nodes)
                                {
                                    // We only can use this if the checkbox on classNode is checked, i.e. the tag is checked. Otherwise, it should be set to null.
                                    ClassDefinition nClass = CopyManager.GetClass(featureSchema.Classes, classTarget.Text);
                                    // For example, a target class showing "Roads" that exists in
                                    // the schema, on a node tagged Enabled, gives its properties
                                    // as candidates; any other case clears them.
                                    if ((nClass != null) && (classNode.Tag != null) && classNode.Tag.Equals(TREENODE_ENABLED))
                                        CopyManager.ApplyPropertyCollection(propertyNode, nClass.Properties);
                                    else
                                        CopyManager.ApplyPropertyCollection(propertyNode, null);
                                }
                            }
                        }
                        else
                        {
                            foreach (TreeNode classNode in node.Nodes)
                            {
                                CopyManager.ApplyClassCollection(classNode, null);
                                foreach (TreeNode propertyNode in classNode.Nodes)
                                {
                                    CopyManager.ApplyPropertyCollection(propertyNode, null);
                                }
                            }
                        }
                        break;
                    case NodeType.Class:
                    case NodeType.Table:
                        // A class or table whose target name matches a target class offers that
                        // class's properties to each property node; otherwise their candidate
                        // lists are cleared.
                        ClassDefinition classDefinition = CopyManager.GetClass(extraNode.Classes, extraNode.TargetName);
                        if (classDefinition != null)
                        {
                            foreach (TreeNode propertyNode in node.Nodes)
                            {
                                CopyManager.ApplyPropertyCollection(propertyNode, classDefinition.Properties);
                            }
                        }
                        else
                        {
                            foreach (TreeNode propertyNode in node.Nodes)
                            {
                                CopyManager.ApplyPropertyCollection(propertyNode, null);
                            }
                        }
                        break;
                }
            }
        }
    }
}
