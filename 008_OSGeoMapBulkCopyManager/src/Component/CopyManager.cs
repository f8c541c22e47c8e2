/*
 * Connects FDO connections, the two trees and a bulk copy's mapping: a DescribeSchema result fills
 * the source tree, and every node path is registered as an ExtraInfoNode in the single
 * ExtraInfoManager. All later lookups go through that path registry, so GenerateSourceTreeView
 * must run before the Apply methods, AddNewProperty or the mapping conversions for a given source.
 * The target tree is cloned from the source tree by the caller, and a target node is found by its
 * source node's path. GetBulkCopyFromTree reads the tick states and target names into the mapping,
 * and ApplyBulkCopyToTree writes a mapping back into the trees.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Fdo.Fdo.Utilities.BulkCopy;
using OSGeo.FDO.Commands;
using OSGeo.FDO.Commands.LongTransaction;
using OSGeo.FDO.Commands.Schema;
using OSGeo.FDO.Connections;
using OSGeo.FDO.Schema;

namespace OSGeo.Map.BulkCopyManager.Component
{
    /// <summary>
    /// Between the FDO connections, the two trees and the bulk copy: builds the trees from a source's
    /// schemas, keeps the target candidates, and turns the ticked tree into the copy's mapping and back.
    /// </summary>
    public static class CopyManager
    {
        public static FeatureSchemaCollection GetSchemas(IConnection connection)
        {
            // Each call runs a fresh DescribeSchema command on the connection, so the result
            // reflects the store's schemas at that moment.
            IDescribeSchema describe = (IDescribeSchema)connection.CreateCommand(CommandType.CommandType_DescribeSchema);
            return describe.Execute();
        }

        public static FeatureSchema GetSchema(FeatureSchemaCollection schemas, string name)
        {
            // A null collection gives null instead of an exception, so callers can chain this with
            // GetClass before any target is chosen.
            return schemas == null ? null : schemas[name];
        }

        public static ClassDefinition GetClass(ClassCollection classes, string name)
        {
            return classes == null ? null : classes[name];
        }

        public static void ApplySchemaCollection(TreeNode node, FeatureSchemaCollection schemas)
        {
            // The node must already be registered, by GenerateSourceTreeView or AddNewProperty,
            // because Find returns null for a path it does not know.
            Find(node).Schemas = schemas;
        }

        public static void ApplyClassCollection(TreeNode node, ClassCollection classes)
        {
            Find(node).Classes = classes;
        }

        public static void ApplyPropertyCollection(TreeNode node, PropertyDefinitionCollection properties)
        {
            Find(node).Properties = properties;
        }

        private static ExtraInfoNode Find(TreeNode node)
        {
            // The node's path within its own tree is the registry key, so a node and its
            // counterpart at the same place share one entry.
            return ExtraInfoManager.Manager.Find(SyncTree.Utility.GetNodePath(node.TreeView, node));
        }

        /// <summary>
        /// Fills the source tree with the connection's schemas, classes and properties, all unticked, and
        /// gives each path its ExtraInfoNode. The target tree is emptied; the caller clones it.
        /// </summary>
        public static void GenerateSourceTreeView(IConnection connection, CheckBoxTreeView source, SyncTreeView target)
        {
            // Clearing drops the entries of any earlier source; every path is added again below.
            ExtraInfoManager.Manager.Clear();
            // BeginUpdate and EndUpdate stop redrawing while the whole tree is rebuilt.
            source.BeginUpdate();
            source.Nodes.Clear();
            // The target is left empty here, since it must end up with the same shape as the
            // finished source tree.
            target.Nodes.Clear();
            foreach (FeatureSchema schema in GetSchemas(connection))
            {
                CheckBoxTreeNode schemaNode = AddNode(source, source.Nodes, schema.Name, NodeType.Schema);
                foreach (ClassDefinition definition in schema.Classes)
                {
                    // Only FDO feature classes become Class nodes; every other class type becomes
                    // a Table node.
                    CheckBoxTreeNode classNode = AddNode(source, schemaNode.Nodes, definition.Name,
                        definition.ClassType == ClassType.ClassType_FeatureClass ? NodeType.Class : NodeType.Table);
                    foreach (PropertyDefinition property in definition.Properties)
                    {
                        // Geometric properties get the Geometry image; all other property kinds,
                        // data ones included, get Property.
                        AddNode(source, classNode.Nodes, property.Name,
                            property.PropertyType == PropertyType.PropertyType_GeometricProperty ? NodeType.Geometry : NodeType.Property);
                    }
                }
            }
            source.EndUpdate();
        }

        private static CheckBoxTreeNode AddNode(TreeView tree, TreeNodeCollection nodes, string name, NodeType type)
        {
            CheckBoxTreeNode node = new CheckBoxTreeNode(name, name, type);
            nodes.Add(node);
            // The entry's TargetName starts equal to the source name, so an untouched node maps to
            // the same name.
            ExtraInfoManager.Manager.Add(new ExtraInfoNode(SyncTree.Utility.GetNodePath(tree, node), type, name));
            return node;
        }

        /// <summary>
        /// Adds to a class a new target property fed from a source property: the property of the given
        /// node, or the first property of the given class. Both trees get the node, ticked, and the target
        /// name is a new one.
        /// </summary>
        public static void AddNewProperty(ExtraInfoNode extraNode, CheckBoxTreeView source, SyncTreeView target)
        {
            // Schema nodes hold no property to copy, so nothing is added for them.
            if (extraNode == null || extraNode.Type == NodeType.Schema)
            {
                return;
            }
            TreeNode from = SyncTree.Utility.FindNode(source, extraNode.Path);
            if (extraNode.Type == NodeType.Class || extraNode.Type == NodeType.Table)
            {
                // For a class or table, the first property is the feeding one; a class without
                // properties gives null and the method returns.
                from = from.Nodes.Count > 0 ? from.Nodes[0] : null;
            }
            if (from == null)
            {
                return;
            }
            ExtraInfoNode fromInfo = ExtraInfoManager.Manager.Find(SyncTree.Utility.GetNodePath(source, from));
            // For a Property or Geometry node, from is the node itself, and its parent is the
            // class that receives the copy.
            TreeNode classNode = from.Parent;
            TreeNode targetClass = SyncTree.Utility.FindNode(target, SyncTree.Utility.GetNodePath(source, classNode));
            string newName = LocalizedStrings.GetString("BulckCopyForm.NewPropertyText");
            // Tries the bare localized text first, then appends 1, 2 and so on; with "New" and
            // "New1" already under the target class, the result is "New2".
            for (int i = 1; ContainsText(targetClass.Nodes, newName); i++)
            {
                newName = LocalizedStrings.GetString("BulckCopyForm.NewPropertyText") + i;
            }

            // A 32-digit GUID makes the Name unique, so the same source property can be added
            // twice. The label still shows the source name, and the entry keeps the source name.
            CheckBoxTreeNode node = new CheckBoxTreeNode(fromInfo.SourceName + Guid.NewGuid().ToString("N"), fromInfo.SourceName, ((CheckBoxTreeNode)from).Type);
            classNode.Nodes.Add(node);
            // The clone keeps the two trees the same shape, so the new node's path also finds its
            // target copy.
            targetClass.Nodes.Add(SyncTree.Utility.CloneNode(node));
            ExtraInfoNode info = new ExtraInfoNode(SyncTree.Utility.GetNodePath(source, node), node.Type, fromInfo.SourceName);
            // The new property offers the same target candidates as the property it copies.
            info.Properties = fromInfo.Properties;
            ExtraInfoManager.Manager.Add(info);
            // SetState ticks the node and recomputes each ancestor's state, so the class and
            // schema become checked or partly checked.
            source.SetState(node, CheckBoxTreeNode.CheckState.Checked);

            TreeNode targetNode = SyncTree.Utility.FindNode(target, info.Path);
            // Only the target label and TargetName take the new name; the source tree keeps
            // showing the source property's name.
            targetNode.Text = newName;
            info.TargetName = newName;
            target.SelectedNode = targetNode;
        }

        private static bool ContainsText(TreeNodeCollection nodes, string text)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Text == text)
                {
                    return true;
                }
            }
            return false;
        }

        public static BulkCopyOptions SetOptions(bool ignoreInsertErrors, bool ignoreUnmatchedData, bool ignoreCoordinateSystem)
        {
            BulkCopyOptions options = BulkCopyOptions.None;
            if (ignoreInsertErrors)
            {
                options |= BulkCopyOptions.IgnoreInsertErrors;
            }
            if (ignoreUnmatchedData)
            {
                options |= BulkCopyOptions.IgnoreUnmatchedData;
            }
            if (ignoreCoordinateSystem)
            {
                options |= BulkCopyOptions.IgnoreCoordinateSystem;
            }
            return options;
        }

        /// <summary>
        /// The keys are fixed strings, and each holds whether its flag is set in options.
        /// </summary>
        public static Dictionary<string, bool> GetOptions(BulkCopyOptions options)
        {
            Dictionary<string, bool> result = new Dictionary<string, bool>();
            result["ignore_insert_errors"] = (options & BulkCopyOptions.IgnoreInsertErrors) != 0;
            result["ignore_unmatched_data"] = (options & BulkCopyOptions.IgnoreUnmatchedData) != 0;
            result["ignore_coordinate_system"] = (options & BulkCopyOptions.IgnoreCoordinateSystem) != 0;
            return result;
        }

        /// <summary>
        /// Replaces the copy's mapping with the ticked schemas, classes and properties of the source tree,
        /// each mapped to its target name.
        /// </summary>
        public static BulkCopy GetBulkCopyFromTree(BulkCopy bulkCopy, CheckBoxTreeView source, SyncTreeView target)
        {
            // The mapping is replaced, not merged, so anything unticked since the last call drops
            // out.
            bulkCopy.MappingSchemas.Clear();
            foreach (CheckBoxTreeNode schemaNode in source.Nodes)
            {
                // Partly checked counts as included; a partly checked class contributes only its
                // ticked properties below.
                if (schemaNode.State == CheckBoxTreeNode.CheckState.Unchecked)
                {
                    continue;
                }
                ExtraInfoNode schemaInfo = Find(schemaNode);
                // TargetName comes from the entry, which is the source name unless it has been
                // renamed.
                SchemaMapping schemaMapping = new SchemaMapping { SourceName = schemaInfo.SourceName, TargetName = schemaInfo.TargetName };
                foreach (CheckBoxTreeNode classNode in schemaNode.Nodes)
                {
                    if (classNode.State == CheckBoxTreeNode.CheckState.Unchecked)
                    {
                        continue;
                    }
                    ExtraInfoNode classInfo = Find(classNode);
                    ClassMapping classMapping = new ClassMapping { SourceName = classInfo.SourceName, TargetName = classInfo.TargetName };
                    foreach (CheckBoxTreeNode propertyNode in classNode.Nodes)
                    {
                        if (propertyNode.State != CheckBoxTreeNode.CheckState.Unchecked)
                        {
                            ExtraInfoNode propertyInfo = Find(propertyNode);
                            classMapping.Properties.Add(new PropertyMapping { SourceName = propertyInfo.SourceName, TargetName = propertyInfo.TargetName });
                        }
                    }
                    schemaMapping.Classes.Add(classMapping);
                }
                bulkCopy.MappingSchemas.Add(schemaMapping);
            }
            return bulkCopy;
        }

        /// <summary>
        /// Ticks the source tree as the copy's mapping says, and only that, and shows its target names.
        /// False when the source lacks an element of the mapping.
        /// </summary>
        public static bool ApplyBulkCopyToTree(BulkCopy bulkCopy, CheckBoxTreeView source, SyncTreeView target)
        {
            bool found = true;
            foreach (CheckBoxTreeNode schemaNode in source.Nodes)
            {
                // Unticking every root unticks the whole tree, so only the mapping's properties
                // end up ticked.
                source.SetState(schemaNode, CheckBoxTreeNode.CheckState.Unchecked);
            }
            List<KeyValuePair<TreeNode, string>> names = new List<KeyValuePair<TreeNode, string>>();
            foreach (SchemaMapping schemaMapping in bulkCopy.MappingSchemas)
            {
                // Nodes are matched by their entry's SourceName, not by node Name. That lets a
                // property added by AddNewProperty, whose Name carries a GUID, still be found.
                TreeNode schemaNode = FindBySource(source.Nodes, schemaMapping.SourceName, null);
                if (schemaNode == null)
                {
                    found = false;
                    // A missing schema skips all of its classes, and the result becomes false.
                    continue;
                }
                names.Add(new KeyValuePair<TreeNode, string>(schemaNode, schemaMapping.TargetName));
                foreach (ClassMapping classMapping in schemaMapping.Classes)
                {
                    TreeNode classNode = FindBySource(schemaNode.Nodes, classMapping.SourceName, null);
                    if (classNode == null)
                    {
                        found = false;
                        continue;
                    }
                    names.Add(new KeyValuePair<TreeNode, string>(classNode, classMapping.TargetName));
                    // Used keeps repeated mappings of one source property on separate nodes: the
                    // first mapping of "Geom" takes the first "Geom" node, and the second takes
                    // the next one.
                    List<TreeNode> used = new List<TreeNode>();
                    foreach (PropertyMapping propertyMapping in classMapping.Properties)
                    {
                        TreeNode propertyNode = FindBySource(classNode.Nodes, propertyMapping.SourceName, used);
                        if (propertyNode == null)
                        {
                            found = false;
                            continue;
                        }
                        used.Add(propertyNode);
                        // Only properties are ticked directly; schemas and classes get their state
                        // from their children. A mapped class with no matching properties
                        // therefore stays unticked, although its target name is still set.
                        source.SetState((CheckBoxTreeNode)propertyNode, CheckBoxTreeNode.CheckState.Checked);
                        names.Add(new KeyValuePair<TreeNode, string>(propertyNode, propertyMapping.TargetName));
                    }
                }
            }
            foreach (KeyValuePair<TreeNode, string> name in names)
            {
                // Names are set only after all ticking is done. A node without a target
                // counterpart still gets its entry's TargetName set.
                Find(name.Key).TargetName = name.Value;
                TreeNode targetNode = SyncTree.Utility.FindNode(target, SyncTree.Utility.GetNodePath(source, name.Key));
                if (targetNode != null)
                {
                    targetNode.Text = name.Value;
                }
            }
            return found;
        }

        private static TreeNode FindBySource(TreeNodeCollection nodes, string sourceName, List<TreeNode> used)
        {
            foreach (TreeNode node in nodes)
            {
                // The first match not already in used wins; a null used means the first match.
                if (Find(node).SourceName == sourceName && (used == null || !used.Contains(node)))
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the connection's long transactions as a reader, which the caller reads.
        /// </summary>
        public static ILongTransactionReader GetVersions(IConnection connection)
        {
            IGetLongTransactions command = (IGetLongTransactions)connection.CreateCommand(CommandType.CommandType_GetLongTransactions);
            return command.Execute();
        }

        public static void ActiveVersion(IConnection connection, string version)
        {
            IActivateLongTransaction command = (IActivateLongTransaction)connection.CreateCommand(CommandType.CommandType_ActivateLongTransaction);
            // The named long transaction becomes the active one on this connection for later
            // commands.
            command.Name = version;
            command.Execute();
        }
    }
}
