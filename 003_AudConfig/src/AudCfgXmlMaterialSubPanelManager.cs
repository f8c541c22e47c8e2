/*
 * Holds one sub-panel per material column type inside a shared container and shows only the one
 * that matches the selected column. Init must run first; it hides the four sub-panels and adds
 * them to the container. LoadSubPanel then saves the visible sub-panel's edits before switching to
 * and loading the next column, and SaveSubPanel flushes the visible one on demand.
 */
using System;
using System.Windows.Forms;

namespace AudConfig
{
    class AudCfgXmlMaterialSubPanelManager
    {
        /// <summary>
        /// The visible sub-panel; it is null until the first LoadSubPanel, so SaveSubPanel does
        /// nothing before then.
        /// </summary>
        private AudCfgXmlSubPanel curSubPanel = null;
        private AudCfgXmlSubPanel textSubPanel;
        private AudCfgXmlSubPanel numberSubPanel;
        private AudCfgXmlSubPanel comboSubPanel;
        private AudCfgXmlSubPanel graphicSubPanel;

        public AudCfgXmlMaterialSubPanelManager()
        {
            textSubPanel = new AudCfgXmlMaterialTextSubPanel();
            numberSubPanel = new AudCfgXmlMaterialNumberSubPanel();
            comboSubPanel = new AudCfgXmlMaterialComboSubPanel();
            graphicSubPanel = new AudCfgXmlMaterialGraphicSubPanel();
        }

        public void Init(Control container)
        {
            ((Control)this.textSubPanel).Hide();
            ((Control)this.numberSubPanel).Hide();
            ((Control)this.comboSubPanel).Hide();
            ((Control)this.graphicSubPanel).Hide();
            // Each sub-panel must be a Control for these casts to succeed; all four live in the
            // same container, and visibility decides which one shows.
            container.Controls.Add((Control)this.textSubPanel);
            container.Controls.Add((Control)this.numberSubPanel);
            container.Controls.Add((Control)this.comboSubPanel);
            container.Controls.Add((Control)this.graphicSubPanel);
        }

        public void LoadSubPanel(AudCfgXmlMaterialColumn column)
        {
            AudCfgXmlSubPanel subPanel = getSubPanel(column.Type);

            //Save and hide old subpanel first
            if (curSubPanel != null)
            {
                // Saving before the switch matters because one sub-panel instance is reused for
                // every column of its type, so loading the next column first would drop the old
                // column's unsaved edits. Even when the new column has the same type, the current
                // panel is saved, hidden, shown again and reloaded.
                curSubPanel.SaveSubPanel();
                ((Control)this.curSubPanel).Hide();
            }

            curSubPanel = subPanel;
            ((Control)this.curSubPanel).Show();
            // The sub-panel is loaded with the column's ColumnPart only after it has been shown.
            curSubPanel.LoadSubPanel(column.ColumnPart);
        }

        public void SaveSubPanel()
        {
            if (curSubPanel != null)
            {
                curSubPanel.SaveSubPanel();
            }
        }

        private AudCfgXmlSubPanel getSubPanel(AudCfgXmlMaterialColumn.ColumnType type)
        {
            switch (type)
            {
                case AudCfgXmlMaterialColumn.ColumnType.Text:
                    return textSubPanel;
                case AudCfgXmlMaterialColumn.ColumnType.Combo:
                    return comboSubPanel;
                case AudCfgXmlMaterialColumn.ColumnType.Number:
                    return numberSubPanel;
                case AudCfgXmlMaterialColumn.ColumnType.Graphic:
                    return graphicSubPanel;
            }
            // Any type not matched above falls back to the text sub-panel.
            return textSubPanel;
        }

    }
}
