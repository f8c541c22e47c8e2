// Stand-in for the bulk-copy engine (Autodesk.Fdo.Fdo.Utilities.BulkCopy). It copies the mapped schemas,
// classes and properties from the source connection to the target connection: it creates the spatial
// contexts, schemas, classes and properties that the target lacks, then inserts every feature of each mapped
// class under the mapped names, committing every TransactionSize features. It raises ObjectAdded as features
// are copied and stops when a handler sets the status to Cancelled. The mapping and the options are written
// to and read from XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using OSGeo.FDO.Commands;
using OSGeo.FDO.Commands.Feature;
using OSGeo.FDO.Commands.Schema;
using OSGeo.FDO.Commands.SpatialContext;
using OSGeo.FDO.Common;
using OSGeo.FDO.Connections;
using OSGeo.FDO.Schema;

namespace Autodesk.Fdo.Fdo.Utilities.BulkCopy
{
    public enum ProgressStatus
    {
        Running,
        Cancelled
    }

    public interface IProgressArgs
    {
        ProgressStatus Status { get; set; }
    }

    public delegate void ObjectAddedEventHandler(IProgressArgs args);

    [Flags]
    public enum BulkCopyOptions
    {
        None = 0,
        /// <summary>A feature that the target refuses is written to the log and skipped.</summary>
        IgnoreInsertErrors = 1,
        /// <summary>A property whose type differs on the target is copied anyway, its values converted.</summary>
        IgnoreUnmatchedData = 2,
        /// <summary>A spatial context whose coordinate system differs on the target is used as it is.</summary>
        IgnoreCoordinateSystem = 4
    }

    public class PropertyMapping
    {
        public string SourceName { get; set; }
        public string TargetName { get; set; }
    }

    public class ClassMapping
    {
        private readonly List<PropertyMapping> properties = new List<PropertyMapping>();

        public string SourceName { get; set; }
        public string TargetName { get; set; }

        public List<PropertyMapping> Properties
        {
            get { return properties; }
        }
    }

    public class SchemaMapping
    {
        private readonly List<ClassMapping> classes = new List<ClassMapping>();

        public string SourceName { get; set; }
        public string TargetName { get; set; }

        public List<ClassMapping> Classes
        {
            get { return classes; }
        }
    }

    public class BulkCopy
    {
        private sealed class ProgressArgs : IProgressArgs
        {
            public ProgressStatus Status { get; set; }
            /// <summary>The features copied so far.</summary>
            public int Count { get; set; }
        }

        private readonly List<SchemaMapping> mappingSchemas = new List<SchemaMapping>();
        private string logFile;

        public BulkCopy()
        {
            TransactionSize = 200;
        }

        public event ObjectAddedEventHandler ObjectAdded;

        public int TransactionSize { get; set; }
        public IConnection SourceConnection { get; set; }
        public IConnection TargetConnection { get; set; }
        /// <summary>BulkCopyOptions as int.</summary>
        public int Options { get; set; }

        /// <summary>The file that skipped features and ignored mismatches are written to.</summary>
        public string LogFile
        {
            set { logFile = value; }
        }

        public List<SchemaMapping> MappingSchemas
        {
            get { return mappingSchemas; }
        }

        public int Execute()
        {
            return Execute(1);
        }

        /// <summary>Copies by the mapping; ObjectAdded comes after the first feature and after every interval-th one.
        /// Returns the number of features copied, also when cancelled.</summary>
        public int Execute(int interval)
        {
            if (SourceConnection == null || TargetConnection == null)
            {
                throw new FdoException("The source and target connections must be set.");
            }
            BulkCopyOptions options = (BulkCopyOptions)Options;
            CopySpatialContexts(options);
            FeatureSchemaCollection sourceSchemas = Describe(SourceConnection);
            foreach (SchemaMapping schemaMapping in mappingSchemas)
            {
                IApplySchema apply = (IApplySchema)TargetConnection.CreateCommand(CommandType.CommandType_ApplySchema);
                apply.FeatureSchema = TargetSchema(schemaMapping, Find(sourceSchemas, schemaMapping.SourceName, "schema"));
                apply.Execute();
            }
            FeatureSchemaCollection targetSchemas = Describe(TargetConnection);

            ProgressArgs progress = new ProgressArgs();
            ITransaction transaction = TargetConnection.BeginTransaction();
            int inBatch = 0;
            try
            {
                foreach (SchemaMapping schemaMapping in mappingSchemas)
                {
                    FeatureSchema sourceSchema = Find(sourceSchemas, schemaMapping.SourceName, "schema");
                    FeatureSchema targetSchema = Find(targetSchemas, schemaMapping.TargetName, "schema");
                    foreach (ClassMapping classMapping in schemaMapping.Classes)
                    {
                        ClassDefinition sourceClass = Find(sourceSchema.Classes, classMapping.SourceName, "class");
                        ClassDefinition targetClass = Find(targetSchema.Classes, classMapping.TargetName, "class");
                        CheckTypes(classMapping, sourceClass, targetClass, options);
                        ISelect select = (ISelect)SourceConnection.CreateCommand(CommandType.CommandType_Select);
                        select.FeatureClassName = sourceSchema.Name + ":" + sourceClass.Name;
                        IFeatureReader reader = select.Execute();
                        while (reader.ReadNext())
                        {
                            if (!Insert(reader, classMapping, targetSchema.Name + ":" + targetClass.Name, options))
                            {
                                continue;
                            }
                            progress.Count++;
                            if (++inBatch >= TransactionSize)
                            {
                                transaction.Commit();
                                transaction = TargetConnection.BeginTransaction();
                                inBatch = 0;
                            }
                            if ((progress.Count - 1) % Math.Max(interval, 1) == 0 && ObjectAdded != null)
                            {
                                ObjectAdded(progress);
                                if (progress.Status == ProgressStatus.Cancelled)
                                {
                                    reader.Close();
                                    transaction.Commit();
                                    return progress.Count;
                                }
                            }
                        }
                        reader.Close();
                    }
                }
                transaction.Commit();
            }
            catch
            {
                transaction.Rollback();
                throw;
            }
            return progress.Count;
        }

        private static FeatureSchemaCollection Describe(IConnection connection)
        {
            return ((IDescribeSchema)connection.CreateCommand(CommandType.CommandType_DescribeSchema)).Execute();
        }

        private static T Find<T>(SchemaElementCollection<T> items, string name, string kind) where T : SchemaElement
        {
            T item = items[name];
            if (item == null)
            {
                throw new FdoException("The " + kind + " " + name + " does not exist.");
            }
            return item;
        }

        /// <summary>Gives the target each source spatial context it lacks; a differing coordinate system stops the
        /// copy unless IgnoreCoordinateSystem is set.</summary>
        private void CopySpatialContexts(BulkCopyOptions options)
        {
            Dictionary<string, string> targetContexts = new Dictionary<string, string>();
            ISpatialContextReader reader = ((IGetSpatialContexts)TargetConnection.CreateCommand(CommandType.CommandType_GetSpatialContexts)).Execute();
            while (reader.ReadNext())
            {
                targetContexts[reader.GetName()] = reader.GetCoordinateSystem();
            }
            reader = ((IGetSpatialContexts)SourceConnection.CreateCommand(CommandType.CommandType_GetSpatialContexts)).Execute();
            while (reader.ReadNext())
            {
                string coordinateSystem;
                if (!targetContexts.TryGetValue(reader.GetName(), out coordinateSystem))
                {
                    ICreateSpatialContext create = (ICreateSpatialContext)TargetConnection.CreateCommand(CommandType.CommandType_CreateSpatialContext);
                    create.Name = reader.GetName();
                    create.CoordinateSystem = reader.GetCoordinateSystem();
                    create.Execute();
                }
                else if (coordinateSystem != reader.GetCoordinateSystem())
                {
                    string message = "The spatial context " + reader.GetName() + " has the coordinate system " + coordinateSystem +
                        " on the target and " + reader.GetCoordinateSystem() + " on the source.";
                    if ((options & BulkCopyOptions.IgnoreCoordinateSystem) == 0)
                    {
                        throw new FdoException(message);
                    }
                    Log(message);
                }
            }
        }

        /// <summary>The target schema as the mapping names it, with the source definitions of the mapped elements.</summary>
        private static FeatureSchema TargetSchema(SchemaMapping schemaMapping, FeatureSchema sourceSchema)
        {
            FeatureSchema schema = new FeatureSchema(schemaMapping.TargetName, sourceSchema.Description);
            foreach (ClassMapping classMapping in schemaMapping.Classes)
            {
                ClassDefinition sourceClass = Find(sourceSchema.Classes, classMapping.SourceName, "class");
                FeatureClass sourceFeatureClass = sourceClass as FeatureClass;
                ClassDefinition targetClass = sourceFeatureClass != null
                    ? (ClassDefinition)new FeatureClass(classMapping.TargetName, sourceClass.Description)
                    : new Class(classMapping.TargetName, sourceClass.Description);
                foreach (PropertyMapping propertyMapping in classMapping.Properties)
                {
                    PropertyDefinition property = Find(sourceClass.Properties, propertyMapping.SourceName, "property");
                    DataPropertyDefinition data = property as DataPropertyDefinition;
                    if (data != null)
                    {
                        targetClass.Properties.Add(new DataPropertyDefinition(propertyMapping.TargetName, data.Description)
                        {
                            DataType = data.DataType,
                            Length = data.Length,
                            Nullable = data.Nullable
                        });
                        continue;
                    }
                    GeometricPropertyDefinition geometry = new GeometricPropertyDefinition(propertyMapping.TargetName, property.Description);
                    geometry.SpatialContextAssociation = ((GeometricPropertyDefinition)property).SpatialContextAssociation;
                    targetClass.Properties.Add(geometry);
                    if (sourceFeatureClass.GeometryProperty == property)
                    {
                        ((FeatureClass)targetClass).GeometryProperty = geometry;
                    }
                }
                schema.Classes.Add(targetClass);
            }
            return schema;
        }

        /// <summary>A property that the target holds with another type stops the copy unless IgnoreUnmatchedData is set.</summary>
        private void CheckTypes(ClassMapping classMapping, ClassDefinition sourceClass, ClassDefinition targetClass, BulkCopyOptions options)
        {
            foreach (PropertyMapping propertyMapping in classMapping.Properties)
            {
                PropertyDefinition source = Find(sourceClass.Properties, propertyMapping.SourceName, "property");
                PropertyDefinition target = Find(targetClass.Properties, propertyMapping.TargetName, "property");
                string sourceType = source is DataPropertyDefinition ? ((DataPropertyDefinition)source).DataType.ToString() : "Geometry";
                string targetType = target is DataPropertyDefinition ? ((DataPropertyDefinition)target).DataType.ToString() : "Geometry";
                if (sourceType != targetType)
                {
                    string message = "The property " + sourceClass.Name + "." + source.Name + " (" + sourceType + ") does not match " +
                        targetClass.Name + "." + target.Name + " (" + targetType + ") on the target.";
                    if ((options & BulkCopyOptions.IgnoreUnmatchedData) == 0)
                    {
                        throw new FdoException(message);
                    }
                    Log(message);
                }
            }
        }

        /// <summary>Inserts the reader's feature; false when the target refused it and IgnoreInsertErrors is set.</summary>
        private bool Insert(IFeatureReader reader, ClassMapping classMapping, string targetClassName, BulkCopyOptions options)
        {
            IInsert insert = (IInsert)TargetConnection.CreateCommand(CommandType.CommandType_Insert);
            insert.FeatureClassName = targetClassName;
            foreach (PropertyMapping propertyMapping in classMapping.Properties)
            {
                insert.PropertyValues.Add(new PropertyValue(propertyMapping.TargetName, reader.GetString(propertyMapping.SourceName)));
            }
            try
            {
                insert.Execute();
                return true;
            }
            catch (FdoException e)
            {
                if ((options & BulkCopyOptions.IgnoreInsertErrors) == 0)
                {
                    throw;
                }
                Log(e.Message);
                return false;
            }
        }

        private void Log(string message)
        {
            if (!string.IsNullOrEmpty(logFile))
            {
                File.AppendAllText(logFile, message + Environment.NewLine);
            }
        }

        /// <summary>Writes the options and the mapping to an XML file.</summary>
        public void WriteXml(string fileName)
        {
            new XElement("BulkCopy", new XAttribute("Options", Options), new XAttribute("TransactionSize", TransactionSize),
                mappingSchemas.Select(s => new XElement("Schema", new XAttribute("Source", s.SourceName), new XAttribute("Target", s.TargetName),
                    s.Classes.Select(c => new XElement("Class", new XAttribute("Source", c.SourceName), new XAttribute("Target", c.TargetName),
                        c.Properties.Select(p => new XElement("Property", new XAttribute("Source", p.SourceName), new XAttribute("Target", p.TargetName))))))))
                .Save(fileName);
        }

        /// <summary>Reads options and mapping written by WriteXml, replacing the present ones.</summary>
        public void ReadXml(string fileName)
        {
            XElement root = XElement.Load(fileName);
            if (root.Name != "BulkCopy")
            {
                throw new FdoException(fileName + " holds no bulk copy mapping.");
            }
            Options = (int)root.Attribute("Options");
            TransactionSize = (int?)root.Attribute("TransactionSize") ?? TransactionSize;
            mappingSchemas.Clear();
            foreach (XElement schema in root.Elements("Schema"))
            {
                SchemaMapping schemaMapping = new SchemaMapping { SourceName = (string)schema.Attribute("Source"), TargetName = (string)schema.Attribute("Target") };
                foreach (XElement element in schema.Elements("Class"))
                {
                    ClassMapping classMapping = new ClassMapping { SourceName = (string)element.Attribute("Source"), TargetName = (string)element.Attribute("Target") };
                    foreach (XElement property in element.Elements("Property"))
                    {
                        classMapping.Properties.Add(new PropertyMapping { SourceName = (string)property.Attribute("Source"), TargetName = (string)property.Attribute("Target") });
                    }
                    schemaMapping.Classes.Add(classMapping);
                }
                mappingSchemas.Add(schemaMapping);
            }
        }
    }
}
