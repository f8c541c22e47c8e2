/*
 * These tests edit zone editor tables and check what lands in the main configuration file's zone
 * sections and, for labels, in the configuration XML. zoneLines reads a saved section back. One
 * test edits, adds and pastes rows and meets the duplicate-label warning. The other exports a
 * table as tab-separated text and imports one at level 9.
 */
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using AudConfig;
using Xunit;

namespace Tests.AudConfig
{
    public class ZoneEditorTests
    {
        /// <summary>
        /// Reads the named zone section from the main file through a fresh wrapper, with
        /// AudConfigFiles.Clear called before and after.
        /// </summary>
        private static ArrayList zoneLines(string table)
        {
            AudConfigFiles.Clear();
            ArrayList lines = AudCfgMainConfigFileWrapper.CreateWrapper(AudConfigFiles.MainCfg, true).GetZoneEditorSection(table);
            AudConfigFiles.Clear();
            return lines;
        }

        [Fact]
        public void EditedRowsGoBackToTheirSectionAndTheLabelsToTheConfigurationFile()
        {
            using (MainFormSession session = new MainFormSession(5))
            {
                AudCfgZoneEditorPanel panel = session.Select<AudCfgZoneEditorPanel>("Zone Editor", "Underground Cable");
                DataTable table = panel.ZEDataTable;
                Assert.Equal(2, table.Rows.Count);
                // Import and Export need level 9.
                Assert.False(((ToolBar)session.Form.GetControlByName("ToolBar")).Buttons[3].Enabled);
                // LabelLine joins zone and unit with "|".
                Assert.Equal("U|UG1", table.Rows[0]["LabelLine"]);
                Assert.Equal("Primary", table.Rows[0]["LabelType"]);
                table.Rows[1]["Size"] = "500 MCM";
                DataRow row = table.NewRow();
                row["Unit"] = "UG3";
                row["Description"] = "Service cable";
                table.Rows.Add(row);
                // The new row gets zone U, so its LabelLine is "U|UG3".
                row["LabelType"] = "Service";
                Assert.Equal("U|UG3", row["LabelLine"]);
                // Rows copied from a spreadsheet end in CR LF; pasted on the All view, each is one new row.
                AudCfgZoneEditorView all = (AudCfgZoneEditorView)Dialogs.Field<TabControl>(panel, "tabControl1").TabPages[0].Controls[0];
                // One spreadsheet line: zone, unit, size, material and description separated by
                // tabs and ending in CR LF.
                Clipboard.SetText("R\tUG4\t2/0\tAL\tPasted feeder\r\n");
                Dialogs.Call(all, "zeDataGrid_KeyDown", null, new KeyEventArgs(Keys.Control | Keys.V));
                // Two sample rows, plus UG3 and the pasted row, make four.
                Assert.Equal(4, table.Rows.Count);

                session.Click("buttonApply_Click");
                string xml = File.ReadAllText(AudConfigFiles.ConfigurationXml);
                // The label of the new row is written to the XML with its description.
                Assert.Contains("<label linelabel=\"U|UG3\">Service cable</label>", xml);

                // A second row with the same label line stops the save when the user cancels.
                row["Unit"] = "UG1";
                using (Dialogs dialogs = new Dialogs(Dialogs.Press(DialogResult.Cancel)))
                {
                    session.Click("buttonOK_Click");
                    Assert.Equal("Labeling Info Duplicate: Duplicate label found:\nU|UG1\n\nPress 'OK' to save with duplicates.", dialogs.Seen[0]);
                }
                Assert.False(session.Form.IsDisposed);
            }
            // Only the Apply save is in the file: UG3 keeps its unit, the pasted row comes first,
            // and each field takes a fixed width with the size written after "W".
            Assert.Equal(new[] {
                "R   UG4   W2/0       AL          Pasted feeder",
                "U   UG1   W1/0       CU          Underground primary",
                "R   UG2   W500 MCM   AL          Underground feeder",
                "U   UG3   W                      Service cable" }, zoneLines("UndergroundCable").ToArray());
            // The Sewer section is left as in the sample.
            Assert.Equal(new[] { "U   SW1   S8 IN      PVC         Sewer line" }, zoneLines("Sewer").ToArray());
        }

        [Fact]
        public void ExportAndImportATabSeparatedTableAtLevelNine()
        {
            string text = Path.Combine(AudConfigFiles.Drawings, "guys.txt");
            using (MainFormSession session = new MainFormSession(9))
            {
                AudCfgZoneEditorPanel panel = session.Select<AudCfgZoneEditorPanel>("Zone Editor", "Guys");
                ToolBar toolBar = (ToolBar)session.Form.GetControlByName("ToolBar");
                // At level 9 the Import button is enabled.
                Assert.True(toolBar.Buttons[3].Enabled);
                File.Delete(text);
                using (new Dialogs(Dialogs.File(text)))
                {
                    // Button 4 exports the current table to the file the dialog is answered with.
                    Dialogs.Call(session.Form, "toolBar_ButtonClick", toolBar, new ToolBarButtonClickEventArgs(toolBar.Buttons[4]));
                }
                // The export writes a header line, then one tab-separated line per row.
                Assert.Equal(new[] { "Zone\tAssembly Unit\tSize\tDescription", "R\tG-1\t3/8\tDown guy" }, File.ReadAllLines(text));

                // The last line has only two fields, so the import counts it as illegal.
                File.WriteAllLines(text, new[] { "Zone\tAssembly Unit\tSize\tDescription", "U\tG-2\t1/2\tAnchor guy", "too\tshort" });
                using (Dialogs dialogs = new Dialogs(Dialogs.File(text), Dialogs.Press(DialogResult.OK)))
                {
                    Dialogs.Call(session.Form, "toolBar_ButtonClick", toolBar, new ToolBarButtonClickEventArgs(toolBar.Buttons[3]));
                    // Seen[0] is the file dialog and Seen[1] the message about the one discarded
                    // line.
                    Assert.Equal("Discard Illegal Rows: 1 illegal lines in the text file has been discarded", dialogs.Seen[1]);
                }
                // The imported row replaces the table's rows rather than being added after them.
                Assert.Equal("G-2", panel.ZEDataTable.Rows[0]["Unit"]);
                session.Click("buttonOK_Click");
            }
            // The Guys section now holds only the imported row.
            Assert.Equal(new[] { "U   G-2         1/2       Anchor guy" }, zoneLines("Guys").ToArray());
        }
    }
}
