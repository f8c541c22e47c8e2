using System;

namespace Autodesk.Gis.Map.UI.DataExtension
{
    /// <summary>
    /// What reading a key of an extension gives back.
    /// </summary>
    public enum SchemaReturnValues
    {
        ValuePresent,
        /// <summary>The extension holds no join or calculated property of that key.</summary>
        ValueNotPresent,
        /// <summary>The feature source holds no extension of that name.</summary>
        SchemaNotPresent
    }

    /// <summary>
    /// A key of an extension and its value: the empty key is the extension itself, its value the
    /// class it extends; another key names a join (value: its target) or a calculated property
    /// (value: its expression).
    /// </summary>
    public class KeyValue
    {
        public KeyValue(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; private set; }
        public string Value { get; private set; }
    }
}
