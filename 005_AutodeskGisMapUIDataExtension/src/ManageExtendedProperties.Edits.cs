using System;
using System.Windows.Forms;

namespace Autodesk.Gis.Map.UI.DataExtension
{
    /// <summary>
    /// The dialog works on a copy of the extension: OK keeps the edits in the extension (or deletes
    /// the extension when nothing is left in it), Cancel drops them.
    /// </summary>
    public partial class ManageExtendedProperties
    {
        private MdfModel.ExtensionData m_extension;

        public unsafe ManageExtendedProperties(string featureSource, string extensionName)
        {
            InitializeComponent();
            // Mono gives the groups read from the resources an item collection that does not track
            // the grid's items: the grid gets fresh groups of the same names and headers.
            ListViewGroup[] groups = new ListViewGroup[m_gridExtensions.Groups.Count];
            for (int i = 0; i < groups.Length; ++i)
                groups[i] = new ListViewGroup(m_gridExtensions.Groups[i].Name, m_gridExtensions.Groups[i].Header);
            m_gridExtensions.Groups.Clear();
            m_gridExtensions.Groups.AddRange(groups);
            this.HelpRequested += new HelpEventHandler(this.ManageExtendedProperties_HelpRequested);

            m_sFeatureSource = featureSource;
            m_extension = DataExtensionApi.ActiveDocument.FindExtension(featureSource, extensionName);
            m_pExtension = MdfModel.Native.Pointer<MdfModel.Extension>(m_extension.Copy());
            Text = Text + " - " + m_extension.Name;
            FillExtensionTable();
        }

        private unsafe void m_btnOk_Click(object sender, EventArgs e)
        {
            if (m_bDeleteExtensionAfterDialog)
                DataExtensionApi.DeleteExtension(m_sFeatureSource, m_extension.Name);
            else if (m_bModifyExtensionAfterDialog)
                m_extension.CopyFrom(MdfModel.Native.Data(m_pExtension));
        }

        private void m_btnCancel_Click(object sender, EventArgs e)
        {
            // The copy with the edits is dropped; the extension stays as it was.
            m_bModifyExtensionAfterDialog = false;
            m_bDeleteExtensionAfterDialog = false;
        }

        private unsafe void FillExtensionTableWithJoins()
        {
            ListViewItem newRow;
            int index = 0;
            foreach (MdfModel.JoinData join in Shim.GetJoins(m_pExtension))
            {
                newRow = m_gridExtensions.Items.Add((++index).ToString());
                newRow.ImageIndex = 1;
                newRow.Group = m_gridExtensions.Groups[0];
                newRow.SubItems.Add(join.Name);
                newRow.Tag = join.Name;
                newRow.SubItems.Add(ResX("Extension.Join")); // type
                newRow.SubItems.Add(String.Format("{0} = {1} ({2})", join.PrimaryKey, join.TargetKey,
                    (join.Type == MdfModel.JoinType.Inner) ? "inner" : "left outer")); // details
                newRow.SubItems.Add(join.TargetSchema + ":" + join.TargetClass + "@" + join.TargetFeatureSource); // source
            }
            if (m_gridExtensions.Items.Count > 0)
            {
                m_gridExtensions.Items[0].Selected = true;
            }
        }
    }
}
