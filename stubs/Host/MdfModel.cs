// Stand-in for the map host's native extension model (MdfModel) as the plug-ins reach it: the native structs
// are only ever handled as unmanaged pointers, each a real block of unmanaged memory that stands for one
// managed object of the extension model below (an extension with its joins and calculated properties).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MdfModel
{
    /// <summary>Native extension of a feature class (pointer to an ExtensionData).</summary>
    public struct Extension { }

    /// <summary>Native vector of calculated properties (pointer to an extension's list).</summary>
    public struct Vec2S { }

    /// <summary>Native calculated property (pointer to a CalculatedPropertyData).</summary>
    public struct CalculatedProperty { }

    /// <summary>Native string (pointer to a string).</summary>
    public struct MdfString { }

    public enum JoinType
    {
        Inner,
        LeftOuter
    }

    /// <summary>A join of an extension: its feature class's key matched with a key of the target class or table.</summary>
    public sealed class JoinData
    {
        public string Name { get; set; }
        public JoinType Type { get; set; }
        public string PrimaryKey { get; set; }
        public string TargetFeatureSource { get; set; }
        public string TargetSchema { get; set; }
        public string TargetClass { get; set; }
        public string TargetKey { get; set; }

        public JoinData Copy()
        {
            return (JoinData)MemberwiseClone();
        }
    }

    /// <summary>A calculated property of an extension: its name and the expression of its value.</summary>
    public sealed class CalculatedPropertyData
    {
        public string Name { get; set; }
        public string Expression { get; set; }

        public CalculatedPropertyData Copy()
        {
            return (CalculatedPropertyData)MemberwiseClone();
        }
    }

    /// <summary>An extension of a feature class of a feature source: joins and calculated properties.</summary>
    public sealed class ExtensionData
    {
        public ExtensionData(string name, string featureSource, string schema, string featureClass)
        {
            Name = name;
            FeatureSource = featureSource;
            Schema = schema;
            FeatureClass = featureClass;
            Joins = new List<JoinData>();
            CalculatedProperties = new List<CalculatedPropertyData>();
        }

        /// <summary>Set only while the extension is new, before it is kept with its feature source.</summary>
        public string Name { get; set; }
        public string FeatureSource { get; private set; }
        public string Schema { get; private set; }
        public string FeatureClass { get; private set; }
        public List<JoinData> Joins { get; private set; }
        public List<CalculatedPropertyData> CalculatedProperties { get; private set; }

        public JoinData FindJoin(string name)
        {
            return Joins.Find(j => j.Name == name);
        }

        public CalculatedPropertyData FindCalculatedProperty(string name)
        {
            return CalculatedProperties.Find(p => p.Name == name);
        }

        /// <summary>A working copy: its joins and properties can change without touching this one.</summary>
        public ExtensionData Copy()
        {
            ExtensionData copy = new ExtensionData(Name, FeatureSource, Schema, FeatureClass);
            CopyItems(this, copy);
            return copy;
        }

        /// <summary>Takes over the joins and properties of a working copy.</summary>
        public void CopyFrom(ExtensionData workingCopy)
        {
            CopyItems(workingCopy, this);
        }

        private static void CopyItems(ExtensionData from, ExtensionData to)
        {
            to.Joins = from.Joins.ConvertAll(j => j.Copy());
            to.CalculatedProperties = from.CalculatedProperties.ConvertAll(p => p.Copy());
        }
    }

    /// <summary>
    /// The pointers handed to native callers: one block of unmanaged memory for each managed object, kept
    /// for the life of the process, and the way back from a pointer to its object.
    /// </summary>
    public static unsafe class Native
    {
        private static readonly Dictionary<object, IntPtr> pointers = new Dictionary<object, IntPtr>(ReferenceComparer.Instance);
        private static readonly Dictionary<IntPtr, object> targets = new Dictionary<IntPtr, object>();
        private static readonly Dictionary<string, IntPtr> strings = new Dictionary<string, IntPtr>();

        public static T* Pointer<T>(object target) where T : unmanaged
        {
            if (target == null)
                return null;
            IntPtr p;
            if (!pointers.TryGetValue(target, out p))
            {
                p = Marshal.AllocHGlobal(IntPtr.Size);
                Marshal.WriteIntPtr(p, IntPtr.Zero);
                pointers.Add(target, p);
                targets.Add(p, target);
            }
            return (T*)p;
        }

        /// <summary>The object a pointer stands for; null for a null or unknown pointer.</summary>
        public static object Target(void* pointer)
        {
            object target;
            targets.TryGetValue((IntPtr)pointer, out target);
            return target;
        }

        public static ExtensionData Data(Extension* extension)
        {
            return (ExtensionData)Target(extension);
        }

        /// <summary>The text as a NUL-terminated UTF-16 string in unmanaged memory (one block per distinct text).</summary>
        public static char* CharPointer(string text)
        {
            IntPtr p;
            if (!strings.TryGetValue(text ?? "", out p))
            {
                p = Marshal.StringToHGlobalUni(text ?? "");
                strings.Add(text ?? "", p);
            }
            return (char*)p;
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
