/*
 * Runs the bulk copy plug-in end to end inside the host. Each test connects feature sources by
 * feeding three lines of console input to the connect command, queues FormDriver steps in the
 * order the dialogs will appear, and then calls Open, which runs the BULKCOPY command and plays
 * those steps while its modal dialog is shown. Assertions run only after Open returns. They check
 * values captured inside the steps, the captured console output, and the XML feature stores copied
 * into a per-test temporary folder. The constructor sets up the folder, the console redirection
 * and a new host document, and Dispose undoes the folder and the redirection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using OSGeo.Map.BulkCopyManager;
using OSGeo.Map.BulkCopyManager.Component;
using OSGeo.Map.BulkCopyManager.Dialog;
using Xunit;
using HostApplication = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Tests.BulkCopy
{
    /// <summary>
    /// The bulk copy jobs as a user runs them: feature sources connected with the host's FDOCONNECT, the
    /// dialog opened by the plug-in's BULKCOPY command, its controls used while it is shown.
    /// </summary>
    public sealed class BulkCopyTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own uniquely named
        /// folder and never sees files written by another test.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "bulkcopy-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Collects everything written to the console from the constructor on; tests search it for
        /// error messages and help requests.
        /// </summary>
        private readonly StringWriter output = new StringWriter();
        /// <summary>
        /// The console writer in place before the constructor replaced it, kept so Dispose can put
        /// it back.
        /// </summary>
        private readonly TextWriter console = Console.Out;
        /// <summary>
        /// A single driver per test; steps queued on it are played only when Open runs.
        /// </summary>
        private readonly FormDriver driver = new FormDriver();

        public BulkCopyTests()
        {
            // Walks up from the build output directory until Suite.slnx is found. If no ancestor
            // has it, GetDirectoryName eventually returns null and Path.Combine throws.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Suite.slnx")))
            {
                root = Path.GetDirectoryName(root);
            }
            Directory.CreateDirectory(folder);
            // Copies every sample store, so tests can write to their copies and leave the samples
            // as they are.
            foreach (string file in Directory.GetFiles(Path.Combine(root, "008_OSGeoMapBulkCopyManager", "sample")))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            // From here on the plug-in's console output lands in output; Connect replaces the
            // console input separately for each connection.
            Console.SetOut(output);
            // Each test starts on a new host document.
            HostApplication.DocumentManager.New();
        }

        public void Dispose()
        {
            // Restores the console before deleting anything, so the real console comes back even
            // if the deletion throws.
            Console.SetOut(console);
            foreach (string file in Directory.GetFiles(folder))
            {
                // Directory.Delete fails on read-only files, and the mapping test marks
                // mapping.xml read-only, so all attributes are reset first.
                File.SetAttributes(file, FileAttributes.Normal);
            }
            Directory.Delete(folder, true);
        }

        private void Connect(string name, string provider, string file)
        {
            // The three lines are the connection name, the provider, and "File=" followed by the
            // file's full path in the test folder. For example, "Parcels", "OSGeo.SDF" and
            // File=<folder>\parcels.sdf, each ended by a newline.
            Console.SetIn(new StringReader(name + "\n" + provider + "\nFile=" + Path.Combine(folder, file) + "\n"));
            FeatureSourceCommands.Connect();
        }

        private void Open()
        {
            // Blocks until the dialog closes. Meanwhile the driver plays the queued steps, and
            // afterwards it throws if a step failed or was left unplayed.
            driver.Run(BulkCopyCommands.ShowBulkCopyDialog);
        }

        private static void Choose(Form form, string combo, string item)
        {
            ComboBox comboBox = FormDriver.Get<ComboBox>(form, combo);
            // IndexOf gives -1 for an item that is not listed, which clears the selection instead
            // of throwing.
            comboBox.SelectedIndex = comboBox.Items.IndexOf(item);
        }

        private static TreeNode Node(Form form, string tree, params string[] names)
        {
            // Follows the names down from the tree's roots one level at a time. Nodes are matched
            // on Name, not Text, and First throws if a level lacks the name. The last node matched
            // is returned.
            TreeNodeCollection nodes = FormDriver.Get<TreeView>(form, tree).Nodes;
            TreeNode node = null;
            foreach (string name in names)
            {
                node = nodes.Cast<TreeNode>().First(n => n.Name == name);
                nodes = node.Nodes;
            }
            return node;
        }

        private static CheckBoxTreeNode Source(Form form, params string[] names)
        {
            // Source tree nodes are expected to be CheckBoxTreeNode; the cast throws otherwise.
            return (CheckBoxTreeNode)Node(form, "sourceTreeView", names);
        }

        /// <summary>Renames a target node in place, as the label editor does.</summary>
        private static void Rename(Form form, string text, params string[] names)
        {
            // Only Text changes, not Name, so Node still finds a renamed node by its first name.
            // TickAndName relies on this when it renames "Road" back after "Ro:ad".
            TreeNode node = Node(form, "targetTreeView", names);
            NodeLabelEditEventArgs e = new NodeLabelEditEventArgs(node, text);
            // Calling the protected handler lets the form's AfterLabelEdit code validate the text
            // and set CancelEdit; a cancelled edit leaves the label untouched.
            Raise(node.TreeView, "OnAfterLabelEdit", e);
            if (!e.CancelEdit)
            {
                node.Text = text;
            }
        }

        private static void Raise(object control, string method, EventArgs e)
        {
            // Looks up the non-public instance method by name on the control's runtime type,
            // because the On... raisers are protected.
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        private FormDriver Copy()
        {
            // Queues OK on the warning dialog shown before copying and returns the driver, so
            // later steps can be chained in the order the dialogs appear.
            return driver.On<BulkCopyStartWarningDialog>(d => FormDriver.Click(d, "OK"));
        }

        private static string Text(Form dialog)
        {
            // Takes the first Label in control order as the dialog's message.
            return FormDriver.All(dialog).OfType<Label>().First().Text;
        }

        private XElement Store(string file)
        {
            return XElement.Load(Path.Combine(folder, file));
        }

        private int Count(string file, string className)
        {
            // Reads the store from disk on every call and counts Feature elements whose Class is
            // schema:class, for example "Cadastre:Road".
            return Store(file).Descendants("Feature").Count(f => (string)f.Attribute("Class") == className);
        }

        [Fact]
        public void Open_ListsSourcesAndTargetsThatTheirProvidersAllow()
        {
            // The WMS connection is expected in neither list. The versioned and SDF ones are
            // expected in both, in connection order.
            Connect("Parcels", "OSGeo.SDF", "parcels.sdf");
            Connect("Roads", "OSGeo.Versioned", "roads.fdo");
            Connect("Basemap", "OSGeo.WMS", "basemap.wms");
            Connect("Target", "OSGeo.SDF", "target.sdf");
            string[] sources = null, targets = null, types = null;
            // The step is only queued here; it runs inside Open, and the arrays are filled by the
            // time the assertions run.
            driver.On<BulkCopyForm>(f =>
            {
                sources = FormDriver.Get<ComboBox>(f, "sourceConnectionName").Items.Cast<string>().ToArray();
                targets = FormDriver.Get<ComboBox>(f, "targetConnectionName").Items.Cast<string>().ToArray();
                types = FormDriver.Get<ComboBox>(f, "cmbPropertyType").Items.Cast<string>().ToArray();
                FormDriver.Click(f, "Close");
            });
            Open();
            Assert.Equal(new[] { "Parcels", "Roads", "Target" }, sources);
            Assert.Equal(new[] { "Parcels", "Roads", "Target" }, targets);
            Assert.Contains("String", types);
        }

        [Fact]
        public void ChooseSourceVersionAndTarget_FillsTreesAndOffersTargetNames()
        {
            Connect("Roads", "OSGeo.Versioned", "roads.fdo");
            Connect("Parcels", "OSGeo.SDF", "parcels.sdf");
            string[] versions = null, schemas = null, properties = null, mirrored = null, offered = null;
            string chosen = null;
            driver.On<BulkCopyForm>(f =>
            {
                Choose(f, "sourceConnectionName", "Roads");
                versions = FormDriver.Get<ComboBox>(f, "sourceVersion").Items.Cast<string>().ToArray();
                // The schema and property lists read below are taken after the Draft version is
                // chosen.
                Choose(f, "sourceVersion", "Draft");
                schemas = FormDriver.Get<TreeView>(f, "sourceTreeView").Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                properties = Source(f, "Roads", "Road").Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                // The target tree is expected to mirror the source class's property nodes,
                // compared by Name.
                mirrored = Node(f, "targetTreeView", "Roads", "Road").Nodes.Cast<TreeNode>().Select(n => n.Name).ToArray();
                Choose(f, "targetConnectionName", "Parcels");
                Source(f, "Roads").Checked = true;
                TreeNode target = Node(f, "targetTreeView", "Roads");
                // A left click 4 pixels right of the node label and 4 pixels below its top. The
                // next step expects it to bring up a PopupWindow of target names.
                Raise(target.TreeView, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, target.Bounds.Right + 4, target.Bounds.Top + 4, 0));
            }).On<PopupWindow>(p =>
            {
                // The names offered for the target schema node; with the Parcels target this is
                // only Cadastre.
                offered = p.Values;
                ListBox list = (ListBox)p.Controls[0];
                list.SelectedIndex = 0;
                // Selecting the first entry and clicking it renames the target schema node, which
                // the next step reads back.
                Raise(list, "OnClick", EventArgs.Empty);
            }).On<BulkCopyForm>(f =>
            {
                chosen = Node(f, "targetTreeView", "Roads").Text;
                FormDriver.Click(f, "Copy");
            });
            // The result dialog's OK comes before the form's Close because the steps must be
            // queued in the order the dialogs are shown.
            Copy().On<BulkCopyResultInfoDialog>(d => FormDriver.Click(d, "OK")).On<BulkCopyForm>(f => FormDriver.Click(f, "Close"));
            Open();
            Assert.Equal(new[] { "Root", "Draft" }, versions);
            Assert.Equal(new[] { "Roads", "Water" }, schemas);
            Assert.Equal(new[] { "Name", "Lanes", "Geometry" }, properties);
            Assert.Equal(properties, mirrored);
            Assert.Equal(new[] { "Cadastre" }, offered);
            Assert.Equal("Cadastre", chosen);
            // Road copied into the Cadastre schema of parcels.sdf is expected to give 4 features
            // of class Cadastre:Road.
            Assert.Equal(4, Count("parcels.sdf", "Cadastre:Road"));
        }

        [Fact]
        public void TickAndName_ParentsFollowChildrenAndCopyRefusesBadNames()
        {
            Connect("Roads", "OSGeo.Versioned", "roads.fdo");
            Connect("Target", "OSGeo.SDF", "target.sdf");
            Connect("Shapes", "OSGeo.SHP", "shapes.shp");
            CheckBoxTreeNode.CheckState[] partly = null, all = null;
            string[] targetTexts = null;
            driver.On<BulkCopyForm>(f =>
            {
                Choose(f, "sourceConnectionName", "Roads");
                Choose(f, "targetConnectionName", "Target");
                Source(f, "Roads", "Road", "Name").Checked = true;
                // Ticking one property leaves its class and schema partly checked and its sibling
                // property unchecked.
                partly = new[] { Source(f, "Roads").State, Source(f, "Roads", "Road").State, Source(f, "Roads", "Road", "Lanes").State };
                // An unticked property's target node shows DefaultPropertyText instead of its own
                // name.
                targetTexts = new[] { Node(f, "targetTreeView", "Roads", "Road", "Name").Text, Node(f, "targetTreeView", "Roads", "Road", "Lanes").Text };
                Source(f, "Roads", "Road", "Lanes").Checked = true;
                Source(f, "Roads", "Road", "Geometry").Checked = true;
                all = new[] { Source(f, "Roads").State, Source(f, "Roads", "Road").State };
                // Ticking a second schema makes the first Copy fail with the multiple-schemas
                // message; the following Answer closes that box.
                Source(f, "Water").Checked = true;
                FormDriver.Click(f, "Copy");
            }).Answer("OK").On<BulkCopyForm>(f =>
            {
                Source(f, "Water").Checked = false;
                // The target name "Ro:ad" is refused. The assertion expects InvalidTargetName
                // formatted with ":." and 200.
                Rename(f, "Ro:ad", "Roads", "Road");
                FormDriver.Click(f, "Copy");
            }).Answer("OK").On<BulkCopyForm>(f =>
            {
                Rename(f, "Road", "Roads", "Road");
                // Switching the target to the SHP connection makes the long property name fail
                // with the same message formatted with ":." and 12.
                Choose(f, "targetConnectionName", "Shapes");
                Rename(f, "StreetNameLong", "Roads", "Road", "Name");
                FormDriver.Click(f, "Copy");
            }).Answer("OK").On<BulkCopyForm>(f => FormDriver.Click(f, "Close"));
            Open();
            Assert.Equal(new[] { CheckBoxTreeNode.CheckState.PatialChecked, CheckBoxTreeNode.CheckState.PatialChecked, CheckBoxTreeNode.CheckState.Unchecked }, partly);
            Assert.Equal(new[] { "Name", SyncTree.Utility.DefaultPropertyText }, targetTexts);
            Assert.Equal(new[] { CheckBoxTreeNode.CheckState.Checked, CheckBoxTreeNode.CheckState.Checked }, all);
            string said = output.ToString();
            Assert.Contains(LocalizedStrings.GetString("BulkCopyForm.NotSupportMultipleSchemasCopy"), said);
            Assert.Contains(string.Format(LocalizedStrings.GetString("BulkCopyForm.InvalidTargetName"), ":.", 200), said);
            Assert.Contains(string.Format(LocalizedStrings.GetString("BulkCopyForm.InvalidTargetName"), ":.", 12), said);
            // None of the three refused copies wrote a target store.
            Assert.False(File.Exists(Path.Combine(folder, "target.sdf")) || File.Exists(Path.Combine(folder, "shapes.shp")));
        }

        [Fact]
        public void Options_IgnoreCoordinateSystemLetsTheCopyOverAnotherCoordinateSystem()
        {
            // A target store whose only spatial context, Default, uses UTM32, while the error
            // asserted below reports LL84 on the source.
            File.WriteAllText(Path.Combine(folder, "utm.sdf"), "<FeatureStore><SpatialContext Name=\"Default\" CoordinateSystem=\"UTM32\" /></FeatureStore>");
            Connect("Parcels", "OSGeo.SDF", "parcels.sdf");
            Connect("Utm", "OSGeo.SDF", "utm.sdf");
            int firstCount = -1;
            string result = null;
            driver.On<BulkCopyForm>(f =>
            {
                Choose(f, "sourceConnectionName", "Parcels");
                Choose(f, "targetConnectionName", "Utm");
                Source(f, "Cadastre", "Parcel").Checked = true;
                FormDriver.Click(f, "Copy");
            });
            // The first copy fails on the coordinate systems: the error goes to the console, the
            // message box is answered, and nothing is copied. Ticking IgnoreCoordinateSystem then
            // lets the second copy write all 30 parcels.
            Copy().Answer("OK").On<BulkCopyForm>(f =>
            {
                firstCount = Count("utm.sdf", "Cadastre:Parcel");
                FormDriver.Get<CheckBox>(f, "IgnoreCoordinateSystem").Checked = true;
                FormDriver.Click(f, "Copy");
            });
            Copy().On<BulkCopyResultInfoDialog>(d => { result = Text(d); FormDriver.Click(d, "OK"); }).On<BulkCopyForm>(f => FormDriver.Click(f, "Close"));
            Open();
            Assert.Contains("Error: The spatial context Default has the coordinate system UTM32 on the target and LL84 on the source.", output.ToString());
            Assert.Equal(0, firstCount);
            Assert.Equal(string.Format(LocalizedStrings.GetString("BulkCopyForm.CopyCompleteMessge"), 30), result);
            Assert.Equal(30, Count("utm.sdf", "Cadastre:Parcel"));
        }

        [Fact]
        public void Copy_CancelStopsWithTheCountSoFarAndCloseWaits()
        {
            // 3000 features keep the copy running long enough for Cancel to land partway through.
            StringBuilder big = new StringBuilder("<FeatureStore><Schema Name=\"S\"><Class Name=\"C\"><Data Name=\"N\" Type=\"Int32\" /></Class></Schema><Version Name=\"Root\">");
            for (int i = 0; i < 3000; i++)
            {
                big.Append("<Feature Class=\"S:C\"><Value Name=\"N\">" + i + "</Value></Feature>");
            }
            File.WriteAllText(Path.Combine(folder, "big.sdf"), big.Append("</Version></FeatureStore>").ToString());
            Connect("Big", "OSGeo.SDF", "big.sdf");
            Connect("Target", "OSGeo.SDF", "target.sdf");
            BulkCopyForm form = null;
            bool stayedOpen = false;
            string result = null;
            driver.On<BulkCopyForm>(f =>
            {
                form = f;
                Choose(f, "sourceConnectionName", "Big");
                Choose(f, "targetConnectionName", "Target");
                Source(f, "S").Checked = true;
                FormDriver.Click(f, "Copy");
            });
            // When waits until the progress label reads Progress.Copying, so Close and Cancel are
            // tried only once copying has begun.
            Copy().When<BulkCopyProgressDialog>(d => Text(d) == LocalizedStrings.GetString("Progress.Copying"), d =>
            {
                form.Close();
                // Closing the form during a copy is expected to leave it shown.
                stayedOpen = form.Visible;
                FormDriver.Click(d, "Cancel");
            }).On<BulkCopyResultInfoDialog>(d => { result = Text(d); FormDriver.Click(d, "OK"); }).On<BulkCopyForm>(f => FormDriver.Click(f, "Close"));
            Open();
            int copied = Count("target.sdf", "S:C");
            Assert.True(stayedOpen);
            // A cancelled copy keeps some rows but not all, and the result dialog reports exactly
            // how many were written.
            Assert.InRange(copied, 1, 2999);
            Assert.Equal(string.Format(LocalizedStrings.GetString("BulkCopyForm.CopyCompleteMessge"), copied), result);
        }

        [Fact]
        public void SaveAndLoadMapping_RestoresTreesAndOptionsAndRefusesAReadOnlyFile()
        {
            Connect("Parcels", "OSGeo.SDF", "parcels.sdf");
            Connect("Target", "OSGeo.SDF", "target.sdf");
            string mapping = Path.Combine(folder, "mapping.xml");
            string saved = null;
            CheckBoxTreeNode.CheckState loadedState = CheckBoxTreeNode.CheckState.Unchecked;
            string loadedName = null;
            bool loadedOption = false;
            driver.On<BulkCopyForm>(f =>
            {
                Choose(f, "sourceConnectionName", "Parcels");
                Choose(f, "targetConnectionName", "Target");
                Source(f, "Cadastre", "Parcel").Checked = true;
                Rename(f, "Lots", "Cadastre", "Parcel");
                FormDriver.Get<CheckBox>(f, "IgnoreInsertErrors").Checked = true;
                // The File step types the path into the save dialog and clicks Save.
                FormDriver.Click(f, "Save mapping...");
            }).File(mapping, "Save").On<BulkCopyForm>(f =>
            {
                saved = File.ReadAllText(mapping);
                // Unticks the schema and the option before loading, so the values read after
                // loading can only come from the file.
                Source(f, "Cadastre").Checked = false;
                FormDriver.Get<CheckBox>(f, "IgnoreInsertErrors").Checked = false;
                FormDriver.Click(f, "Load mapping...");
            }).File(mapping, "Open").On<BulkCopyForm>(f =>
            {
                loadedState = Source(f, "Cadastre", "Parcel").State;
                loadedName = Node(f, "targetTreeView", "Cadastre", "Parcel").Text;
                loadedOption = FormDriver.Get<CheckBox>(f, "IgnoreInsertErrors").Checked;
                // With the file read-only, the second save is refused; the two answers close the
                // message boxes shown, and the file stays as first saved.
                File.SetAttributes(mapping, FileAttributes.ReadOnly);
                Source(f, "Cadastre").Checked = true;
                FormDriver.Click(f, "Save mapping...");
            }).File(mapping, "Save").Answer("OK").Answer("OK").On<BulkCopyForm>(f => FormDriver.Click(f, "Close"));
            Open();
            // The mapping stores the renamed target as Target="Lots" and the ticked
            // IgnoreInsertErrors as Options="1".
            Assert.Contains("Target=\"Lots\"", saved);
            Assert.Contains("Options=\"1\"", saved);
            Assert.Equal(CheckBoxTreeNode.CheckState.Checked, loadedState);
            Assert.Equal("Lots", loadedName);
            Assert.True(loadedOption);
            Assert.Equal(saved, File.ReadAllText(mapping));
        }

        [Fact]
        public void AddProperty_FromTheTargetTreeMenuCopiesASourcePropertyUnderANewName()
        {
            Connect("Parcels", "OSGeo.SDF", "parcels.sdf");
            Connect("Target", "OSGeo.SDF", "target.sdf");
            driver.On<BulkCopyForm>(f =>
            {
                Choose(f, "sourceConnectionName", "Parcels");
                Choose(f, "targetConnectionName", "Target");
                Source(f, "Cadastre", "Parcel").Checked = true;
                TreeView target = FormDriver.Get<TreeView>(f, "targetTreeView");
                target.SelectedNode = Node(f, "targetTreeView", "Cadastre", "Parcel", "Owner");
                // With Owner selected, the first context menu item adds a property. After the copy
                // it is expected as NewProperty with Length 40, holding Owner's values.
                target.ContextMenuStrip.Items[0].PerformClick();
                FormDriver.Click(f, "Copy");
            });
            Copy().On<BulkCopyResultInfoDialog>(d => FormDriver.Click(d, "OK")).On<BulkCopyForm>(f => FormDriver.Click(f, "Close"));
            Open();
            XElement parcel = Store("target.sdf").Descendants("FeatureClass").Single();
            Assert.Contains(parcel.Elements("Data"), p => (string)p.Attribute("Name") == "NewProperty" && (string)p.Attribute("Length") == "40");
            XElement feature = Store("target.sdf").Descendants("Feature").First();
            Assert.Equal(feature.Elements().Single(v => (string)v.Attribute("Name") == "Owner").Value,
                feature.Elements().Single(v => (string)v.Attribute("Name") == "NewProperty").Value);
        }

        [Fact]
        public void HelpAndClose_HelpButtonAndF1AskTheHostForTheTopicAndCloseEndsTheCommand()
        {
            Connect("Parcels", "OSGeo.SDF", "parcels.sdf");
            driver.On<BulkCopyForm>(f =>
            {
                FormDriver.Click(f, "Help");
                // 0x100 is WM_KEYDOWN; passing F1 through PreProcessMessage acts as a key press on
                // the form.
                Message f1 = Message.Create(f.Handle, 0x100, (IntPtr)Keys.F1, IntPtr.Zero);
                f.PreProcessMessage(ref f1);
                FormDriver.Click(f, "Close");
            });
            Open();
            // Split yields one more piece than there are matches, so this counts the help
            // requests: one from the button and one from F1.
            Assert.Equal(2, output.ToString().Split(new[] { "Help:  bulk_copy_dialog_box" }, StringSplitOptions.None).Length - 1);
        }
    }
}
