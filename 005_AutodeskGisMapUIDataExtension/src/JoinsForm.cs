/*
 * Edits one join of an extension of a feature source. One of the Initialize methods picks the
 * extension and the join. The extension is either a new one named after the class, or a kept one
 * found by name or given as a native pointer. The join is null when a new join is being defined.
 * Initialize then fills the fields from these and from the columns of the connected feature
 * sources. Picking a target in the tree refills the target's key list. On OK, Check tests the
 * typed names and picks; only then is the join created or changed, and a new extension kept with
 * its feature source and shown by the layer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.Gis.Map.UI.DataExtension
{
    /// <summary>
    /// Defines, appends or edits a join of an extension: its name, the key of the extended class,
    /// the target (a layer, data table or class, picked in the data-layer tree), the target's key
    /// and the join type. OK saves the join into the extension (and keeps a new extension with its
    /// feature source, shown by the layer); a missing or taken value keeps the dialog open.
    /// </summary>
    public class JoinsForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Feature source of the extension; Check looks in it for an extension of the typed name.
        /// </summary>
        private string m_sFeatureSource;
        /// <summary>
        /// Set only by the InitializeToDefine overloads, and read only when a new extension is kept
        /// on OK.
        /// </summary>
        private string m_sLayerHandle;
        /// <summary>
        /// Extension the join is written into; a new one is kept with its feature source only on
        /// OK, so a cancelled dialog leaves the feature source without it.
        /// </summary>
        private MdfModel.ExtensionData m_extension;
        /// <summary>
        /// True only after the first InitializeToDefine overload. It enables the extension name
        /// box, the check for a taken extension name and the call to AddExtension on OK.
        /// </summary>
        private bool m_bNewExtension;
        /// <summary>
        /// Null while a new join is defined, until OK creates it and adds it to the extension;
        /// otherwise the join being edited, which Check lets keep its own name.
        /// </summary>
        private MdfModel.JoinData m_join;

        private Label m_labelExtension;
        private TextBox m_textExtension;
        private Label m_labelJoinName;
        private TextBox m_textJoinName;
        private Label m_labelPrimaryKey;
        private ComboBox m_comboPrimaryKey;
        private Label m_labelTarget;
        private DataLayerComboBoxTree m_treeTarget;
        private Label m_labelTargetKey;
        private ComboBox m_comboTargetKey;
        private Label m_labelJoinType;
        private ComboBox m_comboJoinType;
        /// <summary>
        /// Shows the first failed check, and is emptied when all checks pass.
        /// </summary>
        private Label m_labelError;
        private Button m_btnOk;
        private Button m_btnCancel;

        /// <summary>
        /// Only builds the controls; one of the Initialize methods must run before the dialog is
        /// shown, since Check and OK use the extension it sets.
        /// </summary>
        public JoinsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A first join on the layer: the join goes into a new extension of the class.
        /// </summary>
        public void InitializeToDefine(string sFeatureSource, string sSchema, string sFeatureClass, string sLayerHandle)
        {
            // The layer handle is kept so that OK can make the layer show the new extension.
            m_sLayerHandle = sLayerHandle;
            m_bNewExtension = true;
            // NewExtension proposes a name not taken in the feature source, e.g. ParcelsExtension2
            // when ParcelsExtension exists.
            Initialize(sFeatureSource, DataExtensionApi.NewExtension(sFeatureSource, sSchema, sFeatureClass), null);
        }

        /// <summary>
        /// A join on a layer that shows an extension already: the join goes into that extension.
        /// </summary>
        public void InitializeToDefine(string sFeatureSource, string sSchema, string sFeatureClass, string sLayerHandle, string sExtensionName)
        {
            m_sLayerHandle = sLayerHandle;
            // The layer's extension is already kept, so m_bNewExtension stays false and OK only
            // changes that extension.
            InitializeToAppend(sFeatureSource, sExtensionName);
        }

        public void InitializeToAppend(string sFeatureSource, string sExtensionName)
        {
            // FindExtension throws ArgumentException when the feature source has no such
            // extension, before any field is filled.
            Initialize(sFeatureSource, FindExtension(sFeatureSource, sExtensionName), null);
        }

        public unsafe void InitializeToAppend(string sFeatureSource, MdfModel.Extension* pExtension)
        {
            Initialize(sFeatureSource, MdfModel.Native.Data(pExtension), null);
        }

        public void InitializeToEdit(string sFeatureSource, string sExtensionName, string sJoinName)
        {
            MdfModel.ExtensionData extension = FindExtension(sFeatureSource, sExtensionName);
            // FindJoin throws when the extension has no join of that name, so Initialize is never
            // reached with a missing join.
            Initialize(sFeatureSource, extension, FindJoin(extension, sJoinName));
        }

        public unsafe void InitializeToEdit(string sFeatureSource, MdfModel.Extension* pExtension, string sJoinName)
        {
            MdfModel.ExtensionData extension = MdfModel.Native.Data(pExtension);
            Initialize(sFeatureSource, extension, FindJoin(extension, sJoinName));
        }

        private static MdfModel.ExtensionData FindExtension(string sFeatureSource, string sExtensionName)
        {
            MdfModel.ExtensionData extension = DataExtensionApi.ActiveDocument.FindExtension(sFeatureSource, sExtensionName);
            if (extension == null)
                throw new ArgumentException("The feature source " + sFeatureSource + " has no extension " + sExtensionName + ".");
            return extension;
        }

        private static MdfModel.JoinData FindJoin(MdfModel.ExtensionData extension, string sJoinName)
        {
            MdfModel.JoinData join = extension.FindJoin(sJoinName);
            if (join == null)
                throw new ArgumentException("The extension " + extension.Name + " has no join " + sJoinName + ".");
            return join;
        }

        private void Initialize(string sFeatureSource, MdfModel.ExtensionData extension, MdfModel.JoinData join)
        {
            m_sFeatureSource = sFeatureSource;
            m_extension = extension;
            m_join = join;

            Text = (join == null) ? "New Join" : "Edit Join";
            m_textExtension.Text = extension.Name;
            // Only a new extension can be renamed; a kept one keeps its name.
            m_textExtension.Enabled = m_bNewExtension;
            m_labelPrimaryKey.Text = "Key of " + extension.FeatureClass + ":";
            m_comboPrimaryKey.Items.Clear();
            // The class's data properties; empty when the feature source is offline, which leaves
            // no key to pick and makes Check fail.
            m_comboPrimaryKey.Items.AddRange(DataExtensionApi.DataPropertyNames(sFeatureSource, extension.Schema, extension.FeatureClass).ToArray());

            m_treeTarget.SetImageList();
            m_treeTarget.InitializeTree();
            // The join type defaults to the first entry; an edited join overrides it below.
            m_comboJoinType.SelectedIndex = 0;
            if (join == null)
            {
                // The first free name of Join1, Join2 and so on: with Join1 and Join2 in the
                // extension, the loop gives Join3.
                string sJoinName = "Join1";
                for (int n = 2; extension.FindJoin(sJoinName) != null; ++n)
                    sJoinName = "Join" + n;
                m_textJoinName.Text = sJoinName;
                if (m_comboPrimaryKey.Items.Count > 0)
                    m_comboPrimaryKey.SelectedIndex = 0;
                return;
            }
            m_textJoinName.Text = join.Name;
            m_comboPrimaryKey.SelectedItem = join.PrimaryKey;
            // The target is selected and its columns listed before the stored target key is
            // selected, since that key must be one of the listed items.
            m_treeTarget.SelectedDataName = new DataTableDataName(join.TargetFeatureSource, join.TargetSchema, join.TargetClass);
            FillTargetKeys();
            m_comboTargetKey.SelectedItem = join.TargetKey;
            // The join type's value is used as the item index.
            m_comboJoinType.SelectedIndex = (int)join.Type;
        }

        /// <summary>
        /// The class or table the picked target reads from: a layer's or an extension's feature class,
        /// or the class or table itself; null when nothing (or a heading, source or schema) is picked.
        /// </summary>
        private DataTableDataName TargetTable
        {
            get
            {
                QualifiedDataName target = m_treeTarget.SelectedDataName;
                if (target == null)
                    return null;
                // A layer or an extension is joined through the feature class it reads; any other
                // node type gives null, which Check reports as no target.
                switch (target.DataNameType)
                {
                    case QualifiedDataName.Type.keLayer:
                        LayerDataName layer = (LayerDataName)target;
                        return new DataTableDataName(layer.FeatureSource, layer.Schema, layer.FeatureClass);
                    case QualifiedDataName.Type.keExtension:
                        ExtensionDataName extension = (ExtensionDataName)target;
                        return new DataTableDataName(extension.FeatureSource, extension.Schema, extension.FeatureClass);
                    case QualifiedDataName.Type.keDataTable:
                    case QualifiedDataName.Type.keFeatureClass:
                        return (DataTableDataName)target;
                    default:
                        return null;
                }
            }
        }

        private void FillTargetKeys()
        {
            // Cleared first, so a target without columns (offline, or a heading picked) leaves no
            // stale key behind.
            m_comboTargetKey.Items.Clear();
            DataTableDataName table = TargetTable;
            if (table != null)
                m_comboTargetKey.Items.AddRange(DataExtensionApi.DataPropertyNames(table.FeatureSource, table.Schema, table.DataTable).ToArray());
            // The first column is pre-picked; with none, SelectedItem stays null and Check asks
            // for the keys.
            if (m_comboTargetKey.Items.Count > 0)
                m_comboTargetKey.SelectedIndex = 0;
        }

        private void m_treeTarget_TextChanged(object sender, EventArgs e)
        {
            // Every change of target resets the target key to the new target's first column.
            FillTargetKeys();
        }

        /// <summary>
        /// Returns the message of the first rule that fails, or null when all hold; the order
        /// decides which message is shown.
        /// </summary>
        private string Check(string sExtension, string sJoinName, DataTableDataName table)
        {
            if (sExtension.Length == 0 || sJoinName.Length == 0)
                return "Enter the names of the extension and the join.";
            if (m_bNewExtension && DataExtensionApi.ActiveDocument.FindExtension(m_sFeatureSource, sExtension) != null)
                return "The feature source has an extension " + sExtension + " already.";
            MdfModel.JoinData same = m_extension.FindJoin(sJoinName);
            // An edited join may keep its own name (same is m_join), but may not take the name of
            // another join or of a calculated property, since both are keys of the extension.
            if ((same != null && same != m_join) || m_extension.FindCalculatedProperty(sJoinName) != null)
                return "The extension has a join or property " + sJoinName + " already.";
            if (table == null)
                return "Pick the layer, data table or class to join to.";
            // An offline source gives an empty key list, so this also catches a class or target
            // that cannot be read.
            if (m_comboPrimaryKey.SelectedItem == null || m_comboTargetKey.SelectedItem == null)
                return "Pick the key of each side.";
            return null;
        }

        private void m_btnOk_Click(object sender, EventArgs e)
        {
            // Names are trimmed, so a name of spaces alone counts as empty in Check.
            string sExtension = m_textExtension.Text.Trim();
            string sJoinName = m_textJoinName.Text.Trim();
            DataTableDataName table = TargetTable;
            m_labelError.Text = Check(sExtension, sJoinName, table) ?? "";
            // A failed check returns without setting DialogResult, so the dialog stays open with
            // the message.
            if (m_labelError.Text.Length > 0)
                return;

            // A new join is added to the extension only here, after the checks pass.
            if (m_join == null)
            {
                m_join = new MdfModel.JoinData();
                m_extension.Joins.Add(m_join);
            }
            m_join.Name = sJoinName;
            m_join.Type = (MdfModel.JoinType)m_comboJoinType.SelectedIndex;
            m_join.PrimaryKey = (string)m_comboPrimaryKey.SelectedItem;
            m_join.TargetFeatureSource = table.FeatureSource;
            m_join.TargetSchema = table.Schema;
            m_join.TargetClass = table.DataTable;
            m_join.TargetKey = (string)m_comboTargetKey.SelectedItem;
            // The typed name, found free by Check, replaces the proposed one before the extension
            // is kept and the layer set to show it.
            if (m_bNewExtension)
            {
                m_extension.Name = sExtension;
                DataExtensionApi.AddExtension(m_extension, m_sLayerHandle);
            }
            // Setting DialogResult closes the modal dialog with OK.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The OK button has no DialogResult of its own, so clicking it or pressing Enter only runs
        /// m_btnOk_Click, which closes the dialog when the checks pass; Cancel closes with Cancel
        /// and no change. The tree's TextChanged is hooked to refill the target keys.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_labelExtension = new System.Windows.Forms.Label();
            this.m_textExtension = new System.Windows.Forms.TextBox();
            this.m_labelJoinName = new System.Windows.Forms.Label();
            this.m_textJoinName = new System.Windows.Forms.TextBox();
            this.m_labelPrimaryKey = new System.Windows.Forms.Label();
            this.m_comboPrimaryKey = new System.Windows.Forms.ComboBox();
            this.m_labelTarget = new System.Windows.Forms.Label();
            this.m_treeTarget = new Autodesk.Gis.Map.UI.DataLayerComboBoxTree(0, 220);
            this.m_labelTargetKey = new System.Windows.Forms.Label();
            this.m_comboTargetKey = new System.Windows.Forms.ComboBox();
            this.m_labelJoinType = new System.Windows.Forms.Label();
            this.m_comboJoinType = new System.Windows.Forms.ComboBox();
            this.m_labelError = new System.Windows.Forms.Label();
            this.m_btnOk = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_labelExtension, m_textExtension
            // 
            this.m_labelExtension.Location = new Point(12, 15);
            this.m_labelExtension.Size = new Size(130, 20);
            this.m_labelExtension.Text = "Extension:";
            this.m_textExtension.Location = new Point(145, 12);
            this.m_textExtension.Size = new Size(260, 20);
            this.m_textExtension.Name = "m_textExtension";
            // 
            // m_labelJoinName, m_textJoinName
            // 
            this.m_labelJoinName.Location = new Point(12, 43);
            this.m_labelJoinName.Size = new Size(130, 20);
            this.m_labelJoinName.Text = "Join name:";
            this.m_textJoinName.Location = new Point(145, 40);
            this.m_textJoinName.Size = new Size(260, 20);
            this.m_textJoinName.Name = "m_textJoinName";
            // 
            // m_labelPrimaryKey, m_comboPrimaryKey
            // 
            this.m_labelPrimaryKey.Location = new Point(12, 71);
            this.m_labelPrimaryKey.Size = new Size(130, 20);
            this.m_comboPrimaryKey.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_comboPrimaryKey.Location = new Point(145, 68);
            this.m_comboPrimaryKey.Size = new Size(260, 21);
            this.m_comboPrimaryKey.Name = "m_comboPrimaryKey";
            // 
            // m_labelTarget, m_treeTarget
            // 
            this.m_labelTarget.Location = new Point(12, 99);
            this.m_labelTarget.Size = new Size(130, 20);
            this.m_labelTarget.Text = "Join to:";
            this.m_treeTarget.Location = new Point(145, 96);
            this.m_treeTarget.Width = 260;
            this.m_treeTarget.Name = "m_treeTarget";
            this.m_treeTarget.TextChanged += new System.EventHandler(this.m_treeTarget_TextChanged);
            // 
            // m_labelTargetKey, m_comboTargetKey
            // 
            this.m_labelTargetKey.Location = new Point(12, 127);
            this.m_labelTargetKey.Size = new Size(130, 20);
            this.m_labelTargetKey.Text = "Key of the target:";
            this.m_comboTargetKey.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_comboTargetKey.Location = new Point(145, 124);
            this.m_comboTargetKey.Size = new Size(260, 21);
            this.m_comboTargetKey.Name = "m_comboTargetKey";
            // 
            // m_labelJoinType, m_comboJoinType (in the order of MdfModel.JoinType)
            // 
            this.m_labelJoinType.Location = new Point(12, 155);
            this.m_labelJoinType.Size = new Size(130, 20);
            this.m_labelJoinType.Text = "Join type:";
            this.m_comboJoinType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_comboJoinType.Items.AddRange(new object[] {
            "Inner join (matching features only)",
            "Left outer join (all features)"});
            this.m_comboJoinType.Location = new Point(145, 152);
            this.m_comboJoinType.Size = new Size(260, 21);
            this.m_comboJoinType.Name = "m_comboJoinType";
            // 
            // m_labelError
            // 
            this.m_labelError.ForeColor = Color.Red;
            this.m_labelError.Location = new Point(12, 182);
            this.m_labelError.Size = new Size(393, 20);
            this.m_labelError.Name = "m_labelError";
            // 
            // m_btnOk, m_btnCancel
            // 
            this.m_btnOk.Location = new Point(249, 208);
            this.m_btnOk.Size = new Size(75, 23);
            this.m_btnOk.Text = "OK";
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Click += new System.EventHandler(this.m_btnOk_Click);
            this.m_btnCancel.DialogResult = DialogResult.Cancel;
            this.m_btnCancel.Location = new Point(330, 208);
            this.m_btnCancel.Size = new Size(75, 23);
            this.m_btnCancel.Text = "Cancel";
            this.m_btnCancel.Name = "m_btnCancel";
            // 
            // JoinsForm
            // 
            this.AcceptButton = this.m_btnOk;
            this.CancelButton = this.m_btnCancel;
            this.ClientSize = new Size(417, 243);
            this.Controls.AddRange(new Control[] { m_labelExtension, m_textExtension, m_labelJoinName, m_textJoinName,
                m_labelPrimaryKey, m_comboPrimaryKey, m_labelTarget, m_treeTarget, m_labelTargetKey, m_comboTargetKey,
                m_labelJoinType, m_comboJoinType, m_labelError, m_btnOk, m_btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "JoinsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "New Join";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
