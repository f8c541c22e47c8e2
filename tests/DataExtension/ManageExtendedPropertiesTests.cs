/*
 * Tests for the dialog that manages a layer extension. They check that it lists joins and
 * calculated properties and changes them in memory. Only OK writes them back to the extension, and
 * OK with nothing left deletes the extension. SessionWithExtension builds the starting extension
 * through the define commands. Rows, Select and DeleteEverything drive the dialog's list and
 * toolbar, with nested Dialogs.Run calls answering the sub-dialogs and confirmations that the
 * toolbar buttons open.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Gis.Map.UI;
using Autodesk.Gis.Map.UI.DataExtension;
using Xunit;

namespace Tests.DataExtension
{
    public class ManageExtendedPropertiesTests
    {
        /// <summary>The layer Parcels shows ParcelsExtension: the join Owner and the calculated property Area.</summary>
        private static MapSession SessionWithExtension()
        {
            var session = new MapSession();
            Dialogs.Run(() => session.Run(AcMapDataExtensionApp.DefineJoinCmd, "Land", "Cadastre", "Parcels", session.ParcelsHandle),
                form =>
                {
                    form.Find<TextBox>("m_textJoinName").Text = "Owner";
                    form.Find<ComboBox>("m_comboPrimaryKey").SelectedItem = "OwnerId";
                    // The target is set through SelectedDataName instead of a tree pick, and the
                    // join type and target key are left as they are. The dialog later lists this
                    // join as "OwnerId = OwnerId (inner)".
                    form.Find<DataLayerComboBoxTree>("m_treeTarget").SelectedDataName = new Autodesk.Gis.Map.DataTableDataName("Land", "Cadastre", "Owners");
                    form.Press("m_btnOk");
                });
            Dialogs.Run(() => session.Run(AcMapDataExtensionApp.DefineCalculationCmd, "Land", "Cadastre", "Parcels", session.ParcelsHandle),
                Edit("Area", "Area(Geometry)"));
            return session;
        }

        private static Action<Form> Edit(string name, string expression)
        {
            return form =>
            {
                form.Find<TextBox>("m_textName").Text = name;
                form.Find<TextBox>("m_textExpression").Text = expression;
                form.Press("m_btnOk");
            };
        }

        private static string[] Rows(Form form)
        {
            // Each row becomes "group header:second column:fourth column", e.g.
            // "Joins:Owner:OwnerId = OwnerId (inner)".
            return form.Find<ListView>("m_gridExtensions").Items.Cast<ListViewItem>()
                .Select(row => row.Group.Header + ":" + row.SubItems[1].Text + ":" + row.SubItems[3].Text).ToArray();
        }

        private static void Select(Form form, string name)
        {
            ListView grid = form.Find<ListView>("m_gridExtensions");
            // Rows are matched by their Tag, not their text, and every other row is deselected, so
            // the toolbar acts on this one entry alone.
            foreach (ListViewItem row in grid.Items)
                row.Selected = ((string)row.Tag == name);
        }

        private static Action<Form> DeleteEverything(string closeButton)
        {
            return form =>
            {
                // While entries remain, the delete warning stays hidden. It shows once the list is
                // empty.
                Assert.False(form.Find<Label>("m_labelDeleteWarning").Visible);
                foreach (string name in new[] { "Owner", "Area" })
                {
                    Select(form, name);
                    // Each delete asks for confirmation, and it is answered Yes here.
                    Dialogs.Run(() => form.ClickTool("m_toolbtnDelete"), Dialogs.Answer("Yes"));
                }
                Assert.Empty(Rows(form));
                Assert.True(form.Find<Label>("m_labelDeleteWarning").Visible);
                form.Press(closeButton);
            };
        }

        [Fact]
        public void TheDialogListsJoinsAndPropertiesAndOkKeepsNewEditedAndDeletedOnes()
        {
            using (var session = SessionWithExtension())
            {
                Dialogs.Run(() => session.Run(AcMapDataExtensionApp.ManageExtensionCmd, "Land", "ParcelsExtension"),
                    form =>
                    {
                        // Joins and calculated properties are shown in separate groups, with each
                        // join summed up as its keys and type.
                        Assert.Equal(new[] { "Joins:Owner:OwnerId = OwnerId (inner)", "Calculated properties:Area:Area(Geometry)" }, Rows(form));

                        Dialogs.Run(() => form.ClickTool("m_toolbtnNew", "m_joinToolStripMenuItem"),
                            join =>
                            {
                                join.Find<TextBox>("m_textJoinName").Text = "Self";
                                join.Find<DataLayerComboBoxTree>("m_treeTarget").SelectedDataName = new Autodesk.Gis.Map.DataTableDataName("Land", "Cadastre", "Parcels");
                                join.Press("m_btnOk");
                            });
                        // The toolbar's New button opens a menu, and the second name picks the
                        // entry in it.
                        Dialogs.Run(() => form.ClickTool("m_toolbtnNew", "m_calculationToolStripMenuItem"), Edit("Twice", "2 * ParcelId"));
                        Select(form, "Area");
                        Dialogs.Run(() => form.ClickTool("m_toolbtnEdit"), Edit("Area", "Area(Geometry) / 10000"));
                        Select(form, "Owner");
                        // Answering No keeps Owner, which is why it is still listed below and
                        // saved.
                        Dialogs.Run(() => form.ClickTool("m_toolbtnDelete"), Dialogs.Answer("No"));
                        Select(form, "Self");
                        // Self is added and deleted in the same session, so it never reaches the
                        // extension.
                        Dialogs.Run(() => form.ClickTool("m_toolbtnDelete"), Dialogs.Answer("Yes"));

                        // The edited Area keeps its place, and the new Twice is added after it.
                        Assert.Equal(new[] { "Joins:Owner:OwnerId = OwnerId (inner)", "Calculated properties:Area:Area(Geometry) / 10000",
                            "Calculated properties:Twice:2 * ParcelId" }, Rows(form));
                        // Nothing reaches the extension before OK.
                        Assert.Single(session.Extension("ParcelsExtension").CalculatedProperties);
                        form.Press("m_btnOk");
                    });

                MdfModel.ExtensionData extension = session.Extension("ParcelsExtension");
                Assert.Equal(new[] { "Owner" }, extension.Joins.Select(j => j.Name));
                Assert.Equal(new[] { "Area:Area(Geometry) / 10000", "Twice:2 * ParcelId" }, extension.CalculatedProperties.Select(p => p.Name + ":" + p.Expression));
            }
        }

        [Fact]
        public void CancelDropsTheEditsAndOkWithNothingLeftDeletesTheExtension()
        {
            using (var session = SessionWithExtension())
            {
                // The calculation command opens the same dialog. Cancel after deleting everything
                // leaves both entries in the extension.
                Dialogs.Run(() => session.Run(AcMapDataExtensionApp.ManageCalculationCmd, "Land", "ParcelsExtension"), DeleteEverything("m_btnCancel"));
                Assert.Single(session.Extension("ParcelsExtension").Joins);
                Assert.Single(session.Extension("ParcelsExtension").CalculatedProperties);

                Dialogs.Run(() => session.Run(AcMapDataExtensionApp.ManageExtensionCmd, "Land", "ParcelsExtension"), DeleteEverything("m_btnOk"));
                // OK with no entry left removes the extension itself and clears the layer's
                // extension name.
                Assert.Null(session.Extension("ParcelsExtension"));
                Assert.Equal("", session.Document.MapLayers[session.ParcelsHandle].ExtensionName);
                string output = null;
                // With the extension gone, its name counts as invalid input.
                Dialogs.Run(() => output = session.Run(AcMapDataExtensionApp.ManageExtensionCmd, "Land", "ParcelsExtension"));
                Assert.EndsWith("Invalid input data.", output);
            }
        }

        [Fact]
        public void ASourceNotConnectedForChangesLeavesTheExtensionReadOnly()
        {
            using (var session = SessionWithExtension())
            {
                // The same store connected again through a provider that only reads.
                string file = session.Land.ConnectionString.Substring("File=".Length);
                session.Run(FeatureSourceCommands.Connect, "Land", "OSGeo.WMS", "File=" + file);
                Dialogs.Run(() => session.Run(AcMapDataExtensionApp.ManageExtensionCmd, "Land", "ParcelsExtension"),
                    form =>
                    {
                        ToolStrip tools = form.Find<ToolStrip>("m_toolStrip");
                        Assert.False(tools.Items["m_toolbtnNew"].Enabled);
                        Assert.False(tools.Items["m_toolbtnEdit"].Enabled);
                        // The disabled New button explains itself through a tooltip from the
                        // resources.
                        Assert.Equal(Resource.String("DisconnectedToolTip"), tools.Items["m_toolbtnNew"].ToolTipText);
                        form.Press("m_btnCancel");
                    });
            }
        }
    }
}
