/*
 * The BULKCOPY command takes the active drawing's connected feature sources and shows the bulk
 * copy dialog modally over them.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using OSGeo.FDO.Connections;

namespace OSGeo.Map.BulkCopyManager
{
    public static class BulkCopyCommands
    {
        /// <summary>
        /// Opens the bulk copy dialog over the feature sources connected in the current drawing.
        /// </summary>
        [CommandMethod("BULKCOPY", "BULKCOPY", CommandFlags.Modal)]
        public static void ShowBulkCopyDialog()
        {
            IDictionary<string, IConnection> sources = Application.DocumentManager.MdiActiveDocument.ConnectedFeatureSources;
            // The using block disposes the form once the modal dialog returns.
            using (BulkCopyForm form = new BulkCopyForm())
            {
                // Names and connections go in as two separate lists, one from the dictionary's
                // keys and one from its values.
                form.IntializeConnection(new List<string>(sources.Keys), new List<IConnection>(sources.Values));
                Application.ShowModalDialog(form);
            }
        }
    }
}
