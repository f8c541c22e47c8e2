using System;
using System.Collections.Generic;
using OSGeo.FDO.Schema;

namespace OSGeo.Map.BulkCopyManager.Component
{
    /// <summary>
    /// What the dialog knows of one node path, the same in both trees: the source element's name, the
    /// target name it maps to, and the target's names that may be chosen for it.
    /// </summary>
    public class ExtraInfoNode
    {
        public ExtraInfoNode(string path, NodeType type, string sourceName)
        {
            Path = path;
            Type = type;
            SourceName = sourceName;
            TargetName = sourceName;
        }

        public string Path { get; private set; }
        public NodeType Type { get; private set; }
        /// <summary>
        /// The FDO name of the source schema, class or property.
        /// </summary>
        public string SourceName { get; private set; }
        public string TargetName { get; set; }
        /// <summary>
        /// Candidates of a schema node: the target's schemas.
        /// </summary>
        public FeatureSchemaCollection Schemas { get; set; }
        /// <summary>
        /// Candidates of a class node: the classes of the target schema.
        /// </summary>
        public ClassCollection Classes { get; set; }
        /// <summary>
        /// Candidates of a property node: the properties of the target class.
        /// </summary>
        public PropertyDefinitionCollection Properties { get; set; }
    }

    /// <summary>
    /// The ExtraInfoNodes of the trees, by node path.
    /// </summary>
    public class ExtraInfoManager
    {
        private static readonly ExtraInfoManager manager = new ExtraInfoManager();
        private readonly Dictionary<string, ExtraInfoNode> nodes = new Dictionary<string, ExtraInfoNode>();

        public static ExtraInfoManager Manager
        {
            get { return manager; }
        }

        /// <summary>
        /// The node of the path, or null for a path that is in neither tree.
        /// </summary>
        public ExtraInfoNode Find(string path)
        {
            ExtraInfoNode node;
            nodes.TryGetValue(path, out node);
            return node;
        }

        public void Add(ExtraInfoNode node)
        {
            nodes[node.Path] = node;
        }

        public void Clear()
        {
            nodes.Clear();
        }
    }
}
