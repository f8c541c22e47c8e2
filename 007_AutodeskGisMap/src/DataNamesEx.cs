/*
 * Names that point at one data item inside a feature source and schema. Each subclass adds its own
 * parts, such as a table, class, extension, layer or property, and reports its kind through
 * DataNameType. The tree control turns these names into tree nodes and back by matching each part
 * against node text, one level at a time. The parts added here are set only in the constructor and
 * read only through getters.
 */
using System;

namespace Autodesk.Gis.Map
{
	public class DataTableDataName : QualifiedDataName
	{
		public DataTableDataName(string sFeatureSource, string sSchema, string sDataTable)
			: base(sFeatureSource, sSchema)
		{
			m_sDataTable = sDataTable;
		}
		public override QualifiedDataName.Type DataNameType { get { return QualifiedDataName.Type.keDataTable; } }
		public string DataTable { get { return m_sDataTable; } }
		public override string ToString()
		{
			// The format is schema, table, then source. For example, source "FS", schema "S" and
			// table "Roads" give "S:Roads@FS". FeatureClassDataName inherits this same format.
			return String.Format("{0}:{1}@{2}", Schema, m_sDataTable, FeatureSource);
		}
		private string m_sDataTable;
	};

	/// <summary>
	/// The feature class name is stored in the inherited DataTable slot, so code that reads a class
	/// name from this type uses DataTable. Only DataNameType differs from the parent.
	/// </summary>
	public class FeatureClassDataName : DataTableDataName
	{
		public FeatureClassDataName(string sFeatureSource, string sSchema, string sFeatureClass)
			: base(sFeatureSource, sSchema, sFeatureClass)
		{
		}
		public override QualifiedDataName.Type DataNameType { get { return QualifiedDataName.Type.keFeatureClass; } }
	};

	public class ExtensionDataName : QualifiedDataName
	{
		public ExtensionDataName(string sFeatureSource, string sSchema, string sFeatureClass, string sExtension)
			: base(sFeatureSource, sSchema)
		{
			m_sFeatureClass = sFeatureClass;
			m_sExtension = sExtension;
		}
		public override QualifiedDataName.Type DataNameType { get { return QualifiedDataName.Type.keExtension; } }
		public string FeatureClass { get { return m_sFeatureClass; } }
		public string Extension { get { return m_sExtension; } }
		private string m_sFeatureClass;
		private string m_sExtension;
	};

	public class LayerDataName : QualifiedDataName
	{
		public LayerDataName(string sFeatureSource, string sSchema, string sFeatureClass, string sLayer)
			: base(sFeatureSource, sSchema)
		{
			m_sFeatureClass = sFeatureClass;
			m_sLayer = sLayer;
		}
		public override QualifiedDataName.Type DataNameType { get { return QualifiedDataName.Type.keLayer; } }
		public string FeatureClass { get { return m_sFeatureClass; } }
		public string Layer { get { return m_sLayer; } }
		public override string ToString()
		{
			// Only the layer name is returned; the feature source, schema and class are left out
			// of the text.
			return m_sLayer;
		}
		private string m_sFeatureClass;
		private string m_sLayer;
	};

	public class FeatureClassPropertyDataName : QualifiedDataName
	{
		public FeatureClassPropertyDataName(string sFeatureSource, string sSchema, string sFeatureClass, string sPropertyName)
			: base(sFeatureSource, sSchema)
		{
			m_sFeatureClass = sFeatureClass;
			m_sPropertyName = sPropertyName;
		}
		public override QualifiedDataName.Type DataNameType { get { return QualifiedDataName.Type.keFeatureClassProperty; } }
		public string FeatureClass { get { return m_sFeatureClass; } }
		public string PropertyName { get { return m_sPropertyName; } }
		private string m_sFeatureClass;
		private string m_sPropertyName;
	};

	public class ExtensionPropertyDataName : QualifiedDataName
	{
		public ExtensionPropertyDataName(string sFeatureSource, string sSchema, string sFeatureClass, string sExtension, string sPropertyName)
			: base(sFeatureSource, sSchema)
		{
			m_sFeatureClass = sFeatureClass;
			m_sExtension = sExtension;
			m_sPropertyName = sPropertyName;
		}
		public override QualifiedDataName.Type DataNameType { get { return QualifiedDataName.Type.keExtensionProperty; } }
		public string FeatureClass { get { return m_sFeatureClass; } }
		public string Extension { get { return m_sExtension; } }
		public string PropertyName { get { return m_sPropertyName; } }
		private string m_sFeatureClass;
		private string m_sExtension;
		private string m_sPropertyName;
	};

	/// <summary>
	/// There is no DataNameType override, so the kind is whatever the base class returns. The tree
	/// builds this name for label, feature source and schema nodes, and an empty schema stands for
	/// the feature source itself.
	/// </summary>
	public class UnknownDataName : QualifiedDataName
	{
		public UnknownDataName(string sFeatureSource, string sSchema)
			: base(sFeatureSource, sSchema)
		{
		}
	};
}
