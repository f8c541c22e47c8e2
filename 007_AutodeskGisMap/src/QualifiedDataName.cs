using System;

namespace Autodesk.Gis.Map
{
	/// <summary>
	/// Base of the data names: every name is qualified by its feature source and, below the source,
	/// by a schema (empty when the name is the source itself). Subclasses add the rest of the path.
	/// </summary>
	public abstract class QualifiedDataName
	{
		public enum Type
		{
			keUnknown,
			keDataTable,
			keFeatureClass,
			keExtension,
			keLayer,
			keFeatureClassProperty,
			keExtensionProperty
		};

		protected QualifiedDataName(string sFeatureSource, string sSchema)
		{
			m_sFeatureSource = sFeatureSource;
			m_sSchema = (sSchema == null) ? String.Empty : sSchema;
		}

		/// <summary>
		/// A name that does not say what it is stays keUnknown (a source, a schema or a heading).
		/// </summary>
		public virtual QualifiedDataName.Type DataNameType { get { return QualifiedDataName.Type.keUnknown; } }
		public string FeatureSource { get { return m_sFeatureSource; } }
		public string Schema { get { return m_sSchema; } }

		/// <summary>
		/// "Schema@Source", or the source alone when there is no schema.
		/// </summary>
		public override string ToString()
		{
			return (m_sSchema.Length == 0) ? m_sFeatureSource : String.Format("{0}@{1}", m_sSchema, m_sFeatureSource);
		}
		private string m_sFeatureSource;
		private string m_sSchema;
	};
}
