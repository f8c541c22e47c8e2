using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using OSGeo.FDO.Commands;
using OSGeo.FDO.Commands.Schema;
using OSGeo.FDO.Connections;
using OSGeo.FDO.Schema;

namespace Autodesk.Gis.Map.UI
{
	public partial class DataNameComboBoxTree
	{
		/// <summary>
		/// Adds the feature sources connected in the database, each with its schemas and, as the style
		/// bits ask, its feature classes with their extensions and its data tables. Source and schema
		/// nodes are always made, since they lead to the rest; when classes or tables are asked for, a
		/// schema or source left without any is taken out again. A data table is a class with at least
		/// one data property (a table of values that can be joined on): every such class that is not
		/// listed as a feature class. The feature store has no named views. NodeInserted sees each node
		/// after it is added, and the children of a node it rejects are not added.
		/// </summary>
		protected unsafe void AddFeatureSources(TreeNodeCollection nodes, AcDbDatabase* db, int styleBits)
		{
			DataNameOptions options = (DataNameOptions)styleBits;
			bool bClasses = (options & DataNameOptions.keFeatureClasses) != 0;
			bool bTables = (options & DataNameOptions.keDataTables) != 0;
			bool bPrune = (options & (DataNameOptions.keFeatureClasses | DataNameOptions.keDataTables | DataNameOptions.keNamedViews)) != 0;
			Document doc = AcDbDatabase.DocumentOf(db);
			if (doc == null) return;

			foreach (KeyValuePair<string, IConnection> source in doc.ConnectedFeatureSources)
			{
				FeatureSourceNode oFeatureSource = AddFeatureSource(nodes, source.Key);
				DataNode newNode = oFeatureSource;
				if (!NodeInserted(ref newNode)) continue;
				if (source.Value.ConnectionState != ConnectionState.ConnectionState_Open) continue;

				IDescribeSchema describe = (IDescribeSchema)source.Value.CreateCommand(CommandType.CommandType_DescribeSchema);
				foreach (FeatureSchema schema in describe.Execute())
				{
					SchemaNode oSchema = oFeatureSource.AddSchema(schema.Name);
					newNode = oSchema;
					if (!NodeInserted(ref newNode)) continue;
					foreach (ClassDefinition definition in schema.Classes)
					{
						if (bClasses && definition.ClassType == ClassType.ClassType_FeatureClass)
						{
							FeatureClassNode oClass = oSchema.AddFeatureClass(definition.Name);
							newNode = oClass;
							if (!NodeInserted(ref newNode)) continue;
							if ((options & DataNameOptions.keExtensions) == 0) continue;
							foreach (MdfModel.ExtensionData extension in doc.Extensions(source.Key))
							{
								if (extension.Schema != schema.Name || extension.FeatureClass != definition.Name) continue;
								newNode = oClass.AddExtension(extension.Name);
								NodeInserted(ref newNode);
							}
						}
						else if (bTables && IsDataTable(definition))
						{
							newNode = oSchema.AddDataTable(definition.Name);
							NodeInserted(ref newNode);
						}
					}
					if (bPrune && oSchema.Node.Nodes.Count == 0) oSchema.Node.Remove();
				}
				if (bPrune && oFeatureSource.Node.Nodes.Count == 0) oFeatureSource.Node.Remove();
			}
		}

		private static bool IsDataTable(ClassDefinition definition)
		{
			foreach (PropertyDefinition property in definition.Properties)
				if (property.PropertyType == PropertyType.PropertyType_DataProperty) return true;
			return false;
		}

		/// <summary>
		/// Adds the map layers of the database, each under its visible name with the data name of its
		/// feature class.
		/// </summary>
		protected unsafe void AddLayers(TreeNodeCollection nodes, AcDbDatabase* db, int styleBits)
		{
			Document doc = AcDbDatabase.DocumentOf(db);
			if (doc == null) return;
			foreach (MapLayer layer in doc.MapLayers.Values)
			{
				DataNode newNode = new LayerNode(new LayerDataName(layer.FeatureSource, layer.Schema, layer.FeatureClass, layer.Name), layer.Name);
				nodes.Add(newNode.Node);
				NodeInserted(ref newNode);
			}
		}

		/// <summary>
		/// The nodes under which FindDataName looks for a name's feature source: the roots here.
		/// </summary>
		protected virtual TreeNodeCollection DataNameRoots(QualifiedDataName o)
		{
			return Nodes;
		}
	};

	public partial class DataLayerComboBoxTree
	{
		/// <summary>
		/// The feature sources sit under the headings: data tables under the data tables heading,
		/// classes and extensions under the classes heading (found by their images).
		/// </summary>
		protected override TreeNodeCollection DataNameRoots(QualifiedDataName o)
		{
			int nHeadingImage = (o.DataNameType == QualifiedDataName.Type.keDataTable) ? 6 : 4;
			foreach (TreeNode heading in Nodes)
				if (heading.Tag is LabelNode && heading.ImageIndex == nHeadingImage) return heading.Nodes;
			return Nodes;
		}
	};
}
