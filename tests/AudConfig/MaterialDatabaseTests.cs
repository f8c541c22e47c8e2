/*
 * These tests drive the material category and catalog panels against the "AUD Material" ODBC data
 * source and read back what Apply writes. ResetDatabase fills it with four catalog rows and one
 * assembly, so each test starts from known rows. Rows runs any statement on its own connection,
 * either to check saved rows or to change one from outside the form. node searches the direct
 * children of a tree node by exact text. The second test also checks that a save stopped by an
 * outside change keeps none of its edits.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;
using AudConfig;
using Xunit;

namespace Tests.AudConfig
{
    public class MaterialDatabaseTests
    {
        /// <summary>Empties the "AUD Material" tables and fills them with parts of three categories and one assembly of them.</summary>
        internal static void ResetDatabase()
        {
            // The data source must be set up on the machine under the name "AUD Material".
            using (OdbcConnection connection = new OdbcConnection("DSN=AUD Material;"))
            {
                connection.Open();
                // IF EXISTS lets the reset run when the category table is already gone. Without
                // that table, the panel lists the categories found in the UDSMAT rows, as the
                // first assert of the category test shows.
                foreach (string statement in new[] { "DROP TABLE IF EXISTS AUDMaterialCategory", "DELETE FROM UDSMAT", "DELETE FROM UDSAssemblies", "DELETE FROM UDSAssemblyRelation" })
                {
                    new OdbcCommand(statement, connection).ExecuteNonQuery();
                }
                // Each row gives the five UDSMAT columns in table order. ASM-XF has price 0 and is
                // made an assembly below.
                insert(connection, "UDSMAT", new object[,] {
                    { "CBL-1/0", "Cable 1/0 copper", "Cable", "FT", "2.10" },
                    { "XF-25", "Transformer 25 kVA", "Transformer", "EA", "1200.00" },
                    { "POLE-40", "Wood pole 40 ft", "Pole", "EA", "450.00" },
                    { "ASM-XF", "Pole transformer assembly", "Transformer", "EA", "0" } });
                insert(connection, "UDSAssemblies", new object[,] { { "ASM-XF" } });
                // The relation rows are parent, child and quantity: ASM-XF is built from one XF-25
                // and one POLE-40.
                insert(connection, "UDSAssemblyRelation", new object[,] { { "ASM-XF", "XF-25", 1 }, { "ASM-XF", "POLE-40", 1 } });
            }
        }

        /// <summary>
        /// Sends one INSERT per row with one ? marker for each column; for five columns the markers
        /// are "?, ?, ?, ?, ?". OdbcCommand binds parameters by position, so the names p0, p1 and
        /// so on play no part. Since no column list is given, the values must be in the table's
        /// column order.
        /// </summary>
        private static void insert(OdbcConnection connection, string table, object[,] rows)
        {
            for (int row = 0; row < rows.GetLength(0); row++)
            {
                string markers = string.Join(", ", System.Linq.Enumerable.Repeat("?", rows.GetLength(1)));
                OdbcCommand command = new OdbcCommand("INSERT INTO " + table + " VALUES (" + markers + ")", connection);
                for (int column = 0; column < rows.GetLength(1); column++)
                {
                    command.Parameters.AddWithValue("p" + column, rows[row, column]);
                }
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads every row of the statement and joins its fields with "|"; a row of parent Electric
        /// and child Cable gives "Electric|Cable". A NULL field adds nothing to the string. A
        /// statement with no result set, like the Update below, gives an empty list.
        /// </summary>
        internal static List<string> Rows(string select)
        {
            List<string> rows = new List<string>();
            using (OdbcConnection connection = new OdbcConnection("DSN=AUD Material;"))
            {
                connection.Open();
                using (OdbcDataReader reader = new OdbcCommand(select, connection).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string row = "";
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            row += (i > 0 ? "|" : "") + reader[i];
                        }
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Returns the first direct child with exactly this text, or null; deeper nodes are not
        /// searched.
        /// </summary>
        private static TreeNode node(TreeNode parent, string text)
        {
            foreach (TreeNode child in parent.Nodes)
            {
                if (child.Text == text)
                {
                    return child;
                }
            }
            return null;
        }

        [Fact]
        public void CategoriesAreAddedRenamedMovedAndRemovedInTheDatabase()
        {
            // The database persists between tests, so each one resets it first.
            ResetDatabase();
            using (MainFormSession session = new MainFormSession(7))
            {
                AudCfgMaterialCategoryPanel panel = session.Select<AudCfgMaterialCategoryPanel>("Material Database", "Material Categories");
                TreeView tree = Dialogs.Field<TreeView>(panel, "tvMaterialCategory");
                TreeNode root = tree.Nodes[0];
                // The three categories of the UDSMAT rows are listed in alphabetical order under
                // the root.
                Assert.Equal(new[] { "Cable", "Pole", "Transformer" }, new[] { root.Nodes[0].Text, root.Nodes[1].Text, root.Nodes[2].Text });

                // With nothing selected, Add makes a node named "New Category" and selects it.
                tree.SelectedNode = null;
                Dialogs.Field<Button>(panel, "buttonAddCategory").PerformClick();
                TreeNode electric = tree.SelectedNode;
                Assert.Equal("New Category", electric.Text);
                using (Dialogs dialogs = new Dialogs(Dialogs.Press(DialogResult.OK)))
                {
                    // "cable" differs from Cable only in case and is still refused: the handler
                    // cancels the edit and shows the message answered with OK.
                    NodeLabelEditEventArgs edit = new NodeLabelEditEventArgs(electric, "cable");
                    Dialogs.Call(panel, "tvMaterialCategory_AfterLabelEdit", tree, edit);
                    Assert.True(edit.CancelEdit);
                    Assert.Equal("Category Name: There has a same category name, please specify another name.", dialogs.Seen[0]);
                }
                // Setting Text directly skips the label-edit check.
                electric.Text = "Electric";

                // Moving down from just above a category of the user goes into it.
                tree.SelectedNode = node(root, "Transformer");
                Dialogs.Field<Button>(panel, "buttonMoveDown").PerformClick();
                tree.SelectedNode = node(root, "Cable");
                // Cable needs two presses, and the asserts show it lands in Electric ahead of
                // Transformer.
                Dialogs.Field<Button>(panel, "buttonMoveDown").PerformClick();
                Dialogs.Field<Button>(panel, "buttonMoveDown").PerformClick();
                Assert.Equal(new[] { "Cable", "Transformer" }, new[] { electric.Nodes[0].Text, electric.Nodes[1].Text });
                // Remove stays disabled while Cable is selected.
                Assert.False(Dialogs.Field<Button>(panel, "buttonRemoveCategory").Enabled);

                tree.SelectedNode = electric;
                // With Electric selected, the new category is created inside it.
                Dialogs.Field<Button>(panel, "buttonAddCategory").PerformClick();
                TreeNode overhead = tree.SelectedNode;
                overhead.Text = "Overhead";
                tree.SelectedNode = node(electric, "Transformer");
                // Transformer sits just above Overhead, so moving it down puts it inside Overhead.
                Dialogs.Field<Button>(panel, "buttonMoveDown").PerformClick();
                Assert.Equal("Overhead", node(electric, "Overhead").Text);
                Assert.Equal("Transformer", overhead.Nodes[0].Text);

                // Removing a category keeps what was in it.
                tree.SelectedNode = overhead;
                Dialogs.Field<Button>(panel, "buttonRemoveCategory").PerformClick();
                Assert.Equal(new[] { "Cable", "Transformer" }, new[] { electric.Nodes[0].Text, electric.Nodes[1].Text });
                // Apply writes the tree to AUDMaterialCategory, which ResetDatabase dropped.
                session.Click("buttonApply_Click");
            }
            // Only parent-child pairs of categories are saved, and Overhead is gone with its
            // Transformer back under Electric.
            Assert.Equal(new[] { "Electric|Cable", "Electric|Transformer" },
                Rows("Select Parent, Child From AUDMaterialCategory"));
        }

        [Fact]
        public void CatalogRowsAndSubPartsAreAddedChangedAndDeletedInTheDatabase()
        {
            ResetDatabase();
            using (MainFormSession session = new MainFormSession(7))
            {
                AudCfgCatalogPanel panel = session.Select<AudCfgCatalogPanel>("Material Database", "Material Catalog");
                TabControl tabs = Dialogs.Field<TabControl>(panel, "tabControl1");
                Assert.Equal(2, tabs.TabPages.Count);
                DataSet catalog = Dialogs.Field<AudCfgCatalogDataManager>(panel, "dataMan").CatalogDataSet;
                DataTable items = catalog.Tables["MatCatalog"];
                // ASM-XF shows as Assembly because it is listed in UDSAssemblies.
                Assert.Equal("Assembly", items.Select("FIELD_1='ASM-XF'")[0]["Type"]);

                items.Select("FIELD_1='CBL-1/0'")[0]["FIELD_5"] = "2.25";
                // This change of Type makes POLE-40 an assembly on save.
                items.Select("FIELD_1='POLE-40'")[0]["Type"] = "Assembly";
                items.Rows.Add(new object[] { "CBL-4/0", "Cable 4/0 aluminium", "Cable", "FT", "1.80", "Part" });
                items.Select("FIELD_1='XF-25'")[0].Delete();

                DataTable relations = catalog.Tables["AssemblyRelation"];
                relations.Select("[Child]='POLE-40'")[0]["Quantity"] = 2;
                relations.Select("[Child]='XF-25'")[0].Delete();
                // The new relation uses the new part as the child of the new assembly, with
                // quantity 3.
                relations.Rows.Add(new object[] { "POLE-40", "CBL-4/0", 3 });
                session.Click("buttonApply_Click");
            }
            // XF-25 is gone and the added part comes last; the order is the order the select
            // returns.
            Assert.Equal(new[] { "CBL-1/0|2.25", "POLE-40|450.00", "ASM-XF|0", "CBL-4/0|1.80" }, Rows("Select FIELD_1, FIELD_5 From UDSMAT"));
            Assert.Equal(new[] { "ASM-XF", "POLE-40" }, Rows("Select Assembly From UDSAssemblies Order By Assembly"));
            // Deleting XF-25's relation leaves ASM-XF with only the pole, now with quantity 2.
            Assert.Equal(new[] { "ASM-XF|POLE-40|2", "POLE-40|CBL-4/0|3" }, Rows("Select * From UDSAssemblyRelation Order By Parent"));

            // A row changed in the database since it was read stops the save, and none of it is kept.
            using (MainFormSession session = new MainFormSession(7))
            {
                AudCfgCatalogPanel panel = session.Select<AudCfgCatalogPanel>("Material Database", "Material Catalog");
                DataTable items = Dialogs.Field<AudCfgCatalogDataManager>(panel, "dataMan").CatalogDataSet.Tables["MatCatalog"];
                items.Select("FIELD_1='CBL-1/0'")[0]["FIELD_5"] = "2.50";
                items.Select("FIELD_1='POLE-40'")[0]["FIELD_5"] = "475.00";
                // The outside update changes POLE-40 after the session has read it, so saving the
                // form's 475.00 finds a changed row.
                Rows("Update UDSMAT Set FIELD_5='460.00' Where FIELD_1='POLE-40'");
                using (Dialogs dialogs = new Dialogs(Dialogs.Press(DialogResult.OK)))
                {
                    session.Click("buttonApply_Click");
                    Assert.StartsWith("Save Material Catalog Error: Save Catalog Data Failed", dialogs.Seen[0]);
                }
            }
            // CBL-1/0 keeps 2.25 rather than 2.50, so the other edit in the failed save is not
            // kept either.
            Assert.Equal(new[] { "CBL-1/0|2.25", "POLE-40|460.00" }, Rows("Select FIELD_1, FIELD_5 From UDSMAT Where FIELD_1 In ('CBL-1/0', 'POLE-40') Order By FIELD_1"));
        }
    }
}
