using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using OSGeo.FDO.ClientServices;
using OSGeo.FDO.Commands;
using OSGeo.FDO.Commands.Schema;
using OSGeo.FDO.Connections;
using OSGeo.FDO.Schema;
using Xunit;

namespace Tests.DataExtension
{
    /// <summary>
    /// A new drawing with the feature source "Land" (a store made here: parcels with their owner's id, the
    /// owners as a data table, outlines with a geometry only) connected through the host's FDOCONNECT, and a
    /// layer "Parcels" added through MapAddLayer. Commands read their answers from standard input, as under
    /// CadHost; Dialogs drives the dialogs they open.
    /// </summary>
    public sealed class MapSession : IDisposable
    {
        private readonly string storeFile = Path.Combine(Path.GetTempPath(), "land-" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly TextWriter originalOut = Console.Out;
        private readonly TextReader originalIn = Console.In;
        private StringWriter output = new StringWriter();

        public MapSession()
        {
            IConnection store = FeatureAccessManager.CreateConnection("OSGeo.SDF");
            store.ConnectionString = "File=" + storeFile;
            store.Open();
            FeatureSchema schema = new FeatureSchema("Cadastre", "");
            schema.Classes.Add(Class(new FeatureClass("Parcels", ""), "ParcelId", "OwnerId"));
            schema.Classes.Add(Class(new FeatureClass("Outlines", "")));
            schema.Classes.Add(Class(new Class("Owners", ""), "OwnerId", "Name"));
            IApplySchema apply = (IApplySchema)store.CreateCommand(CommandType.CommandType_ApplySchema);
            apply.FeatureSchema = schema;
            apply.Execute();
            store.Close();

            Document = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.New();
            Console.SetOut(output);
            Run(FeatureSourceCommands.Connect, "Land", "OSGeo.SDF", "File=" + storeFile);
            ParcelsHandle = AddLayer("Parcels");
        }

        private static ClassDefinition Class(ClassDefinition definition, params string[] dataProperties)
        {
            if (definition is FeatureClass)
                definition.Properties.Add(new GeometricPropertyDefinition("Geometry", ""));
            foreach (string name in dataProperties)
                definition.Properties.Add(new DataPropertyDefinition(name, ""));
            return definition;
        }

        public Document Document { get; private set; }
        public string ParcelsHandle { get; private set; }

        public IConnection Land
        {
            get { return Document.ConnectedFeatureSources["Land"]; }
        }

        public string AddLayer(string featureClass)
        {
            Run(MapHostCommands.AddLayer, "Land", "Cadastre", featureClass, "");
            return Document.MapLayers.Values.Last().Handle.ToString();
        }

        public MdfModel.ExtensionData Extension(string name)
        {
            return Document.FindExtension("Land", name);
        }

        /// <summary>Runs a command with its prompt answers; gives what it wrote.</summary>
        public string Run(Action command, params string[] answers)
        {
            output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader(string.Join("\n", answers) + "\n"));
            command();
            return output.ToString();
        }

        public void Dispose()
        {
            Console.SetOut(originalOut);
            Console.SetIn(originalIn);
            File.Delete(storeFile);
        }
    }

    /// <summary>
    /// Drives the modal dialogs a command opens: each action in turn gets the next form shown. A run inside an
    /// action (a dialog that opens another) drives the forms until it ends.
    /// </summary>
    public static class Dialogs
    {
        private static readonly HashSet<Form> seen = new HashSet<Form>();
        private static int depth;

        public static void Run(Action command, params Action<Form>[] actions)
        {
            var queue = new Queue<Action<Form>>(actions);
            var unexpected = new List<string>();
            int level = ++depth;
            try
            {
                using (var timer = new Timer { Interval = 30 })
                {
                    timer.Tick += (sender, e) =>
                    {
                        Form form = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && !seen.Contains(f));
                        if (level != depth || form == null)
                            return;
                        seen.Add(form);
                        if (queue.Count == 0)
                        {
                            unexpected.Add(form.GetType().Name);
                            form.Close();
                            return;
                        }
                        queue.Dequeue()(form);
                    };
                    timer.Start();
                    command();
                }
            }
            finally
            {
                if (--depth == 0)
                    seen.Clear();
            }
            Assert.Empty(unexpected);
            Assert.Empty(queue);
        }

        public static T Find<T>(this Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static void Press(this Form form, string button)
        {
            form.Find<Button>(button).PerformClick();
        }

        /// <summary>Clicks the tool bar item of the manage dialog (a "New" entry when a menu item is named).</summary>
        public static void ClickTool(this Form form, string item, string menuItem = null)
        {
            ToolStripItem tool = form.Find<ToolStrip>("m_toolStrip").Items[item];
            if (menuItem != null)
                tool = ((ToolStripDropDownItem)tool).DropDownItems[menuItem];
            Assert.True(tool.Enabled);
            tool.PerformClick();
        }

        /// <summary>Answers a message box with the button of that text.</summary>
        public static Action<Form> Answer(string buttonText)
        {
            return form => form.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == buttonText).PerformClick();
        }
    }
}
