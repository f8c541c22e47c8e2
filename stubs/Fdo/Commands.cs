// Stand-in for the FDO data-access platform (OSGeo.FDO.*): the commands a connection creates.
using System.Collections.ObjectModel;
using OSGeo.FDO.Schema;

namespace OSGeo.FDO.Commands
{
    public enum CommandType
    {
        CommandType_Select,
        CommandType_Insert,
        CommandType_DescribeSchema,
        CommandType_ApplySchema,
        CommandType_GetSpatialContexts,
        CommandType_CreateSpatialContext,
        CommandType_GetLongTransactions,
        CommandType_ActivateLongTransaction
    }

    public interface ICommand
    {
    }

    /// <summary>A property's value for an insert: null, a number, text, a date, or WKT text for a geometry.</summary>
    public class PropertyValue
    {
        public PropertyValue(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class PropertyValueCollection : Collection<PropertyValue>
    {
    }
}

namespace OSGeo.FDO.Commands.Feature
{
    /// <summary>Reads the features of one class, one at a time.</summary>
    public interface IFeatureReader
    {
        bool ReadNext();
        /// <summary>The value as invariant text (WKT for a geometry); null for a null value.</summary>
        string GetString(string propertyName);
        void Close();
    }

    /// <summary>Selects every feature of FeatureClassName ("Class" or "Schema:Class").</summary>
    public interface ISelect : ICommand
    {
        string FeatureClassName { get; set; }
        IFeatureReader Execute();
    }

    /// <summary>Adds one feature of FeatureClassName with PropertyValues, checked against the class.</summary>
    public interface IInsert : ICommand
    {
        string FeatureClassName { get; set; }
        PropertyValueCollection PropertyValues { get; }
        void Execute();
    }
}

namespace OSGeo.FDO.Commands.Schema
{
    public interface IDescribeSchema : ICommand
    {
        FeatureSchemaCollection Execute();
    }

    /// <summary>Adds the schema, or the classes and properties that the stored schema of that name lacks.</summary>
    public interface IApplySchema : ICommand
    {
        FeatureSchema FeatureSchema { get; set; }
        void Execute();
    }
}

namespace OSGeo.FDO.Commands.SpatialContext
{
    public interface ISpatialContextReader
    {
        bool ReadNext();
        string GetName();
        string GetCoordinateSystem();
        void Close();
    }

    public interface IGetSpatialContexts : ICommand
    {
        ISpatialContextReader Execute();
    }

    public interface ICreateSpatialContext : ICommand
    {
        string Name { get; set; }
        string CoordinateSystem { get; set; }
        void Execute();
    }
}

namespace OSGeo.FDO.Commands.LongTransaction
{
    public interface ILongTransactionReader
    {
        bool ReadNext();
        string GetName();
        void Close();
    }

    public interface IGetLongTransactions : ICommand
    {
        ILongTransactionReader Execute();
    }

    /// <summary>Makes the named version the one that selects and inserts of the connection use.</summary>
    public interface IActivateLongTransaction : ICommand
    {
        string Name { get; set; }
        void Execute();
    }
}
