// Stand-in for the FDO data-access platform (OSGeo.FDO.*): the feature store behind every connection. A store
// is one XML file (the "File=" of the connection string) holding spatial contexts, feature schemas and, per
// version, the features. Opening a file that does not exist gives an empty store; the file is written at the
// first change. The providers differ only in their capabilities (see Providers).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using OSGeo.FDO.Commands;
using OSGeo.FDO.Commands.Feature;
using OSGeo.FDO.Commands.LongTransaction;
using OSGeo.FDO.Commands.Schema;
using OSGeo.FDO.Commands.SpatialContext;
using OSGeo.FDO.Common;
using OSGeo.FDO.Connections;
using OSGeo.FDO.Connections.Capabilities;
using OSGeo.FDO.Schema;

namespace OSGeo.FDO.Runtime
{
    /// <summary>What a provider can do: its name, commands, long transactions and schema rules.</summary>
    internal sealed class Provider : IConnectionInfo, IConnectionCapabilities, ISchemaCapabilities, ICommandCapabilities
    {
        private readonly bool longTransactions;

        private Provider(string name, bool longTransactions, bool multipleSchemas, string reserved, params CommandType[] commands)
        {
            ProviderName = name;
            this.longTransactions = longTransactions;
            SupportsMultipleSchemas = multipleSchemas;
            ReservedCharactersForName = reserved;
            Commands = commands.Select(c => (int)c).ToArray();
        }

        private static readonly CommandType[] ReadCommands =
        {
            CommandType.CommandType_Select, CommandType.CommandType_DescribeSchema, CommandType.CommandType_GetSpatialContexts
        };

        private static readonly CommandType[] WriteCommands = ReadCommands.Concat(new[]
        {
            CommandType.CommandType_Insert, CommandType.CommandType_ApplySchema, CommandType.CommandType_CreateSpatialContext
        }).ToArray();

        /// <summary>
        /// The providers are a fixed list of four built here, and each keeps its data in the same
        /// XML store; the real SDF, SHP and WMS providers use an SDF file, shapefiles and a web map
        /// service, and the real FeatureAccessManager finds its providers in a registry.
        /// </summary>
        public static readonly Provider[] Providers =
        {
            new Provider("OSGeo.SDF", false, false, ":.", WriteCommands),
            new Provider("OSGeo.SHP", false, false, ":.", WriteCommands),
            new Provider("OSGeo.Versioned", true, true, ":.", WriteCommands.Concat(new[]
            {
                CommandType.CommandType_GetLongTransactions, CommandType.CommandType_ActivateLongTransaction
            }).ToArray()),
            new Provider("OSGeo.WMS", false, true, "", ReadCommands)
        };

        public string ProviderName { get; private set; }
        public bool SupportsMultipleSchemas { get; private set; }
        public string ReservedCharactersForName { get; private set; }
        public int[] Commands { get; private set; }

        public bool SupportsLongTransactions()
        {
            return longTransactions;
        }
    }

    /// <summary>One feature: its class ("Schema:Class") and its non-null values as invariant text.</summary>
    internal sealed class StoredFeature
    {
        public string ClassName;
        public Dictionary<string, string> Values = new Dictionary<string, string>();
    }

    internal sealed class FileConnection : IConnection, ITransaction
    {
        public const string RootVersion = "Root";
        private readonly Provider provider;
        private readonly List<XElement> schemas = new List<XElement>();
        private readonly List<string[]> spatialContexts = new List<string[]>();
        private readonly Dictionary<string, List<StoredFeature>> versions = new Dictionary<string, List<StoredFeature>>();
        private string fileName;
        private bool inTransaction;

        public FileConnection(Provider provider)
        {
            this.provider = provider;
            ConnectionString = "";
        }

        public string ConnectionString { get; set; }
        public ConnectionState ConnectionState { get; private set; }
        public string ActiveVersion { get; set; }
        public IConnectionInfo ConnectionInfo { get { return provider; } }
        public IConnectionCapabilities ConnectionCapabilities { get { return provider; } }
        public ISchemaCapabilities SchemaCapabilities { get { return provider; } }
        public ICommandCapabilities CommandCapabilities { get { return provider; } }

        /// <summary>
        /// Every provider here takes its data from the File parameter, and any other parameter of
        /// the connection string is ignored. The real WMS provider connects to a server rather than
        /// to a file.
        /// </summary>
        public ConnectionState Open()
        {
            fileName = null;
            foreach (string part in ConnectionString.Split(';'))
            {
                int equals = part.IndexOf('=');
                if (equals > 0 && part.Substring(0, equals).Trim().Equals("File", StringComparison.OrdinalIgnoreCase))
                {
                    fileName = Path.GetFullPath(part.Substring(equals + 1).Trim());
                }
            }
            if (fileName == null)
            {
                throw new FdoException("The connection string names no File: " + ConnectionString);
            }
            Load();
            ConnectionState = ConnectionState.ConnectionState_Open;
            return ConnectionState;
        }

        public void Close()
        {
            ConnectionState = ConnectionState.ConnectionState_Closed;
            inTransaction = false;
        }

        public ITransaction BeginTransaction()
        {
            CheckOpen();
            inTransaction = true;
            return this;
        }

        public void Commit()
        {
            inTransaction = false;
            Save();
        }

        public void Rollback()
        {
            inTransaction = false;
            Load();
        }

        public ICommand CreateCommand(CommandType commandType)
        {
            CheckOpen();
            if (!provider.Commands.Contains((int)commandType))
            {
                throw new FdoException(provider.ProviderName + " does not support the command " + commandType);
            }
            switch (commandType)
            {
                case CommandType.CommandType_Select: return new SelectCommand(this);
                case CommandType.CommandType_Insert: return new InsertCommand(this);
                case CommandType.CommandType_DescribeSchema: return new DescribeSchemaCommand(this);
                case CommandType.CommandType_ApplySchema: return new ApplySchemaCommand(this);
                case CommandType.CommandType_GetSpatialContexts: return new GetSpatialContextsCommand(this);
                case CommandType.CommandType_CreateSpatialContext: return new CreateSpatialContextCommand(this);
                case CommandType.CommandType_GetLongTransactions: return new GetLongTransactionsCommand(this);
                default: return new ActivateLongTransactionCommand(this);
            }
        }

        private void CheckOpen()
        {
            if (ConnectionState != ConnectionState.ConnectionState_Open)
            {
                throw new FdoException("The connection is not open.");
            }
        }

        private void Load()
        {
            schemas.Clear();
            spatialContexts.Clear();
            versions.Clear();
            versions[RootVersion] = new List<StoredFeature>();
            ActiveVersion = RootVersion;
            if (!File.Exists(fileName))
            {
                return;
            }
            XElement root = XElement.Load(fileName);
            foreach (XElement context in root.Elements("SpatialContext"))
            {
                spatialContexts.Add(new[] { (string)context.Attribute("Name"), (string)context.Attribute("CoordinateSystem") ?? "" });
            }
            schemas.AddRange(root.Elements("Schema"));
            foreach (XElement version in root.Elements("Version"))
            {
                List<StoredFeature> features = Features((string)version.Attribute("Name"));
                foreach (XElement element in version.Elements("Feature"))
                {
                    StoredFeature feature = new StoredFeature { ClassName = (string)element.Attribute("Class") };
                    foreach (XElement value in element.Elements("Value"))
                    {
                        feature.Values[(string)value.Attribute("Name")] = value.Value;
                    }
                    features.Add(feature);
                }
            }
        }

        /// <summary>Writes the store to its file, unless a transaction holds the changes back.</summary>
        internal void Save()
        {
            if (inTransaction)
            {
                return;
            }
            XElement root = new XElement("FeatureStore",
                spatialContexts.Select(c => new XElement("SpatialContext", new XAttribute("Name", c[0]), new XAttribute("CoordinateSystem", c[1]))),
                schemas,
                versions.Select(v => new XElement("Version", new XAttribute("Name", v.Key),
                    v.Value.Select(f => new XElement("Feature", new XAttribute("Class", f.ClassName),
                        f.Values.Select(p => new XElement("Value", new XAttribute("Name", p.Key), p.Value)))))));
            root.Save(fileName);
        }

        internal List<StoredFeature> Features(string version)
        {
            List<StoredFeature> features;
            if (!versions.TryGetValue(version, out features))
            {
                features = new List<StoredFeature>();
                versions[version] = features;
            }
            return features;
        }

        internal IEnumerable<string> Versions
        {
            get { return versions.Keys; }
        }

        internal List<string[]> SpatialContexts
        {
            get { return spatialContexts; }
        }

        internal FeatureSchemaCollection DescribeSchema()
        {
            FeatureSchemaCollection result = new FeatureSchemaCollection();
            foreach (XElement schema in schemas)
            {
                result.Add(SchemaXml.Read(schema));
            }
            return result;
        }

        internal void ApplySchema(FeatureSchema schema)
        {
            XElement given = SchemaXml.Write(schema);
            XElement stored = schemas.FirstOrDefault(s => (string)s.Attribute("Name") == schema.Name);
            if (stored == null)
            {
                if (schemas.Count > 0 && !provider.SupportsMultipleSchemas)
                {
                    throw new FdoException(provider.ProviderName + " holds only one feature schema; it has " + schemas[0].Attribute("Name").Value + ".");
                }
                schemas.Add(given);
            }
            else
            {
                // An existing schema only gains the classes and properties it lacks, and nothing
                // stored is removed or changed. Real FDO also applies elements that are marked for
                // deletion or modification.
                foreach (XElement givenClass in given.Elements())
                {
                    XElement storedClass = stored.Elements().FirstOrDefault(c => (string)c.Attribute("Name") == (string)givenClass.Attribute("Name"));
                    if (storedClass == null)
                    {
                        stored.Add(givenClass);
                        continue;
                    }
                    foreach (XElement property in givenClass.Elements())
                    {
                        if (!storedClass.Elements().Any(p => (string)p.Attribute("Name") == (string)property.Attribute("Name")))
                        {
                            storedClass.Add(property);
                        }
                    }
                }
            }
            Save();
        }

        /// <summary>Finds a class by "Schema:Class" or by class name alone; gives its qualified name.</summary>
        internal ClassDefinition FindClass(string name, out string qualifiedName)
        {
            foreach (FeatureSchema schema in DescribeSchema())
            {
                foreach (ClassDefinition definition in schema.Classes)
                {
                    if (name == schema.Name + ":" + definition.Name || name == definition.Name)
                    {
                        qualifiedName = schema.Name + ":" + definition.Name;
                        return definition;
                    }
                }
            }
            throw new FdoException("The feature class " + name + " does not exist.");
        }
    }

    /// <summary>Writes schemas to XML and reads them back.</summary>
    internal static class SchemaXml
    {
        public static XElement Write(FeatureSchema schema)
        {
            XElement result = new XElement("Schema", new XAttribute("Name", schema.Name), new XAttribute("Description", schema.Description ?? ""));
            foreach (ClassDefinition definition in schema.Classes)
            {
                FeatureClass featureClass = definition as FeatureClass;
                XElement classElement = new XElement(featureClass != null ? "FeatureClass" : "Class", new XAttribute("Name", definition.Name));
                if (featureClass != null && featureClass.GeometryProperty != null)
                {
                    classElement.Add(new XAttribute("Geometry", featureClass.GeometryProperty.Name));
                }
                foreach (PropertyDefinition property in definition.Properties)
                {
                    DataPropertyDefinition data = property as DataPropertyDefinition;
                    if (data != null)
                    {
                        classElement.Add(new XElement("Data", new XAttribute("Name", data.Name),
                            new XAttribute("Type", data.DataType.ToString().Substring("DataType_".Length)),
                            new XAttribute("Length", data.Length), new XAttribute("Nullable", data.Nullable)));
                    }
                    else
                    {
                        classElement.Add(new XElement("Geometry", new XAttribute("Name", property.Name),
                            new XAttribute("SpatialContext", ((GeometricPropertyDefinition)property).SpatialContextAssociation ?? "")));
                    }
                }
                result.Add(classElement);
            }
            return result;
        }

        public static FeatureSchema Read(XElement element)
        {
            FeatureSchema schema = new FeatureSchema((string)element.Attribute("Name"), (string)element.Attribute("Description"));
            foreach (XElement classElement in element.Elements())
            {
                string name = (string)classElement.Attribute("Name");
                ClassDefinition definition = classElement.Name == "FeatureClass" ? (ClassDefinition)new FeatureClass(name, "") : new Class(name, "");
                foreach (XElement property in classElement.Elements())
                {
                    if (property.Name == "Data")
                    {
                        definition.Properties.Add(new DataPropertyDefinition((string)property.Attribute("Name"), "")
                        {
                            DataType = (DataType)Enum.Parse(typeof(DataType), "DataType_" + (string)property.Attribute("Type")),
                            Length = (int?)property.Attribute("Length") ?? 0,
                            Nullable = (bool?)property.Attribute("Nullable") ?? true
                        });
                    }
                    else
                    {
                        GeometricPropertyDefinition geometry = new GeometricPropertyDefinition((string)property.Attribute("Name"), "");
                        geometry.SpatialContextAssociation = (string)property.Attribute("SpatialContext");
                        definition.Properties.Add(geometry);
                        if (geometry.Name == (string)classElement.Attribute("Geometry"))
                        {
                            ((FeatureClass)definition).GeometryProperty = geometry;
                        }
                    }
                }
                schema.Classes.Add(definition);
            }
            return schema;
        }
    }

    internal abstract class StoreCommand : ICommand
    {
        protected readonly FileConnection Store;

        protected StoreCommand(FileConnection store)
        {
            Store = store;
        }
    }

    internal sealed class DescribeSchemaCommand : StoreCommand, IDescribeSchema
    {
        public DescribeSchemaCommand(FileConnection store) : base(store) { }

        public FeatureSchemaCollection Execute()
        {
            return Store.DescribeSchema();
        }
    }

    internal sealed class ApplySchemaCommand : StoreCommand, IApplySchema
    {
        public ApplySchemaCommand(FileConnection store) : base(store) { }

        public FeatureSchema FeatureSchema { get; set; }

        public void Execute()
        {
            Store.ApplySchema(FeatureSchema);
        }
    }

    internal sealed class InsertCommand : StoreCommand, IInsert
    {
        private readonly PropertyValueCollection values = new PropertyValueCollection();

        public InsertCommand(FileConnection store) : base(store) { }

        public string FeatureClassName { get; set; }

        public PropertyValueCollection PropertyValues
        {
            get { return values; }
        }

        /// <summary>Checks each value against its property (known, type, length, nulls) and stores the feature.</summary>
        public void Execute()
        {
            string qualifiedName;
            ClassDefinition definition = Store.FindClass(FeatureClassName, out qualifiedName);
            StoredFeature feature = new StoredFeature { ClassName = qualifiedName };
            foreach (PropertyValue value in values)
            {
                if (definition.Properties[value.Name] == null)
                {
                    throw new FdoException("The class " + qualifiedName + " has no property " + value.Name + ".");
                }
                if (value.Value != null)
                {
                    feature.Values[value.Name] = Values.ToText(definition.Properties[value.Name], value.Value);
                }
            }
            foreach (PropertyDefinition property in definition.Properties)
            {
                DataPropertyDefinition data = property as DataPropertyDefinition;
                if (data != null && !data.Nullable && !feature.Values.ContainsKey(data.Name))
                {
                    throw new FdoException("The property " + data.Name + " of " + qualifiedName + " needs a value.");
                }
            }
            Store.Features(Store.ActiveVersion).Add(feature);
            Store.Save();
        }
    }

    /// <summary>Turns values to the invariant text the store holds.</summary>
    internal static class Values
    {
        public static Type ClrType(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.DataType_Boolean: return typeof(bool);
                case DataType.DataType_Byte: return typeof(byte);
                case DataType.DataType_DateTime: return typeof(DateTime);
                case DataType.DataType_Decimal: return typeof(decimal);
                case DataType.DataType_Double: return typeof(double);
                case DataType.DataType_Int16: return typeof(short);
                case DataType.DataType_Int32: return typeof(int);
                case DataType.DataType_Int64: return typeof(long);
                case DataType.DataType_Single: return typeof(float);
                default: return typeof(string);
            }
        }

        public static string ToText(PropertyDefinition property, object value)
        {
            DataPropertyDefinition data = property as DataPropertyDefinition;
            if (data == null)
            {
                return value.ToString();
            }
            object converted;
            try
            {
                converted = Convert.ChangeType(value, ClrType(data.DataType), CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw new FdoException("The value \"" + value + "\" does not fit the property " + data.Name + " (" + data.DataType + "): " + e.Message);
            }
            string text = Convert.ToString(converted, CultureInfo.InvariantCulture);
            if (data.DataType == DataType.DataType_String && data.Length > 0 && text.Length > data.Length)
            {
                throw new FdoException("The value \"" + text + "\" is longer than the " + data.Length + " characters of the property " + data.Name + ".");
            }
            return text;
        }
    }

    internal sealed class SelectCommand : StoreCommand, ISelect, IFeatureReader
    {
        private List<StoredFeature> features;
        private int position;

        public SelectCommand(FileConnection store) : base(store) { }

        public string FeatureClassName { get; set; }

        public IFeatureReader Execute()
        {
            string qualifiedName;
            Store.FindClass(FeatureClassName, out qualifiedName);
            // Every feature of the class in the active version is selected. A real select can also
            // take a filter and a chosen set of properties, and this stub has neither.
            features = Store.Features(Store.ActiveVersion).Where(f => f.ClassName == qualifiedName).ToList();
            position = -1;
            return this;
        }

        public bool ReadNext()
        {
            position++;
            return position < features.Count;
        }

        /// <summary>
        /// Any property is given as text, and a missing or null value gives null. A real FDO reader
        /// throws from GetString for a property that is not a string or whose value is null.
        /// </summary>
        public string GetString(string propertyName)
        {
            string text;
            features[position].Values.TryGetValue(propertyName, out text);
            return text;
        }

        /// <summary>
        /// Close does nothing here, and the reader can still be read after it. A real reader
        /// releases its provider's resources.
        /// </summary>
        public void Close()
        {
        }
    }

    /// <summary>Reads rows of names (and a coordinate system) for spatial contexts and versions.</summary>
    internal sealed class RowReader : ISpatialContextReader, ILongTransactionReader
    {
        private readonly List<string[]> rows;
        private int position = -1;

        public RowReader(IEnumerable<string[]> rows)
        {
            this.rows = rows.ToList();
        }

        public bool ReadNext()
        {
            position++;
            return position < rows.Count;
        }

        public string GetName()
        {
            return rows[position][0];
        }

        public string GetCoordinateSystem()
        {
            return rows[position][1];
        }

        /// <summary>
        /// As in SelectCommand, Close does nothing, and the rows stay readable after it.
        /// </summary>
        public void Close()
        {
        }
    }

    internal sealed class GetSpatialContextsCommand : StoreCommand, IGetSpatialContexts
    {
        public GetSpatialContextsCommand(FileConnection store) : base(store) { }

        public ISpatialContextReader Execute()
        {
            return new RowReader(Store.SpatialContexts);
        }
    }

    internal sealed class CreateSpatialContextCommand : StoreCommand, ICreateSpatialContext
    {
        public CreateSpatialContextCommand(FileConnection store) : base(store) { }

        public string Name { get; set; }
        public string CoordinateSystem { get; set; }

        /// <summary>Adds the context, or gives an existing one of that name the coordinate system.</summary>
        public void Execute()
        {
            // A context of the same name is replaced without a check. Real FDO throws here unless
            // the command's UpdateExisting flag is set, and this stub has no such flag.
            Store.SpatialContexts.RemoveAll(c => c[0] == Name);
            Store.SpatialContexts.Add(new[] { Name, CoordinateSystem ?? "" });
            Store.Save();
        }
    }

    internal sealed class GetLongTransactionsCommand : StoreCommand, IGetLongTransactions
    {
        public GetLongTransactionsCommand(FileConnection store) : base(store) { }

        public ILongTransactionReader Execute()
        {
            return new RowReader(Store.Versions.Select(v => new[] { v, "" }));
        }
    }

    internal sealed class ActivateLongTransactionCommand : StoreCommand, IActivateLongTransaction
    {
        public ActivateLongTransactionCommand(FileConnection store) : base(store) { }

        public string Name { get; set; }

        public void Execute()
        {
            if (!Store.Versions.Contains(Name))
            {
                throw new FdoException("The version " + Name + " does not exist.");
            }
            Store.ActiveVersion = Name;
        }
    }
}

namespace OSGeo.FDO.ClientServices
{
    public static class FeatureAccessManager
    {
        /// <summary>The names of the providers that CreateConnection knows.</summary>
        public static string[] ProviderNames
        {
            get { return Runtime.Provider.Providers.Select(p => p.ProviderName).ToArray(); }
        }

        /// <summary>A closed connection of the provider (name matched case-insensitively); set its ConnectionString, then Open.</summary>
        public static IConnection CreateConnection(string providerName)
        {
            foreach (Runtime.Provider provider in Runtime.Provider.Providers)
            {
                if (provider.ProviderName.Equals(providerName, StringComparison.OrdinalIgnoreCase))
                {
                    return new Runtime.FileConnection(provider);
                }
            }
            throw new FdoException("No provider is named " + providerName + "; known: " + string.Join(", ", ProviderNames));
        }
    }
}
