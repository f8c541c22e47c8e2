using System;
using System.Collections;
using System.Collections.Generic;

using Autodesk.AutoCAD.ApplicationServices;
using OSGeo.FDO.Commands;
using OSGeo.FDO.Commands.Schema;
using OSGeo.FDO.Connections;
using OSGeo.FDO.Schema;

namespace Autodesk.Gis.Map.UI.DataExtension
{
    /// <summary>
    /// Changes to the extensions of the active drawing's feature sources, and what the dialogs read
    /// from the feature sources.
    /// </summary>
    public static class DataExtensionApi
    {
        internal static Document ActiveDocument
        {
            get { return Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument; }
        }

        /// <summary>
        /// The connection of a feature source of the active drawing; null when it is not connected or
        /// not open (offline).
        /// </summary>
        internal static IConnection OpenConnection(string sFeatureSource)
        {
            IConnection connection;
            if (!ActiveDocument.ConnectedFeatureSources.TryGetValue(sFeatureSource, out connection)
                || connection.ConnectionState != ConnectionState.ConnectionState_Open)
                return null;
            return connection;
        }

        public static unsafe void DeleteExtensionJoins(MdfModel.Extension* pExtension, ArrayList joinNames)
        {
            MdfModel.ExtensionData extension = MdfModel.Native.Data(pExtension);
            foreach (string sName in joinNames)
                extension.Joins.Remove(extension.FindJoin(sName));
        }

        /// <summary>
        /// A new extension of a feature class, not yet kept with its feature source. It is named after
        /// the class, with a number where the feature source has that name already.
        /// </summary>
        public static MdfModel.ExtensionData NewExtension(string sFeatureSource, string sSchema, string sFeatureClass)
        {
            string sName = sFeatureClass + "Extension";
            for (int n = 2; ActiveDocument.FindExtension(sFeatureSource, sName) != null; ++n)
                sName = sFeatureClass + "Extension" + n;
            return new MdfModel.ExtensionData(sName, sFeatureSource, sSchema, sFeatureClass);
        }

        /// <summary>
        /// Keeps a new extension with its feature source and makes the layer show it.
        /// </summary>
        public static void AddExtension(MdfModel.ExtensionData extension, string sLayerHandle)
        {
            ActiveDocument.Extensions(extension.FeatureSource).Add(extension);
            ActiveDocument.MapLayers[sLayerHandle].ExtensionName = extension.Name;
        }

        public static void DeleteExtension(string sFeatureSource, string sExtensionName)
        {
            ActiveDocument.DeleteExtension(sFeatureSource, sExtensionName);
        }

        /// <summary>
        /// The names of the data properties of a class of a connected feature source (the columns a
        /// join can match on); empty when the source is offline or has no such class.
        /// </summary>
        public static List<string> DataPropertyNames(string sFeatureSource, string sSchema, string sClass)
        {
            List<string> names = new List<string>();
            IConnection connection = OpenConnection(sFeatureSource);
            if (connection == null)
                return names;
            FeatureSchema schema = ((IDescribeSchema)connection.CreateCommand(CommandType.CommandType_DescribeSchema)).Execute()[sSchema];
            ClassDefinition definition = (schema == null) ? null : schema.Classes[sClass];
            if (definition != null)
                foreach (PropertyDefinition property in definition.Properties)
                    if (property.PropertyType == PropertyType.PropertyType_DataProperty)
                        names.Add(property.Name);
            return names;
        }
    }
}
