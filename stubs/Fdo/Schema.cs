// Stand-in for the FDO data-access platform (OSGeo.FDO.*): feature schemas, classes and properties.
using System.Collections.ObjectModel;

namespace OSGeo.FDO.Schema
{
    public enum ClassType
    {
        ClassType_Class,
        ClassType_FeatureClass
    }

    public enum PropertyType
    {
        PropertyType_DataProperty,
        PropertyType_GeometricProperty
    }

    public enum DataType
    {
        DataType_Boolean,
        DataType_Byte,
        DataType_DateTime,
        DataType_Decimal,
        DataType_Double,
        DataType_Int16,
        DataType_Int32,
        DataType_Int64,
        DataType_Single,
        DataType_String
    }

    public abstract class SchemaElement
    {
        protected SchemaElement(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>Elements in order, also found by name (case-sensitive); a missing name gives null.</summary>
    public class SchemaElementCollection<T> : Collection<T> where T : SchemaElement
    {
        public T this[string name]
        {
            get
            {
                foreach (T item in this)
                {
                    if (item.Name == name)
                    {
                        return item;
                    }
                }
                return null;
            }
        }
    }

    public class FeatureSchemaCollection : SchemaElementCollection<FeatureSchema>
    {
    }

    public class ClassCollection : SchemaElementCollection<ClassDefinition>
    {
    }

    public class PropertyDefinitionCollection : SchemaElementCollection<PropertyDefinition>
    {
    }

    public class FeatureSchema : SchemaElement
    {
        private readonly ClassCollection classes = new ClassCollection();

        public FeatureSchema(string name, string description)
            : base(name, description)
        {
        }

        public ClassCollection Classes
        {
            get { return classes; }
        }
    }

    public abstract class ClassDefinition : SchemaElement
    {
        private readonly PropertyDefinitionCollection properties = new PropertyDefinitionCollection();

        protected ClassDefinition(string name, string description)
            : base(name, description)
        {
        }

        public abstract ClassType ClassType { get; }

        public PropertyDefinitionCollection Properties
        {
            get { return properties; }
        }
    }

    /// <summary>A class without geometry (a data table).</summary>
    public class Class : ClassDefinition
    {
        public Class(string name, string description)
            : base(name, description)
        {
        }

        public override ClassType ClassType
        {
            get { return ClassType.ClassType_Class; }
        }
    }

    public class FeatureClass : ClassDefinition
    {
        public FeatureClass(string name, string description)
            : base(name, description)
        {
        }

        public override ClassType ClassType
        {
            get { return ClassType.ClassType_FeatureClass; }
        }

        /// <summary>The main geometry, one of Properties (or null).</summary>
        public GeometricPropertyDefinition GeometryProperty { get; set; }
    }

    public abstract class PropertyDefinition : SchemaElement
    {
        protected PropertyDefinition(string name, string description)
            : base(name, description)
        {
        }

        public abstract PropertyType PropertyType { get; }
    }

    public class DataPropertyDefinition : PropertyDefinition
    {
        public DataPropertyDefinition(string name, string description)
            : base(name, description)
        {
            DataType = DataType.DataType_String;
            Nullable = true;
        }

        public override PropertyType PropertyType
        {
            get { return PropertyType.PropertyType_DataProperty; }
        }

        public DataType DataType { get; set; }
        /// <summary>The longest string value allowed; 0 means no limit.</summary>
        public int Length { get; set; }
        public bool Nullable { get; set; }
    }

    /// <summary>A geometry, held as WKT text, in the named spatial context.</summary>
    public class GeometricPropertyDefinition : PropertyDefinition
    {
        public GeometricPropertyDefinition(string name, string description)
            : base(name, description)
        {
        }

        public override PropertyType PropertyType
        {
            get { return PropertyType.PropertyType_GeometricProperty; }
        }

        public string SpatialContextAssociation { get; set; }
    }
}
