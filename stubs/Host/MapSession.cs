// Stand-in for the map host's session of a drawing: the layers over feature classes (by handle) and, per
// feature source, the extensions with their joins and calculated properties; the native globals that lead
// from the host's services to the working database; and the host command that adds a layer.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using MdfModel;
using OSGeo.FDO.Commands;
using OSGeo.FDO.Commands.Schema;
using OSGeo.FDO.Connections;
using OSGeo.FDO.Schema;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>A map layer of the drawing: the features of one feature class, or of an extension of it.</summary>
    public sealed class MapLayer : DBObject
    {
        internal MapLayer(string name, string featureSource, string schema, string featureClass)
        {
            Name = name;
            FeatureSource = featureSource;
            Schema = schema;
            FeatureClass = featureClass;
            ExtensionName = "";
        }

        public string Name { get; private set; }
        public string FeatureSource { get; private set; }
        public string Schema { get; private set; }
        public string FeatureClass { get; private set; }
        /// <summary>The extension the layer shows instead of its feature class; "" for none.</summary>
        public string ExtensionName { get; set; }
        /// <summary>Features of the layer edited in the drawing and not yet saved to the feature source.</summary>
        public bool HasOutstandingEdits { get; set; }

        internal override string Describe()
        {
            return Name + " over " + Schema + ":" + FeatureClass + "@" + FeatureSource;
        }
    }

    public sealed partial class Document
    {
        private readonly Dictionary<string, MapLayer> mapLayers = new Dictionary<string, MapLayer>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<ExtensionData>> extensions = new Dictionary<string, List<ExtensionData>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The map layers (objects of the drawing), by handle (hexadecimal, case-insensitive), in the order they were added.</summary>
        public IDictionary<string, MapLayer> MapLayers
        {
            get { return mapLayers; }
        }

        public MapLayer AddMapLayer(string featureSource, string schema, string featureClass, string name)
        {
            MapLayer layer = new MapLayer(name, featureSource, schema, featureClass);
            Database.AddObject(layer);
            mapLayers.Add(layer.Handle.ToString(), layer);
            return layer;
        }

        /// <summary>The extensions defined on the classes of a feature source.</summary>
        public IList<ExtensionData> Extensions(string featureSource)
        {
            List<ExtensionData> list;
            if (!extensions.TryGetValue(featureSource, out list))
            {
                list = new List<ExtensionData>();
                extensions.Add(featureSource, list);
            }
            return list;
        }

        public ExtensionData FindExtension(string featureSource, string name)
        {
            foreach (ExtensionData extension in Extensions(featureSource))
                if (string.Equals(extension.Name, name, StringComparison.OrdinalIgnoreCase))
                    return extension;
            return null;
        }

        /// <summary>Removes an extension; the layers that showed it show their feature class again.</summary>
        public void DeleteExtension(string featureSource, string name)
        {
            ExtensionData extension = FindExtension(featureSource, name);
            if (extension == null)
                return;
            Extensions(featureSource).Remove(extension);
            foreach (MapLayer layer in mapLayers.Values)
                if (string.Equals(layer.FeatureSource, featureSource, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(layer.ExtensionName, name, StringComparison.OrdinalIgnoreCase))
                    layer.ExtensionName = "";
        }
    }

    /// <summary>The host's own map commands.</summary>
    public static class MapHostCommands
    {
        /// <summary>Adds a layer over a feature class of a connected feature source and prints its handle.</summary>
        [CommandMethod("MapHost", "MapAddLayer", CommandFlags.Modal)]
        public static void AddLayer()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            string[] answers = new string[4];
            string[] prompts = { "\nFeature source name: ", "\nSchema name: ", "\nFeature class name: ", "\nLayer name: " };
            for (int i = 0; i < answers.Length; i++)
            {
                PromptResult result = doc.Editor.GetString(prompts[i]);
                if (result.Status != PromptStatus.OK)
                    return;
                answers[i] = result.StringResult;
            }
            IConnection connection;
            if (!doc.ConnectedFeatureSources.TryGetValue(answers[0], out connection))
            {
                doc.Editor.WriteMessage("\nFeature source \"" + answers[0] + "\" is not connected.");
                return;
            }
            FeatureSchema schema = ((IDescribeSchema)connection.CreateCommand(CommandType.CommandType_DescribeSchema)).Execute()[answers[1]];
            ClassDefinition definition = (schema == null) ? null : schema.Classes[answers[2]];
            if (definition == null || definition.ClassType != ClassType.ClassType_FeatureClass)
            {
                doc.Editor.WriteMessage("\n" + answers[1] + ":" + answers[2] + " is not a feature class of " + answers[0] + ".");
                return;
            }
            if (answers[3].Length == 0)
                answers[3] = answers[2];
            MapLayer layer = doc.AddMapLayer(answers[0], answers[1], answers[2], answers[3]);
            doc.Editor.WriteMessage("\nLayer \"" + layer.Name + "\" over " + answers[1] + ":" + answers[2] + "@" + answers[0] + ", handle " + layer.Handle + ".");
        }
    }
}

/// <summary>Native database of a drawing (pointer to its Document).</summary>
public struct AcDbDatabase
{
    public static unsafe Document DocumentOf(AcDbDatabase* database)
    {
        return (Document)Native.Target(database);
    }
}

/// <summary>Native host application services: the working database sits at byte offset 8.</summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, Size = 24)]
public struct AcDbHostApplicationServices
{
    [System.Runtime.InteropServices.FieldOffset(8)]
    internal IntPtr workingDatabase;

    /// <summary>The host's help file, as a Windows path.</summary>
    public static string HelpFile
    {
        get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "acad.chm").Replace('/', '\\'); }
    }
}

public static unsafe class Module1
{
    private static AcDbHostApplicationServices* services;

    /// <summary>The host's services, their working database being the active drawing's.</summary>
    public static AcDbHostApplicationServices* acdbHostApplicationServices()
    {
        if (services == null)
            services = (AcDbHostApplicationServices*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(AcDbHostApplicationServices));
        services->workingDatabase = (IntPtr)Native.Pointer<AcDbDatabase>(Application.DocumentManager.MdiActiveDocument);
        return services;
    }
}
