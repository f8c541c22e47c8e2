/*
 * Tests for the data name trees: the layer tree is built over a session that has layers, tables
 * and one extension. The tests check which nodes appear, which can be picked and what data name a
 * pick or lookup gives. Outline renders a node collection as text so that a whole tree can be
 * compared in one string. Session supplies the shared fixture for both tests.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Gis.Map;
using Autodesk.Gis.Map.UI;
using Autodesk.Gis.Map.UI.DataExtension;
using Xunit;

namespace Tests.DataExtension
{
    public class DataNameTreeTests
    {
        private static string Outline(TreeNodeCollection nodes)
        {
            // Recursion turns a node with children into "Text(child child)", and leaves stay bare,
            // e.g. "Land(Cadastre(Parcels Owners))".
            return string.Join(" ", nodes.Cast<TreeNode>().Select(n => n.Nodes.Count == 0 ? n.Text : n.Text + "(" + Outline(n.Nodes) + ")"));
        }

        /// <summary>Parcels with the extension ParcelsExtension (a calculated property), and the layers Parcels and Outlines.</summary>
        private static MapSession Session()
        {
            // The calculated property is what creates ParcelsExtension, so the extension shows up
            // under the Parcels class.
            var session = new MapSession();
            session.AddLayer("Outlines");
            Dialogs.Run(() => session.Run(AcMapDataExtensionApp.DefineCalculationCmd, "Land", "Cadastre", "Parcels", session.ParcelsHandle),
                form =>
                {
                    form.Find<TextBox>("m_textName").Text = "Area";
                    form.Find<TextBox>("m_textExpression").Text = "Area(Geometry)";
                    form.Find<Button>("m_btnOk").PerformClick();
                });
            return session;
        }

        [Fact]
        public void TheDataLayerTreeListsLayersDataTablesAndTheClassesThatAreDataTables()
        {
            using (Session())
            using (var tree = new DataLayerComboBoxTree())
            {
                tree.SetImageList();
                tree.InitializeTree();
                // Outlines holds no data property: it is no data table, and the class filter drops it.
                Assert.Equal("Layers(Parcels Outlines) Data Tables(Land(Cadastre(Parcels Owners))) Feature Classes(Land(Cadastre(Parcels(ParcelsExtension))))",
                    Outline(tree.Nodes));
                // The tree reports 9 images after SetImageList.
                Assert.Equal(9, tree.Imagelist.Images.Count);

                // Only leaves can be picked; the pick gives its data name back.
                TreeNode classes = tree.Nodes[2];
                // This node is the Parcels class, which has the extension below it, so it cannot
                // be picked.
                Assert.False(tree.PickNode(classes.Nodes[0].Nodes[0].Nodes[0]));
                Assert.True(tree.PickNode(classes.Nodes[0].Nodes[0].Nodes[0].Nodes[0]));
                // The shown text joins the path from the root with ":".
                Assert.Equal("Feature Classes:Land:Cadastre:Parcels:ParcelsExtension", tree.Text);
                ExtensionDataName extension = (ExtensionDataName)tree.SelectedDataName;
                Assert.Equal(new[] { "Land", "Cadastre", "Parcels", "ParcelsExtension" }, new[] { extension.FeatureSource, extension.Schema, extension.FeatureClass, extension.Extension });
                // The second child of "Layers" is Outlines, and picking it gives a layer data name
                // whose text is just the layer name.
                Assert.True(tree.PickNode(tree.Nodes[0].Nodes[1]));
                Assert.Equal("Outlines", tree.SelectedDataName.ToString());
                Assert.Equal(QualifiedDataName.Type.keLayer, tree.SelectedDataName.DataNameType);
            }
        }

        [Fact]
        public void FindDataNameFindsSourcesSchemasTablesClassesAndExtensionsButNoLayers()
        {
            using (Session())
            using (var full = new DataNameComboBoxTree())
            using (var layers = new DataLayerComboBoxTree())
            {
                full.InitializeTree();
                layers.InitializeTree();
                // The full tree has no Layers or Data Tables roots: it shows sources, schemas and
                // classes, with the extension under its class.
                Assert.Equal("Land(Cadastre(Parcels(ParcelsExtension) Outlines Owners))", Outline(full.Nodes));

                foreach (DataNameComboBoxTree tree in new[] { full, layers })
                {
                    // An empty schema name makes the lookup stop at the feature source node.
                    Assert.IsType<FeatureSourceNode>(tree.FindDataName(new UnknownDataName("Land", "")));
                    Assert.IsType<SchemaNode>(tree.FindDataName(new UnknownDataName("Land", "Cadastre")));
                    Assert.IsType<FeatureClassNode>(tree.FindDataName(new FeatureClassDataName("Land", "Cadastre", "Parcels")));
                    Assert.IsType<ExtensionNode>(tree.FindDataName(new ExtensionDataName("Land", "Cadastre", "Parcels", "ParcelsExtension")));
                    // The extension exists, but under Parcels and not Owners, so the lookup
                    // matches the whole path and finds nothing.
                    Assert.Null(tree.FindDataName(new ExtensionDataName("Land", "Cadastre", "Owners", "ParcelsExtension")));
                    // Both trees throw on layer names instead of returning null.
                    Assert.Throws<NotImplementedException>(() => tree.FindDataName(new LayerDataName("Land", "Cadastre", "Parcels", "Parcels")));
                }
                Assert.IsType<DataTableNode>(layers.FindDataName(new DataTableDataName("Land", "Cadastre", "Parcels")));
                Assert.IsType<DataTableNode>(full.FindDataName(new DataTableDataName("Land", "Cadastre", "Owners")));

                // Setting the data name selects its node and shows its path.
                layers.SelectedDataName = new DataTableDataName("Land", "Cadastre", "Owners");
                Assert.Equal("Data Tables:Land:Cadastre:Owners", layers.Text);
                // The data name's own text is "schema:class@source", unlike the tree text shown
                // above it.
                Assert.Equal("Cadastre:Owners@Land", layers.SelectedDataName.ToString());
            }
        }
    }
}
