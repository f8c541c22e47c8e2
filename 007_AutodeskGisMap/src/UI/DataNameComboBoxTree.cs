/*
 * A drop-down tree that lists the data items of a host database, grouped by feature source,
 * schema, feature class or data table, and extension. It converts between the selected tree node
 * and a QualifiedDataName. Each DataNode subclass wraps one TreeNode and stores itself in that
 * node's Tag, so any tree node leads back to its DataNode. Child node objects keep a link to their
 * parent, and qualified names are built upward along those links. InitializeTree clears and
 * refills the nodes, so selection and lookup find nothing until it has run. DataLayerComboBoxTree
 * groups the content under label nodes and drops feature classes that have no matching data table,
 * using the NodeInserted hook.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Autodesk.Gis.Map.UI;
using Autodesk.Gis.Map;
using System.Reflection;
namespace Autodesk.Gis.Map.UI
{
	/// <summary>
	/// Window message constants and a direct import of the user32 SendMessage function; handles and
	/// parameters are passed as int.
	/// </summary>
	internal struct Win32
	{
		public static int LVM_FIRST = 0x1000;
		public static int LVM_SCROLL = Win32.LVM_FIRST + 20;
		public static int LVM_GETCOLUMNORDERARRAY = Win32.LVM_FIRST + 59;
		public static int WM_PAINT = 0xF;
		public static int WM_HSCROLL = 0x114;
		public static int WM_VSCROLL = 0x115;
		[System.Runtime.InteropServices.DllImportAttribute("User32.dll", EntryPoint = "SendMessage")]
		public static extern int SendMessage(int hWnd, int msg, int wPar, int lPar);
	} ;
	/// <summary>
	/// Base of every tree entry. It owns one TreeNode whose Tag points back at this object, which
	/// is what lets SelectedDataName and FindDataName cast Tag to DataNode. The base QualifiedName
	/// throws FieldAccessException, so each selectable subclass overrides it.
	/// </summary>
	public abstract class DataNode
	{
		protected DataNode(string sName)
		{
			m_Node = new TreeNode(sName);
			m_Node.Tag = this;
		}
		public virtual string Name { get { return m_Node.Text; } }
		public virtual QualifiedDataName QualifiedName { get { throw new FieldAccessException(); } }
		public TreeNode Node { get { return m_Node; } }
		private TreeNode m_Node;
	};

	public class ExtensionNode : DataNode
	{
		public ExtensionNode(FeatureClassNode oFeatureClass, string sName)
			: base(sName)
		{
			m_oFeatureClass = oFeatureClass;
			Node.ImageIndex = 7;
			Node.SelectedImageIndex = 7;
		}
		public FeatureClassNode FeatureClass { get { return m_oFeatureClass; } }
		/// <summary>
		/// A new name is built on each call by walking the parent links: the feature class, its
		/// schema, then that schema's feature source.
		/// </summary>
		public override QualifiedDataName QualifiedName { get { return new ExtensionDataName(m_oFeatureClass.Schema.FeatureSource.Name, m_oFeatureClass.Schema.Name, m_oFeatureClass.Name, Name); } }
		private FeatureClassNode m_oFeatureClass;
	};

	public class LayerNode : DataNode
	{
		public LayerNode(LayerDataName dataName, string sVisibleName)
			: base(sVisibleName)
		{
			m_dataName = dataName;
			Node.ImageIndex = 8;
			Node.SelectedImageIndex = 8;
		}
		/// <summary>
		/// Returns the stored name object itself instead of building a new one, unlike the other
		/// node types.
		/// </summary>
		public override QualifiedDataName QualifiedName { get { return m_dataName; } }
		private LayerDataName m_dataName;
	};

	public class LabelNode : DataNode
	{
		public LabelNode(string sName, int nImageIndex)
			: base(sName)
		{
			Node.ImageIndex = nImageIndex;
			Node.SelectedImageIndex = nImageIndex;
		}
		/// <summary>
		/// The label text is treated as a feature source name with an empty schema.
		/// </summary>
		public override QualifiedDataName QualifiedName { get { return new UnknownDataName(Name, ""); } }
	};

	public class FeatureClassNode : DataNode
	{
		public FeatureClassNode(SchemaNode oSchema, string sName)
			: base(sName)
		{
			m_oSchema = oSchema;
			Node.ImageIndex = 4;
			Node.SelectedImageIndex = 4;
		}
		public SchemaNode Schema { get { return m_oSchema; } }
		/// <summary>
		/// Creates the child and appends its TreeNode under this node, so the order of children
		/// follows the order of calls.
		/// </summary>
		public ExtensionNode AddExtension(string sName)
		{
			ExtensionNode oExtension = new ExtensionNode(this, sName);
			Node.Nodes.Add(oExtension.Node);
			return oExtension;
		}
		public override QualifiedDataName QualifiedName { get { return new FeatureClassDataName(m_oSchema.FeatureSource.Name, m_oSchema.Name, Name); } }
		private SchemaNode m_oSchema;
	};

	public class DataTableNode : DataNode
	{
		public DataTableNode(SchemaNode oSchema, string sName)
			: base(sName)
		{
			m_oSchema = oSchema;
			Node.ImageIndex = 6;
			Node.SelectedImageIndex = 6;
		}
		public SchemaNode Schema { get { return m_oSchema; } }
		public override QualifiedDataName QualifiedName { get { return new DataTableDataName(m_oSchema.FeatureSource.Name, m_oSchema.Name, Name); } }
		private SchemaNode m_oSchema;
	};

	public class SchemaNode : DataNode
	{
		public SchemaNode(FeatureSourceNode oFeatureSource, string sName)
			: base(sName)
		{
			m_oFeatureSource = oFeatureSource;
			Node.ImageIndex = 3;
			Node.SelectedImageIndex = 3;
		}
		public FeatureSourceNode FeatureSource { get { return m_oFeatureSource; } }
		/// <summary>
		/// Yields the feature source plus this schema, which the unknown-name branch of
		/// FindDataName resolves back to this schema node.
		/// </summary>
		public override QualifiedDataName QualifiedName { get { return new UnknownDataName(m_oFeatureSource.Name, Name); } }
		public FeatureClassNode AddFeatureClass(string sName)
		{
			FeatureClassNode oFeatureClass = new FeatureClassNode(this, sName);
			Node.Nodes.Add(oFeatureClass.Node);
			return oFeatureClass;
		}
		public DataTableNode AddDataTable(string sName)
		{
			DataTableNode oDataTable = new DataTableNode(this, sName);
			Node.Nodes.Add(oDataTable.Node);
			return oDataTable;
		}
		private FeatureSourceNode m_oFeatureSource;
	};

	public class FeatureSourceNode : DataNode
	{
		public FeatureSourceNode(string sName)
			: base(sName)
		{
			Node.ImageIndex = 1;
			Node.SelectedImageIndex = 1;
		}
		public SchemaNode AddSchema(string sName)
		{
			SchemaNode oSchema = new SchemaNode(this, sName);
			Node.Nodes.Add(oSchema.Node);
			return oSchema;
		}
		/// <summary>
		/// The empty schema makes the unknown-name branch of FindDataName stop at the feature
		/// source level.
		/// </summary>
		public override QualifiedDataName QualifiedName { get { return new UnknownDataName(Name, ""); } }
	};

	public partial class DataNameComboBoxTree : ComboBoxTree
	{
		public DataNameComboBoxTree(int treeWidth, int treeHeight)
						: base(treeWidth, treeHeight)
		{
			// If setup fails, the partly built control is disposed before the exception is
			// rethrown.
			try
			{
				InitializeComponent();

				BranchSeparator = ":";
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Defaults to a tree width of 0 and a height of 256.
		/// </summary>
		public DataNameComboBoxTree() : this(0, 256) { }

		/// <summary>
		/// Set an image list in the tree
		/// Override in derived classes
		/// </summary>
		public virtual void SetImageList()
		{
			// Slices one bitmap strip from the resources into 16 by 16 images, in order; magenta
			// pixels become transparent.
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager("Autodesk.Gis.Map.UI.DataNameComboBoxTree", this.GetType().Assembly);

			Imagelist = new ImageList();
			Imagelist.ImageSize = new Size(16, 16);
			Bitmap bmap = (Bitmap)resources.GetObject("imagelist");
			Imagelist.Images.AddStrip(bmap);
			Imagelist.TransparentColor = Color.Magenta;
		}

		/// <summary>
		/// Initialize the tree of classes
		/// </summary>
		public virtual unsafe void InitializeTree()
		{
			// Reads the host database pointer from the services object and loads the tree with all
			// six listed options enabled.
			AcDbHostApplicationServices* pService = (AcDbHostApplicationServices*)Module1.acdbHostApplicationServices();
			InitializeTree(*(AcDbDatabase**)((byte*)pService + 8), (int)(DataNameOptions.keFeatureSources | DataNameOptions.keSchemas | DataNameOptions.keFeatureClasses | DataNameOptions.keExtensions | DataNameOptions.keNamedViews | DataNameOptions.keDataTables));
		}

		/// <summary>
		/// Initialize the tree of classes for database
		/// </summary>
		public virtual unsafe void InitializeTree(AcDbDatabase* pfsm, int lStyleBits)
		{
			// First remove any existing nodes in the ComboBox tree
			Nodes.Clear();

			// FIRST: Load all the feature sources
			AddFeatureSources(Nodes, pfsm, lStyleBits);
		}

		/// <summary>
		/// The selected data name
		/// </summary>
		public QualifiedDataName SelectedDataName
		{
			// Returns null when nothing is selected; otherwise the selected node's name, which
			// most node types build afresh on each call.
			get { return (SelectedNode == null) ? null : ((DataNode)(SelectedNode.Tag)).QualifiedName; }
			set
			{
				// A null value clears the text but leaves SelectedNode as it was. A name that is
				// not found in the tree changes nothing.
				if (value != null)
				{
					DataNode dataNode = FindDataName(value);
					if (dataNode != null)
					{
						if (dataNode.Node != null)
						{
							SelectedNode = dataNode.Node;
							// The text is reset from the full path so the closed combo box shows
							// the new selection.
							Text = SelectedNodeFullPath;
						}
					}
				}
				else
				{
					Text = String.Empty;
				}
			}
		}

		/// <summary>
		/// Find the node for a particular data name in the combo box
		/// </summary>
		/// <param name="o"> Qualified data name</param>
		/// <returns>
		/// Node that contains the class or null if not found
		/// </returns>
		public DataNode FindDataName(QualifiedDataName o)
		{
			// Walks down one level per name part, matching child text exactly, and returns null as
			// soon as a level is missing. A null input returns null. Layer and property names are
			// not handled and throw NotImplementedException.
			if (o != null) switch (o.DataNameType)
				{
					case QualifiedDataName.Type.keUnknown:
						{
							TreeNode featureSourceNode = FindChildNode(DataNameRoots(o), o.FeatureSource);
							if (featureSourceNode == null) return null;
							// An empty schema means the name refers to the feature source itself.
							if (o.Schema.Length > 0)
							{
								featureSourceNode = FindChildNode(featureSourceNode.Nodes, o.Schema);
								if (featureSourceNode == null) return null;
							}
							return (DataNode)featureSourceNode.Tag;
						}
					case QualifiedDataName.Type.keDataTable:
						{
							DataTableDataName oDataTable = (DataTableDataName)o;
							TreeNode featureSourceNode = FindChildNode(DataNameRoots(o), oDataTable.FeatureSource);
							if (featureSourceNode == null) return null;
							TreeNode schemaNode = FindChildNode(featureSourceNode.Nodes, oDataTable.Schema);
							if (schemaNode == null) return null;
							TreeNode dataTableNode = FindChildNode(schemaNode.Nodes, oDataTable.DataTable);
							if (dataTableNode == null) return null;
							return (DataNode)dataTableNode.Tag;
						}
					case QualifiedDataName.Type.keFeatureClass:
						{
							FeatureClassDataName oClass = (FeatureClassDataName)o;
							TreeNode featureSourceNode = FindChildNode(DataNameRoots(o), oClass.FeatureSource);
							if (featureSourceNode == null) return null;
							TreeNode schemaNode = FindChildNode(featureSourceNode.Nodes, oClass.Schema);
							if (schemaNode == null) return null;
							// Feature class names keep the class in the DataTable slot, so this is
							// the class name.
							TreeNode featureClassNode = FindChildNode(schemaNode.Nodes, oClass.DataTable);
							if (featureClassNode == null) return null;
							return (DataNode)featureClassNode.Tag;
						}
					case QualifiedDataName.Type.keExtension:
						{
							ExtensionDataName oExtension = (ExtensionDataName)o;
							TreeNode featureSourceNode = FindChildNode(DataNameRoots(o), oExtension.FeatureSource);
							if (featureSourceNode == null) return null;
							TreeNode schemaNode = FindChildNode(featureSourceNode.Nodes, oExtension.Schema);
							if (schemaNode == null) return null;
							TreeNode featureClassNode = FindChildNode(schemaNode.Nodes, oExtension.FeatureClass);
							if (featureClassNode == null) return null;
							TreeNode extensionNode = FindChildNode(featureClassNode.Nodes, oExtension.Extension);
							if (extensionNode == null) return null;
							return (DataNode)extensionNode.Tag;

						}
					default:
						throw new NotImplementedException();
				}
			return null;
		}

		/// <summary>
		/// Clean up the tree's resources
		/// </summary>
		private void CleanUpTree()
		{
			if (components != null) components.Dispose();
		}

		/// <summary>
		/// A linear scan with an exact, case-sensitive text comparison. With duplicate texts the
		/// first match wins; null is returned when nothing matches.
		/// </summary>
		protected TreeNode FindChildNode(TreeNodeCollection nodes, string sKey)
		{
			int n = nodes.Count;
			for (int i = 0; i < n; ++i)
			{
				TreeNode oNode = nodes[i];
				if (oNode.Text == sKey) return oNode;
			}
			return null;
		}

		protected FeatureSourceNode AddFeatureSource(TreeNodeCollection nodes, string sName)
		{
			FeatureSourceNode oFeatureSource = new FeatureSourceNode(sName);
			nodes.Add(oFeatureSource.Node);
			return oFeatureSource;
		}

		/// <summary>
		/// Hook called with each new node; returning false rejects it. The base keeps every node.
		/// The bool is marshalled as one byte.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected virtual bool NodeInserted(ref DataNode newNode)
		{
			return true;
		}

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Windows.Forms Designer Methods

		/// <summary>
		/// Method created with Win.Forms Designer.
		/// </summary>
		private void InitializeComponent()
		{
			//
			// DataNameComboBoxTree
			//
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "DataNameComboBoxTree";
			this.ResumeLayout(false);

		}

		#endregion

		#region Control Routines

		/// <summary>
		/// Clean up the form and its resources
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// This class's resources are released first, and the finally block makes sure base
			// disposal still runs if that throws.
			if (disposing)
			{
				try
				{
					CleanUpTree();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion
	};

	public partial class DataLayerComboBoxTree : DataNameComboBoxTree
	{
		#region Constructors/Destructors
		public DataLayerComboBoxTree(int treeWidth, int treeHeight)
						: base(treeWidth, treeHeight) { }
		/// <summary>
		/// Chains to the base parameterless constructor, so the same 0 by 256 default applies.
		/// </summary>
		public DataLayerComboBoxTree() { }
		#endregion

		/// <summary>
		/// Clean up the tree's resources
		/// </summary>
		private void CleanUpTree()
		{
		}

		/// <summary>
		/// Initialize the tree of classes
		/// </summary>
		public override unsafe void InitializeTree(AcDbDatabase* pfsm, int lStyleBits)
		{
			// The filter list is emptied first so that data tables from an earlier load cannot let
			// classes through.
			m_classFilterList.Clear();
			AbsoluteChildrenSelectableOnly = true;

			// First remove any existing nodes in the ComboBox tree
			Nodes.Clear();

			// Display root lines.
			Tree.ShowRootLines = true;

			// With a null database the tree stays empty after the clear.
			if (pfsm != (AcDbDatabase*)0)
			{
				// Need to do filtering manually by first getting all the data tables, and then all the classes
				// then just remove all classes that aren't in the data tables.
				System.Resources.ResourceManager resources = new System.Resources.ResourceManager("Autodesk.Gis.Map.UI.DataNameComboBoxTree", this.GetType().Assembly);

				// Add layers to tree
				LabelNode layersNode = new LabelNode(resources.GetString("StringLayers"), 8);
				Nodes.Add(layersNode.Node);
				AddLayers(layersNode.Node.Nodes, pfsm, lStyleBits);
				// A group with no direct children is removed instead of shown empty; only the
				// layers group is expanded.
				if (layersNode.Node.GetNodeCount(false) == 0) Nodes.Remove(layersNode.Node);
				else layersNode.Node.Expand();

				// Add data tables to tree
				LabelNode dataTablesNode = new LabelNode(resources.GetString("StringDataTables"), 6);
				Nodes.Add(dataTablesNode.Node);
				// Data tables are loaded before classes. So if NodeInserted records them as they
				// are added, the filter list is complete before any class is checked.
				AddFeatureSources(dataTablesNode.Node.Nodes, pfsm, (int)(DataNameOptions.keNamedViews | DataNameOptions.keDataTables));
				if (dataTablesNode.Node.GetNodeCount(false) == 0) Nodes.Remove(dataTablesNode.Node);

				// Add classes to tree
				LabelNode classesNode = new LabelNode(resources.GetString("StringUnfilteredClasses"), 4);
				Nodes.Add(classesNode.Node);
				// Classes and extensions go into their own group, and each class is checked
				// against the recorded data tables.
				AddFeatureSources(classesNode.Node.Nodes, pfsm, (int)(DataNameOptions.keFeatureClasses | DataNameOptions.keExtensions));
				if (classesNode.Node.GetNodeCount(false) == 0) Nodes.Remove(classesNode.Node);

				// Cleared again once loading is done, since the list only serves this one build.
				m_classFilterList.Clear();
			}
		}

		public override string Text
		{
			// Repaints after each change so the shown text updates at once.
			set { base.Text = value; Refresh(); }
			get { return base.Text; }
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool NodeInserted(ref DataNode newNode)
		{
			// Only feature classes are filtered; every other node type is kept as inserted. Each data
			// table is recorded in the filter list that the classes are then matched against.
			if (newNode.QualifiedName.DataNameType == QualifiedDataName.Type.keDataTable)
				m_classFilterList.Add((DataTableDataName)newNode.QualifiedName);
			// Example: with data table Roads in schema S of source FS recorded, the feature class
			// FS, S, Roads is kept, while a class Rivers in the same schema is removed. All three
			// parts must be equal, and the comparison is case-sensitive.
			if (newNode.QualifiedName.DataNameType == QualifiedDataName.Type.keFeatureClass)
			{
				DataTableDataName pClass = newNode.QualifiedName as DataTableDataName;
				if (pClass == null) return false;
				foreach (DataTableDataName f in m_classFilterList)
				{
					if ((f.DataTable == pClass.DataTable) && (f.Schema == pClass.Schema) && (f.FeatureSource == pClass.FeatureSource))
					{
						return true;
					}
				}
				// The rejected class is detached from its parent before false is returned.
				newNode.Node.Remove();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Clean up the form and its resources
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					// Runs this class's empty CleanUpTree. The base Dispose(true) then runs the
					// base class's own CleanUpTree, since private methods are not overridden.
					CleanUpTree();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// Data table names seen during the current InitializeTree call; filled and cleared only
		/// there and in NodeInserted.
		/// </summary>
		private readonly System.Collections.Generic.List<DataTableDataName> m_classFilterList = new System.Collections.Generic.List<DataTableDataName>();
	};
}
