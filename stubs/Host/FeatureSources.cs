// Stand-in for the map host's session of a drawing: the feature sources (FDO connections) connected in it,
// and the host command FDOCONNECT that connects one (prompts: name, provider, connection string).
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using OSGeo.FDO.ClientServices;
using OSGeo.FDO.Connections;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed partial class Document
    {
        private readonly Dictionary<string, IConnection> connectedFeatureSources =
            new Dictionary<string, IConnection>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The feature sources connected in this drawing, by name, in the order they were connected.</summary>
        public IDictionary<string, IConnection> ConnectedFeatureSources
        {
            get { return connectedFeatureSources; }
        }
    }

    public static class FeatureSourceCommands
    {
        /// <summary>Connects a feature source to the current drawing: its name, provider and connection string.</summary>
        [CommandMethod("HOST", "FDOCONNECT", CommandFlags.Modal)]
        public static void Connect()
        {
            Document document = Application.DocumentManager.MdiActiveDocument;
            Editor editor = document.Editor;
            PromptResult name = editor.GetString("\nFeature source name: ");
            if (name.Status != PromptStatus.OK || name.StringResult.Length == 0)
                return;
            PromptResult provider = editor.GetString("\nProvider (" + string.Join(", ", FeatureAccessManager.ProviderNames) + "): ");
            if (provider.Status != PromptStatus.OK)
                return;
            PromptResult connectionString = editor.GetString("\nConnection string (File=...): ");
            if (connectionString.Status != PromptStatus.OK)
                return;
            IConnection connection = FeatureAccessManager.CreateConnection(provider.StringResult);
            connection.ConnectionString = connectionString.StringResult;
            connection.Open();
            document.ConnectedFeatureSources[name.StringResult] = connection;
            editor.WriteMessage("\nConnected {0} ({1}, {2}).", name.StringResult, connection.ConnectionInfo.ProviderName, connection.ConnectionString);
        }
    }
}
