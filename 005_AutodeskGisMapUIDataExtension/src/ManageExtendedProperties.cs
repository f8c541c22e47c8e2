/*
 * Dialog that lists the joins and calculated properties of a feature source's extension in a
 * two-group list view and lets the user add, edit or delete them. The extension is reached through
 * the native pointer m_pExtension, which every handler passes to JoinsForm,
 * AcMapCalculationHelper, ConfirmUi, DataExtensionApi or Shim. Each successful change sets
 * m_bModifyExtensionAfterDialog and rebuilds the list through FillExtensionTable. The rebuild ends
 * by re-running the selection handler, which enables the tool buttons from the selection count and
 * the connection state. That handler also flags the extension for deletion whenever the list is
 * empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Gis.Map.ObjectData;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.Gis.Map.UI.DataExtension
{
    public partial class ManageExtendedProperties : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label m_labelDeleteWarning;

        /// <summary>
        /// Reports the flag the selection handler sets to true whenever the list has no rows;
        /// adding a calculated property clears it.
        /// </summary>
        public bool ExtensionDeleted
        {
            get { return m_bDeleteExtensionAfterDialog; }
        }
        private bool m_bDeleteExtensionAfterDialog;
        private LinkLabel m_linkLearnMore;
        /// <summary>
        /// Set to true after each successful add, edit or delete, so the caller can tell the
        /// extension was changed.
        /// </summary>
        private bool m_bModifyExtensionAfterDialog;

        private string m_sFeatureSource;
        /// <summary>
        /// Native extension shared by every handler; FillExtensionTable does nothing while it is
        /// null.
        /// </summary>
        private unsafe MdfModel.Extension* m_pExtension;

        private Label m_labelMain;
        private ToolStrip m_toolStrip;
        private ToolStripDropDownButton m_toolbtnNew;
        private ToolStripMenuItem m_joinToolStripMenuItem;
        private ToolStripMenuItem m_calculationToolStripMenuItem;
        private ToolStripButton m_toolbtnEdit;
        private ToolStripButton m_toolbtnDelete;
        private ListView m_gridExtensions;
        private ColumnHeader m_grcolOrder;
        private ColumnHeader m_grcolName;
        private ColumnHeader m_grcolSourceInformation;
        private ColumnHeader m_grcolType;
        private ColumnHeader m_grcolDetails;
        private Button m_btnOk;
        private Button m_btnCancel;
        private Button m_btnHelp;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Utility function to extract resource string from resource file
        /// </summary>
        /// <param name="sId"> resource string Id</param>
        /// <returns>string value of the input resource key string</returns>
        protected string ResX(string sId)
        {
            return Resource.String(sId);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageExtendedProperties));
            this.m_labelMain = new System.Windows.Forms.Label();
            this.m_gridExtensions = new System.Windows.Forms.ListView();
            this.m_grcolOrder = new System.Windows.Forms.ColumnHeader();
            this.m_grcolName = new System.Windows.Forms.ColumnHeader();
            this.m_grcolType = new System.Windows.Forms.ColumnHeader();
            this.m_grcolDetails = new System.Windows.Forms.ColumnHeader();
            this.m_grcolSourceInformation = new System.Windows.Forms.ColumnHeader();
            this.m_btnOk = new System.Windows.Forms.Button();
            this.m_btnHelp = new System.Windows.Forms.Button();
            this.m_toolStrip = new System.Windows.Forms.ToolStrip();
            this.m_toolbtnNew = new System.Windows.Forms.ToolStripDropDownButton();
            this.m_joinToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_calculationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_toolbtnEdit = new System.Windows.Forms.ToolStripButton();
            this.m_toolbtnDelete = new System.Windows.Forms.ToolStripButton();
            this.m_labelDeleteWarning = new System.Windows.Forms.Label();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_linkLearnMore = new System.Windows.Forms.LinkLabel();
            this.m_toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_labelMain
            // 
            resources.ApplyResources(this.m_labelMain, "m_labelMain");
            this.m_labelMain.Name = "m_labelMain";
            // 
            // m_gridExtensions
            // 
            resources.ApplyResources(this.m_gridExtensions, "m_gridExtensions");
            this.m_gridExtensions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_grcolOrder,
            this.m_grcolName,
            this.m_grcolType,
            this.m_grcolDetails,
            this.m_grcolSourceInformation});
            this.m_gridExtensions.FullRowSelect = true;
            this.m_gridExtensions.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            ((System.Windows.Forms.ListViewGroup)(resources.GetObject("m_gridExtensions.Groups"))),
            ((System.Windows.Forms.ListViewGroup)(resources.GetObject("m_gridExtensions.Groups1")))});
            this.m_gridExtensions.Name = "m_gridExtensions";
            this.m_gridExtensions.ShowItemToolTips = true;
            this.m_gridExtensions.UseCompatibleStateImageBehavior = false;
            this.m_gridExtensions.View = System.Windows.Forms.View.Details;
            this.m_gridExtensions.DoubleClick += new System.EventHandler(this.gridExtensions_DoubleClick);
            this.m_gridExtensions.SelectedIndexChanged += new System.EventHandler(this.gridExtensions_SelectedIndexChanged);
            // 
            // m_grcolOrder
            // 
            resources.ApplyResources(this.m_grcolOrder, "m_grcolOrder");
            // 
            // m_grcolName
            // 
            resources.ApplyResources(this.m_grcolName, "m_grcolName");
            // 
            // m_grcolType
            // 
            resources.ApplyResources(this.m_grcolType, "m_grcolType");
            // 
            // m_grcolDetails
            // 
            resources.ApplyResources(this.m_grcolDetails, "m_grcolDetails");
            // 
            // m_grcolSourceInformation
            // 
            resources.ApplyResources(this.m_grcolSourceInformation, "m_grcolSourceInformation");
            // 
            // m_btnOk
            // 
            resources.ApplyResources(this.m_btnOk, "m_btnOk");
            this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.UseVisualStyleBackColor = true;
            this.m_btnOk.Click += new System.EventHandler(this.m_btnOk_Click);
            // 
            // m_btnHelp
            // 
            resources.ApplyResources(this.m_btnHelp, "m_btnHelp");
            this.m_btnHelp.Name = "m_btnHelp";
            this.m_btnHelp.UseVisualStyleBackColor = true;
            this.m_btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // m_toolStrip
            // 
            resources.ApplyResources(this.m_toolStrip, "m_toolStrip");
            this.m_toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_toolbtnNew,
            this.m_toolbtnEdit,
            this.m_toolbtnDelete});
            this.m_toolStrip.Name = "m_toolStrip";
            this.m_toolStrip.Stretch = true;
            // 
            // m_toolbtnNew
            // 
            this.m_toolbtnNew.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_joinToolStripMenuItem,
            this.m_calculationToolStripMenuItem});
            resources.ApplyResources(this.m_toolbtnNew, "m_toolbtnNew");
            this.m_toolbtnNew.Name = "m_toolbtnNew";
            // 
            // m_joinToolStripMenuItem
            // 
            this.m_joinToolStripMenuItem.Name = "m_joinToolStripMenuItem";
            resources.ApplyResources(this.m_joinToolStripMenuItem, "m_joinToolStripMenuItem");
            this.m_joinToolStripMenuItem.Click += new System.EventHandler(this.m_joinToolStripMenuItem_Click);
            // 
            // m_calculationToolStripMenuItem
            // 
            this.m_calculationToolStripMenuItem.Name = "m_calculationToolStripMenuItem";
            resources.ApplyResources(this.m_calculationToolStripMenuItem, "m_calculationToolStripMenuItem");
            this.m_calculationToolStripMenuItem.Click += new System.EventHandler(this.m_calculationToolStripMenuItem_Click);
            // 
            // m_toolbtnEdit
            // 
            resources.ApplyResources(this.m_toolbtnEdit, "m_toolbtnEdit");
            this.m_toolbtnEdit.Name = "m_toolbtnEdit";
            this.m_toolbtnEdit.Click += new System.EventHandler(this.toolbtnEdit_Click);
            // 
            // m_toolbtnDelete
            // 
            resources.ApplyResources(this.m_toolbtnDelete, "m_toolbtnDelete");
            this.m_toolbtnDelete.Name = "m_toolbtnDelete";
            this.m_toolbtnDelete.Click += new System.EventHandler(this.toolbtnDelete_Click);
            // 
            // m_labelDeleteWarning
            // 
            resources.ApplyResources(this.m_labelDeleteWarning, "m_labelDeleteWarning");
            this.m_labelDeleteWarning.Name = "m_labelDeleteWarning";
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
            // 
            // m_linkLearnMore
            // 
            resources.ApplyResources(this.m_linkLearnMore, "m_linkLearnMore");
            this.m_linkLearnMore.Name = "m_linkLearnMore";
            this.m_linkLearnMore.TabStop = true;
            this.m_linkLearnMore.VisitedLinkColor = System.Drawing.Color.Blue;
            this.m_linkLearnMore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelLearnMore_LinkClicked);
            // 
            // ManageExtendedProperties
            // 
            this.AcceptButton = this.m_btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.Controls.Add(this.m_linkLearnMore);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_labelDeleteWarning);
            this.Controls.Add(this.m_toolStrip);
            this.Controls.Add(this.m_btnHelp);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_gridExtensions);
            this.Controls.Add(this.m_labelMain);
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "ManageExtendedProperties";
            this.ShowInTaskbar = false;
            this.m_toolStrip.ResumeLayout(false);
            this.m_toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Converts the native null-terminated help file path from Shim into a managed string.
        /// </summary>
        private unsafe string HelpFile
        {
            get { return new String(Shim.GetAcadHelpFile()); }
        }

        private string HelpFilePath
        {
            get
            {
                string sAcadHelp = this.HelpFile;
                // This takes the directory part of the help file path. A path with no backslash
                // gives -1, and Remove then throws.
                int nLastBackslash = sAcadHelp.LastIndexOf('\\');
                // For example "C:\Help\acad.chm" becomes "C:\Help".
                return sAcadHelp.Remove(nLastBackslash);
            }
        }

        private string HelpTopic
        {
            get { return "manage_extended_properties_dialog_box"; }
        }

        private void ShowHelpForThisDialog()
        {
            // Opens HelpTopic inside the host's help file; the Help button and the HelpRequested
            // handler both route here.
            Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(HelpFile, HelpTopic);
        }

        private void ManageExtendedProperties_HelpRequested(object sender, HelpEventArgs e)
        {
            ShowHelpForThisDialog();
        }

        /// <summary>
        /// Requires at least one selected row and uses only the first; the tool button and
        /// double-click are enabled only when exactly one row is selected. The row's Tag holds the
        /// join or calculated property name, and the row's group decides which editor is opened.
        /// </summary>
        private unsafe void toolbtnEdit_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection selItems = m_gridExtensions.SelectedItems;
            string joinOrPropertyName = (string)(selItems[0].Tag);

            // Groups[0] holds joins; FillExtensionTableWithCalculatedProps puts calculated
            // properties in Groups[1].
            if (selItems[0].Group == m_gridExtensions.Groups[0])
            {
                JoinsForm f = new JoinsForm();
                f.InitializeToEdit(m_sFeatureSource, m_pExtension, joinOrPropertyName);
                if (DialogResult.OK == f.ShowDialog())
                {
                    m_bModifyExtensionAfterDialog = true;
                    FillExtensionTable();
                }
            }
            else		// comp group
            {
                // The helper returns true only when the property was changed, so the list is
                // rebuilt only in that case.
                if (AcMapCalculationHelper.ModifyCalculatedProperty(m_sFeatureSource, m_pExtension, joinOrPropertyName))
                {
                    m_bModifyExtensionAfterDialog = true;
                    FillExtensionTable();
                }
            }
        }

        /// <summary>
        /// Splits the selected rows by group into join names and calculated property names, then
        /// confirms and deletes each batch separately. Any exception is shown in a message box
        /// instead of propagating.
        /// </summary>
        private unsafe void toolbtnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                int nSelCount = m_gridExtensions.SelectedItems.Count;
                // extract the join and calculated property names into separate groups
                ArrayList joinNames = new ArrayList();
                ArrayList ptyNames = new ArrayList();
                // Names are gathered before anything is deleted because FillExtensionTable clears
                // and repopulates the list, which discards the current selection.
                for (int idxSel = 0; idxSel < nSelCount; ++idxSel)
                {
                    if (m_gridExtensions.SelectedItems[idxSel].Group == m_gridExtensions.Groups[0])
                        joinNames.Add((string)m_gridExtensions.SelectedItems[idxSel].Tag);
                    else
                        ptyNames.Add((string)m_gridExtensions.SelectedItems[idxSel].Tag);
                }
                if (joinNames.Count > 0)
                {
                    if (UI.DataExtension.ConfirmUi.DeleteJoins(m_sFeatureSource, m_pExtension, joinNames))
                    {
                        // Joins are removed as one batch, while calculated properties below are
                        // destroyed one at a time by name.
                        DataExtensionApi.DeleteExtensionJoins(m_pExtension, joinNames);
                        FillExtensionTable();
                        m_bModifyExtensionAfterDialog = true;
                    }
                }
                if (ptyNames.Count > 0)
                {
                    if (ConfirmUi.DeleteCalculatedProperties(m_sFeatureSource, m_pExtension, ptyNames))
                    {
                        foreach (string sCode in ptyNames)
                        {
                            Shim.DestroyCalculatedProperty(m_pExtension, sCode);
                        }
                        FillExtensionTable();
                        m_bModifyExtensionAfterDialog = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ManageExtendedProperties::toolbtnDelete_Click exception");
            }
        }

        /// <summary>
        /// Recomputes button state after any selection change or rebuild; the sender and arguments
        /// are not used, so FillExtensionTable can call it with null.
        /// </summary>
        private unsafe void gridExtensions_SelectedIndexChanged(object sender, EventArgs e)
        {
            int nNumRowsSel = m_gridExtensions.SelectedItems.Count;
            m_toolbtnDelete.Enabled = (nNumRowsSel > 0);

            // An empty list marks the extension for deletion after the dialog and shows the
            // warning label.
            bool bNoVec2d2dExtensions = (m_gridExtensions.Items.Count == 0);
            m_bDeleteExtensionAfterDialog = bNoVec2d2dExtensions;
            m_labelDeleteWarning.Visible = bNoVec2d2dExtensions;

            // Editing controls depend on whether the feature source can be modified right now. New
            // is gated only on this, Edit also requires exactly one selected row, and Delete at
            // least one.
            bool bConnected = Shim.IsConnectedForModification(m_sFeatureSource, m_pExtension, "");

            m_toolbtnNew.Enabled = bConnected;
            m_toolbtnEdit.Enabled = ((nNumRowsSel == 1) && bConnected);
            m_toolbtnDelete.Enabled = ((nNumRowsSel > 0) && bConnected);

            // Tooltips are replaced with the disconnected message only while the source is not
            // connected; Edit gets it only when it would otherwise be usable.
            if (!bConnected)
            {
                string tooltip = ResX("DisconnectedToolTip");
                m_toolbtnDelete.ToolTipText = tooltip;
                m_toolbtnNew.ToolTipText = tooltip;
                if (nNumRowsSel == 1)
                    m_toolbtnEdit.ToolTipText = tooltip;
            }
        }

        private unsafe void gridExtensions_DoubleClick(object sender, EventArgs e)
        {
            // Same gate as the Edit button, so a double-click never opens an editor the button
            // would refuse.
            if ((m_gridExtensions.SelectedItems.Count == (1)) && Shim.IsConnectedForModification(m_sFeatureSource, m_pExtension, ""))
                toolbtnEdit_Click(null, null);		// dummy args here
        }

        private void btnHelp_Click(object sender, System.EventArgs e)
        {
            ShowHelpForThisDialog();
        }

        /// <summary>
        /// Joins are filled before calculated properties because the second fill checks whether any
        /// rows already exist to decide on auto-selection.
        /// </summary>
        private unsafe void FillExtensionTable()
        {
            if (null != m_pExtension)
            {
                m_gridExtensions.Items.Clear();
                FillExtensionTableWithJoins();
                FillExtensionTableWithCalculatedProps();
                gridExtensions_SelectedIndexChanged(this, null);
            }
        }

        /// <summary>
        /// Appends one row per calculated property that is tied to a join.
        /// </summary>
        private unsafe void FillExtensionTableWithCalculatedProps()
        {
            bool bAutoSelectFirstItem = true;
            // The first row is auto-selected only when no join rows came before, so an existing
            // join list is not given a selection here.
            if (m_gridExtensions.Items.Count > 0)
            {
                bAutoSelectFirstItem = false;
            }
            ListViewItem newRow;

            MdfModel.Vec2S* vecCalcProps = Shim.GetCalculatedProps(m_pExtension);

            for (int index = 0; index < Shim.VecSGetCount(vecCalcProps); ++index)
            {
                MdfModel.CalculatedProperty* iCalcProp = Shim.VecSGetAt(vecCalcProps, index);

                string join = new String(Shim.StrGetCStr(Shim.CalculatedPropGetJoinName(iCalcProp)));
                string name = new String(Shim.StrGetCStr(Shim.CalculatedPropGetName(iCalcProp)));
                // Skips properties with no join name and those whose name equals their join name.
                if (null == join || 0 == join.Length || name == join)
                    continue;

                // The order column uses the position in the native vector, so skipped entries
                // leave gaps: with entries 0, 1 and 2 where 1 is skipped, the rows show "1" and
                // "3".
                newRow = m_gridExtensions.Items.Add((index + 1).ToString());
                newRow.ImageIndex = 2;
                newRow.Group = m_gridExtensions.Groups[1];
                newRow.SubItems.Add(name);
                // Tag carries the property name that the Edit and Delete handlers pass back to the
                // helpers.
                newRow.Tag = new String(Shim.StrGetCStr(Shim.CalculatedPropGetName(iCalcProp)));
                newRow.SubItems.Add(ResX("Extension.CalculatedProperty")); // type
                newRow.SubItems.Add(join); // source
            }
            if (bAutoSelectFirstItem && m_gridExtensions.Items.Count > 0)
            {
                m_gridExtensions.Items[0].Selected = true;
            }
        }

        private void LinkLabelLearnMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Builds a sibling help file in the host help directory, e.g. "C:\Help\acad.chm" gives
            // "C:\Help\acad_NFW.chm".
            string sHelpFile = this.HelpFilePath + @"\acad_NFW.chm";
            Help.ShowHelp(this, sHelpFile, HelpNavigator.Topic, "go.html#mID=MAPJOINSMANAGE");
        }

        private unsafe void m_calculationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The helper returns true only when a property was added; the delete flag is cleared
            // because the list can no longer be empty.
            if (AcMapCalculationHelper.AddCalculatedProperty(m_sFeatureSource, m_pExtension))
            {
                m_bModifyExtensionAfterDialog = true;
                m_bDeleteExtensionAfterDialog = false;
                FillExtensionTable();
            }
        }

        private unsafe void m_joinToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the join editor in append mode and rebuilds the list only on OK, which also
            // recomputes the delete flag.
            JoinsForm f = new JoinsForm();
            f.InitializeToAppend(m_sFeatureSource, m_pExtension);
            if (DialogResult.OK == f.ShowDialog())
            {
                m_bModifyExtensionAfterDialog = true;
                FillExtensionTable();
            }
        }
    }
}
