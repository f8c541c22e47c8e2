using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using OSGeo.FDO.Connections;

namespace OSGeo.Map.BulkCopyManager
{
    /// <summary>
    /// The form's resources name the assembly of their reader at version 4.0.0.0; the plug-in ships a
    /// later version of it beside itself, which the host is pointed to when it looks for that name.
    /// </summary>
    public class BulkCopyApplication : IExtensionApplication
    {
        public void Initialize()
        {
            AppDomain.CurrentDomain.AssemblyResolve += delegate(object sender, ResolveEventArgs args)
            {
                string name = new AssemblyName(args.Name).Name;
                string path = Path.Combine(Path.GetDirectoryName(typeof(BulkCopyApplication).Assembly.Location), name + ".dll");
                return name == "System.Resources.Extensions" && File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
        }

        public void Terminate()
        {
        }
    }

    public static class BulkCopyCommands
    {
        /// <summary>
        /// Opens the bulk copy dialog over the feature sources connected in the current drawing.
        /// </summary>
        [CommandMethod("BULKCOPY", "BULKCOPY", CommandFlags.Modal)]
        public static void ShowBulkCopyDialog()
        {
            IDictionary<string, IConnection> sources = Application.DocumentManager.MdiActiveDocument.ConnectedFeatureSources;
            using (BulkCopyForm form = new BulkCopyForm())
            {
                form.IntializeConnection(new List<string>(sources.Keys), new List<IConnection>(sources.Values));
                Application.ShowModalDialog(form);
            }
        }
    }
}
