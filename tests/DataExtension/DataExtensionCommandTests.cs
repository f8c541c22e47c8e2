/*
 * Tests for the data extension commands: each runs a command in a MapSession and answers the
 * dialog it opens with a form action, then checks the stored extension. Join and Calculation build
 * those actions. Each action fills the named controls and presses OK, so the command gets its
 * input as if a user had typed it. The asserts then read the result back through
 * session.Extension, the layer's ExtensionName and the AcMapCalculationHelper functions.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Gis.Map.UI;
using Autodesk.Gis.Map.UI.DataExtension;
using Xunit;

namespace Tests.DataExtension
{
    public class DataExtensionCommandTests
    {
        /// <summary>In the joins dialog: picks the target by its path in the tree, the keys and the join type, then OK.</summary>
        private static Action<Form> Join(string name, string primaryKey, string targetKey, int joinType, params string[] targetPath)
        {
            // The returned action runs later, on the dialog that the command opens, so every
            // argument is captured here and used only then.
            return form =>
            {
                form.Find<TextBox>("m_textJoinName").Text = name;
                form.Find<ComboBox>("m_comboPrimaryKey").SelectedItem = primaryKey;
                DataLayerComboBoxTree tree = form.Find<DataLayerComboBoxTree>("m_treeTarget");
                TreeNodeCollection nodes = tree.Nodes;
                TreeNode node = null;
                // Walks the tree one level for each path entry, e.g. "Data Tables" → "Land" →
                // "Cadastre" → "Owners". Single throws if a level has no node with that text or
                // has two, so a wrong path fails here.
                foreach (string text in targetPath)
                {
                    node = nodes.Cast<TreeNode>().Single(n => n.Text == text);
                    nodes = node.Nodes;
                }
                // PickNode is asserted true because only a leaf can be picked (see
                // DataNameTreeTests); a path that stops at an inner node fails this assert.
                Assert.True(tree.PickNode(node));
                form.Find<ComboBox>("m_comboTargetKey").SelectedItem = targetKey;
                // The join type is chosen by list position; the tests below pass 1 and then expect
                // JoinType.LeftOuter.
                form.Find<ComboBox>("m_comboJoinType").SelectedIndex = joinType;
                form.Press("m_btnOk");
            };
        }

        private static Action<Form> Calculation(string name, string expression)
        {
            return form =>
            {
                form.Find<TextBox>("m_textName").Text = name;
                form.Find<TextBox>("m_textExpression").Text = expression;
                form.Press("m_btnOk");
            };
        }

        [Fact]
        public void DefineJoinSavesTheJoinIntoANewExtensionThatTheLayerShows()
        {
            using (var session = new MapSession())
            {
                // The target is reached through the "Data Tables" branch, and the join lands in an
                // extension the layer did not have before, named ParcelsExtension as asserted
                // below.
                Dialogs.Run(() => session.Run(AcMapDataExtensionApp.DefineJoinCmd, "Land", "Cadastre", "Parcels", session.ParcelsHandle),
                    Join("Owner", "OwnerId", "OwnerId", 1, "Data Tables", "Land", "Cadastre", "Owners"));

                Assert.Equal("ParcelsExtension", session.Document.MapLayers[session.ParcelsHandle].ExtensionName);
                MdfModel.JoinData join = session.Extension("ParcelsExtension").Joins.Single();
                // All six parts are compared in a single array, so the failure message shows every
                // field at once.
                Assert.Equal(new[] { "Owner", "OwnerId", "Land", "Cadastre", "Owners", "OwnerId" },
                    new[] { join.Name, join.PrimaryKey, join.TargetFeatureSource, join.TargetSchema, join.TargetClass, join.TargetKey });
                Assert.Equal(MdfModel.JoinType.LeftOuter, join.Type);
            }
        }

        [Fact]
        public void AnUnknownLayerGivesInvalidInputAndNoDialog()
        {
            using (var session = new MapSession())
            {
                string output = null;
                // "FFFF" is a handle with no layer behind it. This Dialogs.Run call gets no form
                // action.
                Dialogs.Run(() => output = session.Run(AcMapDataExtensionApp.DefineJoinCmd, "Land", "Cadastre", "Parcels", "FFFF"));
                Assert.EndsWith("Invalid input data.", output);
                // The append command is given only a source and an extension name, and the
                // extension here does not exist.
                Dialogs.Run(() => output = session.Run(AcMapDataExtensionApp.AppendJoinCmd, "Land", "NoSuchExtension"));
                Assert.EndsWith("Invalid input data.", output);
            }
        }

        [Fact]
        public void CanExtensionBeChangedTellsOfflineSourcesAndOutstandingEdits()
        {
            using (var session = new MapSession())
            {
                // A null handle gives 2, and a layer that can be changed gives 0.
                Assert.Equal(2, AcMapCalculationHelper.CanExtensionBeChanged(null));
                Assert.Equal(0, AcMapCalculationHelper.CanExtensionBeChanged(session.ParcelsHandle));

                // Flagging edits on the layer turns the result to 1, and the calculation command
                // then stops with the edits message.
                session.Document.MapLayers[session.ParcelsHandle].HasOutstandingEdits = true;
                Assert.Equal(1, AcMapCalculationHelper.CanExtensionBeChanged(session.ParcelsHandle));
                string output = null;
                Dialogs.Run(() => output = session.Run(AcMapDataExtensionApp.DefineCalculationCmd, "Land", "Cadastre", "Parcels", session.ParcelsHandle));
                Assert.EndsWith("The layer has outstanding edits. Save or discard them first.", output);

                // The edits flag is still set when the source closes, yet the result is -1 and the
                // message speaks of the offline source. The offline case is therefore reported
                // ahead of outstanding edits.
                session.Land.Close();
                Assert.Equal(-1, AcMapCalculationHelper.CanExtensionBeChanged(session.ParcelsHandle));
                Dialogs.Run(() => output = session.Run(AcMapDataExtensionApp.DefineJoinCmd, "Land", "Cadastre", "Parcels", session.ParcelsHandle));
                Assert.EndsWith("The data source of the layer is offline.", output);
            }
        }

        [Fact]
        public void DefineCalculationAddsTheNamedExpressionToTheLayersExtension()
        {
            using (var session = new MapSession())
            {
                Dialogs.Run(() => session.Run(AcMapDataExtensionApp.DefineCalculationCmd, "Land", "Cadastre", "Parcels", session.ParcelsHandle),
                    Calculation("Area", "Area(Geometry)"));
                // The second run reuses the name "Area" with another expression, so the checks
                // below prove that the first definition was kept unchanged.
                Dialogs.Run(() => session.Run(AcMapDataExtensionApp.DefineCalculationCmd, "Land", "Cadastre", "Parcels", session.ParcelsHandle),
                    form =>
                    {
                        // A taken name keeps the dialog open with a message; Cancel then adds nothing.
                        Calculation("Area", "1")(form);
                        Assert.Contains("Area", form.Find<Label>("m_labelError").Text);
                        form.Press("m_btnCancel");
                    });

                MdfModel.CalculatedPropertyData property = session.Extension("ParcelsExtension").CalculatedProperties.Single();
                Assert.Equal("Area", property.Name);
                Assert.Equal("Area(Geometry)", property.Expression);
                KeyValue value;
                // The expression is also readable as a key value under the extension and property
                // name.
                Assert.Equal(SchemaReturnValues.ValuePresent, AcMapCalculationHelper.ReadKeyValue("Land", "ParcelsExtension", "Area", out value));
                Assert.Equal("Area(Geometry)", value.Value);
            }
        }

        [Fact]
        public void AppendJoinAddsASecondJoinAndEditJoinChangesOne()
        {
            using (var session = new MapSession())
            {
                // Outlines is added without any extension and is used only for the last assert.
                string outlines = session.AddLayer("Outlines");
                Dialogs.Run(() => session.Run(AcMapDataExtensionApp.DefineJoinCmd, "Land", "Cadastre", "Parcels", session.ParcelsHandle),
                    Join("Owner", "OwnerId", "OwnerId", 0, "Data Tables", "Land", "Cadastre", "Owners"));
                // The target path runs through "Layers", so this join points at the Parcels layer
                // itself, and its TargetClass comes out as "Parcels".
                Dialogs.Run(() => session.Run(AcMapDataExtensionApp.AppendJoinCmd, "Land", "ParcelsExtension"),
                    Join("Self", "ParcelId", "ParcelId", 0, "Layers", "Parcels"));
                Dialogs.Run(() => session.Run(AcMapDataExtensionApp.EditJoinCmd, "Land", "ParcelsExtension", "Owner"),
                    form =>
                    {
                        // The dialog opens on the join as it is.
                        Assert.Equal("Data Tables:Land:Cadastre:Owners", form.Find<DataLayerComboBoxTree>("m_treeTarget").Text);
                        Assert.Equal("OwnerId", form.Find<ComboBox>("m_comboTargetKey").SelectedItem);
                        // The name stays "Owner" while the keys and the type change, so the edit
                        // replaces the join in place and keeps the order Owner, Self.
                        Join("Owner", "ParcelId", "Name", 1, "Data Tables", "Land", "Cadastre", "Owners")(form);
                    });

                var joins = session.Extension("ParcelsExtension").Joins;
                Assert.Equal(new[] { "Owner", "Self" }, joins.Select(j => j.Name));
                Assert.Equal("Parcels", joins[1].TargetClass);
                Assert.Equal(new[] { "ParcelId", "Name" }, new[] { joins[0].PrimaryKey, joins[0].TargetKey });
                Assert.Equal(MdfModel.JoinType.LeftOuter, joins[0].Type);
                // The extension name is passed in lower case and still maps back to the Parcels
                // layer handle.
                Assert.Equal(session.ParcelsHandle, AcMapCalculationHelper.GetLayerIdHandle("Land", "parcelsextension"));
                Assert.Equal("", AcMapCalculationHelper.GetExtensionName(outlines));
            }
        }
    }
}
