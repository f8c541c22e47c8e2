/*
 * This test edits four panels of the Configuration File category and checks the XML written by OK:
 * material columns and their values and labels, a scale setting, an A:Variables mapping and a
 * service load. Material column edits go through sub panels that the panel's sub-panel manager
 * shows for the selected grid row. A second session starts again from the reset sample files and
 * checks the rules for column lengths and graphic columns.
 */
using System.Data;
using System.Windows.Forms;
using AudConfig;
using Xunit;

namespace Tests.AudConfig
{
    public class XmlPanelTests
    {
        [Fact]
        public void MaterialColumnsScaleMenuAVariablesAndServicesAreSavedToTheConfigurationFile()
        {
            using (MainFormSession session = new MainFormSession(7))
            {
                AudCfgXmlMaterialPanel material = session.Select<AudCfgXmlMaterialPanel>("Configuration File", "Material Columns");
                DataGrid grid = Dialogs.Field<DataGrid>(material, "dataGrid1");
                DataTable columns = (DataTable)grid.DataSource;
                // The sample file lists the material columns in this order.
                Assert.Equal(new object[] { "Item", "Quantity", "Phase", "Status" }, new object[] { columns.Rows[0]["name"], columns.Rows[1]["name"], columns.Rows[2]["name"], columns.Rows[3]["name"] });
                Assert.Equal("2", columns.Rows[2]["length"]);
                columns.Rows[2]["length"] = "3";
                // Selecting the Phase row makes the sub-panel manager show the combo sub panel,
                // which lists the column's three values.
                grid.CurrentCell = new DataGridCell(2, 0);
                Application.DoEvents();
                AudCfgXmlMaterialComboSubPanel combo = (AudCfgXmlMaterialComboSubPanel)Dialogs.Field<object>(Dialogs.Field<object>(material, "subPanelManager"), "curSubPanel");
                Assert.Equal(3, combo.valueListBox.Items.Count);
                combo.valueTextBox.Text = "N&";
                // The XML assert below shows the values saved joined without separator, with the
                // added "N&" last: "ABCN&".
                combo.buttonAdd.PerformClick();
                // Status is the graphic column, so its row shows the graphic sub panel with "E" as
                // the existing label.
                grid.CurrentCell = new DataGridCell(3, 0);
                Application.DoEvents();
                AudCfgXmlMaterialGraphicSubPanel graphic = (AudCfgXmlMaterialGraphicSubPanel)Dialogs.Field<object>(Dialogs.Field<object>(material, "subPanelManager"), "curSubPanel");
                Assert.Equal("E", graphic.existingTextBox.Text);
                graphic.removeTextBox.Text = "<X>";
                // A column typed as graphic while another exists falls back to text.
                columns.Rows[0]["type"] = "graphic";
                Assert.Equal("text", columns.Rows[0]["type"]);

                AudCfgXmlScaleMenuPanel scale = session.Select<AudCfgXmlScaleMenuPanel>("Configuration File", "Scale Menu");
                DataTable settings = Dialogs.Field<AudCfgXmlScaleMenuDataManager>(scale, "dataManager").ScaleMenuTable;
                // A row of feet and scale factor; the saved attribute reads scaleFactor="60".
                settings.Rows.Add(new object[] { 5, 60.0 });

                AudCfgXmlAVariablePanel avar = session.Select<AudCfgXmlAVariablePanel>("Configuration File", "A:Variables");
                DataTable map = Dialogs.Field<AudCfgXmlAVariableDataManager>(avar, "dataManager").AVarTable;
                // Maps the I-variable IPROJECT to A:PROJECT.
                map.Rows.Add(new object[] { "IPROJECT", "A:PROJECT" });

                AudCfgXmlServicePanel service = session.Select<AudCfgXmlServicePanel>("Configuration File", "Services");
                DataTable services = Dialogs.Field<AudCfgXmlServiceDataManager>(service, "dataManager").ServiceTable;
                // The second service row is the water service, as the XML assert shows.
                services.Rows[1]["defaultLoad"] = "20";

                session.Click("buttonOK_Click");
            }
            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
            xml.Load(AudConfigFiles.ConfigurationXml);
            Assert.Equal("ABCN&", xml.SelectSingleNode("//function[@name='Material']/columns/column[name='Phase']/values").InnerText);
            Assert.Equal("<X>", xml.SelectSingleNode("//function[@name='Material']/columns/column[name='Status']/graphic[@id='Remove']/label").InnerText);
            // The length of 3 is saved for Phase along with number="false".
            Assert.NotNull(xml.SelectSingleNode("//function[@name='MaterialColumnLength']/column[@name='Phase'][@length='3'][@number='false']"));
            Assert.NotNull(xml.SelectSingleNode("//function[@name='Scale']/setting[1][@feet='5'][@scaleFactor='60']"));
            Assert.NotNull(xml.SelectSingleNode("//function[@name='GetValue']/map/value[@iname='IPROJECT'][@aname='A:PROJECT']"));
            Assert.NotNull(xml.SelectSingleNode("//function[@name='Service']/service[@type='water'][@defaultLoad='20']"));

            using (MainFormSession session = new MainFormSession(7))
            {
                AudCfgXmlMaterialPanel material = session.Select<AudCfgXmlMaterialPanel>("Configuration File", "Material Columns");
                DataTable columns = (DataTable)Dialogs.Field<DataGrid>(material, "dataGrid1").DataSource;
                // A length that is not a number goes back to the last one.
                columns.Rows[2]["length"] = "three";
                Assert.Equal("2", columns.Rows[2]["length"]);
                // A new column may be the graphic one once no other column is.
                columns.Rows[3]["type"] = "text";
                DataRow sketch = columns.NewRow();
                sketch["name"] = "Sketch";
                sketch["type"] = "graphic";
                columns.Rows.Add(sketch);
                Assert.Equal("graphic", sketch["type"]);
            }
        }
    }
}
