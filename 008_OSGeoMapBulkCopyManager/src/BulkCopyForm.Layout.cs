using System;
using System.Windows.Forms;

namespace OSGeo.Map.BulkCopyManager
{
    public partial class BulkCopyForm
    {
        /// <summary>
        /// The column and row styles of the table layouts, which the form's resources cannot carry, and the
        /// target tree's menu with its add and delete property items.
        /// </summary>
        private void InitializeLayout()
        {
            SetStyles(tableLayoutPanel1, "50%,50%", "100%,124,6,60");
            SetStyles(tableLayoutPanel6, "100%", "30,30,100%");
            SetStyles(tableLayoutPanel7, "100%", "30,30,100%");
            SetStyles(tableLayoutPanel8, "110,100%", "100%");
            SetStyles(tableLayoutPanel9, "110,100%", "100%");
            SetStyles(tableLayoutPanel2, "100%", "25%,25%,25%,25%");
            SetStyles(tableLayoutPanel3, "50,50%,40,50%", "30,30,100%");
            SetStyles(tableLayoutPanel4, "100%", "100%");
            SetStyles(tableLayoutPanel5, "100%,90,90,90", "100%");

            DestinationContextMenu.Items.Add(LocalizedStrings.GetString("BulkCopyForm.AddPropertyMenu"), null, new EventHandler(OnAddProperty));
            DestinationContextMenu.Items.Add(LocalizedStrings.GetString("BulkCopyForm.DeletePropertyMenu"), null, new EventHandler(OnDeleteProperty));
            SetPopupMenu(targetTreeView);
        }

        /// <summary>
        /// F1 asks for help here, since Mono does not turn it into a help request as Windows does.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.F1)
            {
                OnHelpRequested(new HelpEventArgs(MousePosition));
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Sizes are comma-separated: "50%" is a percent, "30" an absolute size in pixels.
        /// </summary>
        private static void SetStyles(TableLayoutPanel panel, string columns, string rows)
        {
            panel.ColumnStyles.Clear();
            foreach (string size in columns.Split(','))
            {
                panel.ColumnStyles.Add(size.EndsWith("%") ? new ColumnStyle(SizeType.Percent, float.Parse(size.TrimEnd('%'))) : new ColumnStyle(SizeType.Absolute, float.Parse(size)));
            }
            panel.RowStyles.Clear();
            foreach (string size in rows.Split(','))
            {
                panel.RowStyles.Add(size.EndsWith("%") ? new RowStyle(SizeType.Percent, float.Parse(size.TrimEnd('%'))) : new RowStyle(SizeType.Absolute, float.Parse(size)));
            }
        }
    }
}
