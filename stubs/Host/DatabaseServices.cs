// Stand-in for the CAD host's database services (Autodesk.AutoCAD.DatabaseServices): an in-memory drawing
// database with object ids and handles, the named objects dictionary, dictionaries and the model space.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using HostException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1
    }

    public enum FindFileHint
    {
        Default = 0
    }

    public enum DxfCode
    {
        Start = 0
    }

    public enum UnitsValue
    {
        Undefined = 0,
        Inches = 1,
        Feet = 2,
        Miles = 3,
        Millimeters = 4,
        Centimeters = 5,
        Meters = 6,
        Kilometers = 7,
        Microinches = 8,
        Mils = 9,
        Yards = 10,
        Microns = 13,
        Decimeters = 14
    }

    public static class UnitsConverter
    {
        /// <summary>The factor that turns a length in one unit into the other; 1 where either is undefined.</summary>
        public static double GetConversionFactor(UnitsValue from, UnitsValue to)
        {
            if (from == UnitsValue.Undefined || to == UnitsValue.Undefined)
                return 1.0;
            return Meters(from) / Meters(to);
        }

        private static double Meters(UnitsValue unit)
        {
            switch (unit)
            {
                case UnitsValue.Inches: return 0.0254;
                case UnitsValue.Feet: return 0.3048;
                case UnitsValue.Miles: return 1609.344;
                case UnitsValue.Millimeters: return 0.001;
                case UnitsValue.Centimeters: return 0.01;
                case UnitsValue.Kilometers: return 1000.0;
                case UnitsValue.Microinches: return 0.0254e-6;
                case UnitsValue.Mils: return 0.0254e-3;
                case UnitsValue.Yards: return 0.9144;
                case UnitsValue.Microns: return 1e-6;
                case UnitsValue.Decimeters: return 0.1;
                default: return 1.0;
            }
        }
    }

    public struct Handle
    {
        public Handle(long value)
            : this()
        {
            Value = value;
        }

        public long Value { get; private set; }

        public override string ToString()
        {
            return Value.ToString("X", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Names one object of a database; default(ObjectId) is ObjectId.Null.</summary>
    public struct ObjectId : IEquatable<ObjectId>
    {
        private readonly Database database;
        private readonly long handle;

        internal ObjectId(Database database, long handle)
        {
            this.database = database;
            this.handle = handle;
        }

        public static ObjectId Null
        {
            get { return new ObjectId(); }
        }

        public bool IsNull
        {
            get { return handle == 0; }
        }

        public Handle Handle
        {
            get { return new Handle(handle); }
        }

        public Database Database
        {
            get { return database; }
        }

        public static bool operator ==(ObjectId a, ObjectId b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(ObjectId a, ObjectId b)
        {
            return !a.Equals(b);
        }

        public bool Equals(ObjectId other)
        {
            return handle == other.handle && (handle == 0 || database == other.database);
        }

        public override bool Equals(object obj)
        {
            return obj is ObjectId && Equals((ObjectId)obj);
        }

        public override int GetHashCode()
        {
            return handle.GetHashCode();
        }

        public override string ToString()
        {
            return "(" + Handle + ")";
        }
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value)
            : this()
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; private set; }
        public object Value { get; private set; }
    }

    public struct Extents2d
    {
        public Extents2d(Point2d min, Point2d max)
            : this()
        {
            MinPoint = min;
            MaxPoint = max;
        }

        public Extents2d(double minX, double minY, double maxX, double maxY)
            : this(new Point2d(minX, minY), new Point2d(maxX, maxY))
        {
        }

        public Point2d MinPoint { get; private set; }
        public Point2d MaxPoint { get; private set; }

        public override string ToString()
        {
            return MinPoint + "-" + MaxPoint;
        }
    }

    /// <summary>
    /// An object of the drawing. Once added to a database it has an id; Dispose leaves it in the database.
    /// </summary>
    public abstract class DBObject : RXObject
    {
        public ObjectId ObjectId { get; internal set; }

        public Handle Handle
        {
            get { return ObjectId.Handle; }
        }

        public Database Database
        {
            get { return ObjectId.Database; }
        }

        /// <summary>The object's main properties, as the stand-in reports them.</summary>
        internal virtual string Describe()
        {
            return "";
        }

        /// <summary>One line: the type, the handle and the main properties.</summary>
        internal string Line()
        {
            string properties = Describe();
            return GetType().Name + " " + Handle + (properties.Length > 0 ? ": " + properties : "");
        }

        /// <summary>A copy of the object's state, kept by a transaction to undo its changes.</summary>
        internal virtual DBObject Snapshot()
        {
            return (DBObject)MemberwiseClone();
        }

        internal void Restore(DBObject snapshot)
        {
            for (Type type = GetType(); type != typeof(RXObject); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(this, field.GetValue(snapshot));
        }
    }

    public abstract class Entity : DBObject
    {
    }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value)
            : this()
        {
            Key = key;
            Value = value;
        }

        public string Key { get; private set; }
        public ObjectId Value { get; private set; }

        public static explicit operator DictionaryEntry(DBDictionaryEntry entry)
        {
            return new DictionaryEntry(entry.Key, entry.Value);
        }
    }

    /// <summary>A dictionary of the drawing: object ids by key, keys compared without regard to case.</summary>
    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        private SortedDictionary<string, ObjectId> entries = new SortedDictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public bool Contains(string key)
        {
            return entries.ContainsKey(key);
        }

        public ObjectId GetAt(string key)
        {
            ObjectId id;
            if (!entries.TryGetValue(key, out id))
                throw new HostException(ErrorStatus.KeyNotFound, "Key not found: " + key);
            return id;
        }

        /// <summary>Stores the object under the key, adding it to this dictionary's database first if it is new.</summary>
        public ObjectId SetAt(string key, DBObject value)
        {
            // This stub stores the entry without checking how the dictionary was opened, unlike
            // AutoCAD, which refuses SetAt on a dictionary that is open only for read.
            ObjectId id = value.ObjectId.IsNull ? Database.AddObject(value) : value.ObjectId;
            entries[key] = id;
            return id;
        }

        public IEnumerator<DBDictionaryEntry> GetEnumerator()
        {
            foreach (KeyValuePair<string, ObjectId> entry in new List<KeyValuePair<string, ObjectId>>(entries))
                yield return new DBDictionaryEntry(entry.Key, entry.Value);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override string Describe()
        {
            var text = new StringBuilder();
            foreach (KeyValuePair<string, ObjectId> entry in entries)
                text.Append(text.Length > 0 ? ", " : "").Append(entry.Key).Append(" = ").Append(entry.Value.Handle);
            return text.ToString();
        }

        internal override DBObject Snapshot()
        {
            var copy = (DBDictionary)base.Snapshot();
            copy.entries = new SortedDictionary<string, ObjectId>(entries, StringComparer.OrdinalIgnoreCase);
            return copy;
        }
    }

    /// <summary>A block of the drawing, such as the model space: the ids of its entities in order.</summary>
    public class BlockTableRecord : DBObject, IEnumerable<ObjectId>
    {
        private List<ObjectId> entities = new List<ObjectId>();

        internal BlockTableRecord(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public ObjectId AppendEntity(Entity entity)
        {
            // This stub appends the entity without checking how the block was opened, unlike
            // AutoCAD, which refuses AppendEntity on a block table record that is open only for
            // read.
            ObjectId id = Database.AddObject(entity);
            entities.Add(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator()
        {
            return new List<ObjectId>(entities).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override string Describe()
        {
            return Name + ", " + entities.Count + " entities";
        }

        internal override DBObject Snapshot()
        {
            var copy = (BlockTableRecord)base.Snapshot();
            copy.entities = new List<ObjectId>(entities);
            return copy;
        }
    }

    /// <summary>The drawing: its objects by handle, the named objects dictionary, the model space and its variables.</summary>
    public sealed class Database
    {
        private readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        private long nextHandle = 1;

        public Database()
        {
            TransactionManager = new TransactionManager(this);
            NamedObjectsDictionaryId = AddObject(new DBDictionary());
            CurrentSpaceId = AddObject(new BlockTableRecord("*Model_Space"));
            Insunits = UnitsValue.Millimeters;
            Ucsxdir = new Vector3d(1, 0, 0);
            Ucsydir = new Vector3d(0, 1, 0);
        }

        public TransactionManager TransactionManager { get; private set; }
        public ObjectId NamedObjectsDictionaryId { get; private set; }
        public ObjectId CurrentSpaceId { get; private set; }

        /// <summary>The drawing's units (INSUNITS).</summary>
        public UnitsValue Insunits { get; set; }

        public Vector3d Ucsxdir { get; private set; }
        public Vector3d Ucsydir { get; private set; }

        internal ObjectId AddObject(DBObject value)
        {
            if (!value.ObjectId.IsNull)
                throw new HostException(ErrorStatus.InvalidInput, "The object is already in a database.");
            var id = new ObjectId(this, nextHandle++);
            value.ObjectId = id;
            objects.Add(id.Handle.Value, value);
            return id;
        }

        internal void RemoveObject(DBObject value)
        {
            objects.Remove(value.ObjectId.Handle.Value);
            value.ObjectId = ObjectId.Null;
        }

        internal DBObject GetObject(ObjectId id)
        {
            DBObject value;
            if (id.IsNull)
                throw new HostException(ErrorStatus.NullObjectId);
            if (id.Database != this || !objects.TryGetValue(id.Handle.Value, out value))
                throw new HostException(ErrorStatus.WasErased);
            return value;
        }

        /// <summary>The id of the object whose handle is typed (hexadecimal); false if there is none.</summary>
        internal bool TryGetObjectId(string handle, out ObjectId id)
        {
            long value;
            id = ObjectId.Null;
            if (!long.TryParse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value) || !objects.ContainsKey(value))
                return false;
            id = new ObjectId(this, value);
            return true;
        }
    }

    public sealed partial class HostApplicationServices
    {
        private static readonly HostApplicationServices current = new HostApplicationServices();

        public static HostApplicationServices Current
        {
            get { return current; }
        }

        /// <summary>
        /// Finds a file as given, or by its name in the current folder; the file name is matched without
        /// regard to case. Throws FileNotFound when there is none.
        /// </summary>
        public string FindFile(string fileName, Database database, FindFileHint hint)
        {
            // This stub searches only the folder that the name resolves to, which is the current
            // folder for a bare name; AutoCAD also searches its support file search path.
            string path = Path.GetFullPath(fileName);
            if (File.Exists(path))
                return path;
            string folder = Path.GetDirectoryName(path);
            if (Directory.Exists(folder))
                foreach (string candidate in Directory.GetFiles(folder))
                    if (string.Equals(Path.GetFileName(candidate), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase))
                        return candidate;
            throw new HostException(ErrorStatus.FileNotFound, "File not found: " + fileName);
        }
    }

    public static class SymbolUtilityServices
    {
        private const string InvalidCharacters = "<>/\\\":;?*,=`";

        /// <summary>Replaces each character that a symbol name may not hold with an underscore.</summary>
        public static string RepairSymbolName(string symbolName, bool allowVerticalBar)
        {
            var name = new StringBuilder(symbolName.Trim());
            for (int i = 0; i < name.Length; i++)
                if (InvalidCharacters.IndexOf(name[i]) >= 0 || (name[i] == '|' && !allowVerticalBar) || char.IsControl(name[i]))
                    name[i] = '_';
            return name.ToString();
        }
    }
}
