/*
 * Builds and edits a project tree of tabs, sections and fields that follows an XML configuration
 * document. Each node keeps a type name, its bare name and its XML element. Its Tag holds a panel
 * controller, whose panel is added to a host panel when one is given. LoadTreeFromXml sets aside
 * malformed elements, renames duplicate names (compared case-insensitively) and makes sure at
 * least one tab and one section exist. It then places data-table fields missing from the XML under
 * the last section. Moving and removing nodes rely on nextParallelNode and prevParallelNode, which
 * find the neighbouring node at the same depth, even across parent boundaries.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Xml;
using System.Collections;
using AudConfig;

namespace DalvaTor
{
	public class DalvaTorTreeNode : TreeNode
	{
		/// <summary>
		/// Holds "Project", "Tab", "Section" or "Field" as assigned in this class; ActualText,
		/// GetLastNode, ContainFieldNode and the parent lookups branch on it.
		/// </summary>
		private string   typeName;
		/// <summary>
		/// The name without its type prefix; sibling name checks compare this field
		/// case-insensitively, not Text.
		/// </summary>
		private string   actualText;
		private XmlNode  localXmlNode;
		/// <summary>
		/// Created only by LoadTreeFromXml, so IllegalXmlNodes must not be read on this node before
		/// that call.
		/// </summary>
		private ArrayList illegalXmlNodes;

		public DalvaTorTreeNode(string text): base(text) {}
		
		public string TypeName
		{
			get { return typeName; }
			set { typeName = value; }
		}

		public string ActualText
		{
			get { return actualText; }
			set {
				actualText = value;
				// The prefix is read when the value is assigned, so TypeName has to be set first.
				// For example, TypeName "Tab" then ActualText "Main" shows "Tab: Main", while the
				// project node shows just its name.
				if (typeName == "Project")
				{
					this.Text = actualText;
					return;
				}
				this.Text = typeName + ": " + value;
			}
		}

		public XmlNode LocalXmlNode
		{
			get { return localXmlNode; }
			set { localXmlNode = value; }
		}

		public XmlNode[] IllegalXmlNodes
		{
			// Copies the list into a new array, so callers cannot change the stored list through
			// the result.
			get { return (XmlNode[]) illegalXmlNodes.ToArray(typeof(XmlNode)); }
		}

		/// <summary>
		/// Acts only on the project node, and only once a section exists. Each row of the Field
		/// table whose id matches no Field node anywhere in the tree (compared case-insensitively)
		/// gets a new field element carrying only its id. It also gets a Field tree node, added
		/// under the last section that GetLastNode finds.
		/// </summary>
		private void loadUnattachedField(DalvaTorData dalvaTorData, Panel dataPanel)
		{
			TreeNode lastSectionNode = GetLastNode("Section");
			XmlNode  allFieldXmlNode = LocalXmlNode;
			if (typeName == "Project" && lastSectionNode != null)
			{
				DataTable fieldTable = dalvaTorData.FieldSet.Tables["Field"];
				foreach (DataRow fieldRow in fieldTable.Rows)
				{
					if (!ContainFieldNode(fieldRow["id"].ToString()))
					{
						// The element is created from the project's document but is not appended
						// to it here.
						XmlNode fieldXmlNode = allFieldXmlNode.OwnerDocument.CreateNode(XmlNodeType.Element, "field", "");
						XmlAttribute idAttribute = allFieldXmlNode.OwnerDocument.CreateAttribute("id");
						idAttribute.Value = fieldRow["id"].ToString();
						fieldXmlNode.Attributes.Append(idAttribute);

						DalvaTorTreeNode fieldTreeNode = new DalvaTorTreeNode("Field: " + fieldRow["name"].ToString());
						// These lines set the fields directly and bypass the ActualText setter, so
						// Text keeps the constructor's "Field: name" form.
						fieldTreeNode.typeName = "Field";
						fieldTreeNode.actualText = fieldRow["name"].ToString();
						fieldTreeNode.LocalXmlNode = fieldXmlNode;
            					DalvaTorFieldPanelController fieldPanelController = new DalvaTorFieldPanelController();
						fieldPanelController.LocalTreeNode = fieldTreeNode;
						fieldPanelController.FieldId = fieldRow["id"].ToString();
						fieldPanelController.ConfigData = dalvaTorData;
						fieldTreeNode.Tag = fieldPanelController;
						if (dataPanel != null)
						{
							dataPanel.Controls.Add(fieldPanelController.Panel);
						}
						lastSectionNode.Nodes.Add(fieldTreeNode);
					}
				}
			}
		}
		
		
		/// <summary>
		/// Rebuilds this node as the project root: clears the children and the illegal list, then
		/// walks the tab, section and field elements. For each it builds a typed tree node and a
		/// controller, and adds the controller's panel to dataPanel when one is given.
		/// </summary>
		public void LoadTreeFromXml(DalvaTorData dalvaTorData, Panel dataPanel)
		{
			this.Nodes.Clear();
			XmlNode  rootXmlNode = dalvaTorData.RootNode;
			this.TypeName    = "Project";
			// The root element must carry a name attribute, or this line dereferences null.
			this.ActualText  = rootXmlNode.Attributes["name"].Value;
			this.LocalXmlNode = rootXmlNode;
			DalvaTorProjectPanelController projectPanelController = new DalvaTorProjectPanelController();
			projectPanelController.LocalTreeNode = this;
			this.Tag = projectPanelController;
			this.illegalXmlNodes = new ArrayList();
			if (dataPanel != null)
			{
				dataPanel.Controls.Add(projectPanelController.Panel);
			}
			// Only the element children of the root's config child are read as tabs.
			XmlNodeList tabXmlNodes = rootXmlNode.SelectNodes("config/*");
			foreach (XmlNode tab in tabXmlNodes)
			{
				// The element name is compared case-insensitively. Any other element, or a tab
				// with a missing or empty name, is set aside rather than loaded.
				if (!tab.Name.ToLower().Equals("tab") || tab.Attributes["name"] == null || tab.Attributes["name"].Value == "")
				{
					illegalXmlNodes.Add(tab);
					continue;
				}
				string tabName = tab.Attributes["name"].Value;
				// A tab whose name duplicates another (case-insensitively) gets a replacement
				// name, and the XML attribute is rewritten so the tree and the document agree.
				if (this.ContainChildNode(tabName))
				{
					tabName = this.GetUnusedChildName(tabName);
					tab.Attributes["name"].Value = tabName;
				}
				DalvaTorTreeNode tabTreeNode = new DalvaTorTreeNode("Tab: " + tabName);
				tabTreeNode.TypeName = "Tab";
				tabTreeNode.ActualText = tabName;
				tabTreeNode.LocalXmlNode = tab;
				DalvaTorTabPanelController tabPanelController = new DalvaTorTabPanelController();
				tabPanelController.LocalTreeNode = tabTreeNode;
				tabTreeNode.Tag = tabPanelController;
				if (dataPanel != null)
				{
					dataPanel.Controls.Add(tabPanelController.Panel);
				}
				// The tab is attached before its children are checked, so the break below must
				// detach it again, along with any sections already built under it.
				this.Nodes.Add(tabTreeNode);
				XmlNodeList sectionXmlNodes = tab.SelectNodes("*");
				foreach (XmlNode section in sectionXmlNodes)
				{
					// A single child that is not a valid section discards the whole tab; the rules
					// are the same as for tabs but use the title attribute.
					if (!section.Name.ToLower().Equals("section") || section.Attributes["title"] == null || section.Attributes["title"].Value == "")
					{
						this.Nodes.Remove(tabTreeNode);
						illegalXmlNodes.Add(tab);
						break;
					}
					string sectionTitle = section.Attributes["title"].Value;
					if (tabTreeNode.ContainChildNode(sectionTitle))
					{
						sectionTitle = tabTreeNode.GetUnusedChildName(sectionTitle);
						section.Attributes["title"].Value = sectionTitle;
					}
					DalvaTorTreeNode sectionTreeNode = new DalvaTorTreeNode("Section: " + sectionTitle);
					sectionTreeNode.TypeName = "Section";
					sectionTreeNode.ActualText = sectionTitle;
					sectionTreeNode.LocalXmlNode = section;
					DalvaTorSectionPanelController sectionPanelController = new DalvaTorSectionPanelController();
					sectionPanelController.LocalTreeNode = sectionTreeNode;
					sectionTreeNode.Tag = sectionPanelController;
					if (dataPanel != null)
					{
						dataPanel.Controls.Add(sectionPanelController.Panel);
					}
					tabTreeNode.Nodes.Add(sectionTreeNode);
					// This XPath matches only child elements named exactly field, so other
					// children of a section are skipped without being recorded.
					XmlNodeList fieldXmlNodes = section.SelectNodes("field");
					foreach (XmlNode field in fieldXmlNodes)
					{
						// A field without a name or id attribute is set aside; a field row of its id is
						// placed again by loadUnattachedField.
						if (field.Attributes["name"] == null || field.Attributes["id"] == null)
						{
							illegalXmlNodes.Add(field);
							continue;
						}
						string fieldName = field.Attributes["name"].Value;
						if (sectionTreeNode.ContainChildNode(fieldName))
						{
							fieldName = sectionTreeNode.GetUnusedChildName(fieldName);
							field.Attributes["name"].Value = fieldName;
							// Renaming a duplicate field also renames its data row when the id is
							// found, so the field data stays in step with the tree.
							DataRow fieldRow = dalvaTorData.GetFieldRowById(field.Attributes["id"].Value);
							if (fieldRow != null)
							{
								fieldRow["name"] = fieldName;
							}
						}
						DalvaTorTreeNode fieldTreeNode = new DalvaTorTreeNode("Field: " + fieldName);
						fieldTreeNode.TypeName = "Field";
						fieldTreeNode.ActualText = fieldName;
						fieldTreeNode.LocalXmlNode = field;
            					DalvaTorFieldPanelController fieldPanelController = new DalvaTorFieldPanelController();
						fieldPanelController.LocalTreeNode = fieldTreeNode;
						fieldPanelController.FieldId = field.Attributes["id"].Value;
						fieldPanelController.ConfigData = dalvaTorData;
						fieldTreeNode.Tag = fieldPanelController;
						if (dataPanel != null)
						{
							dataPanel.Controls.Add(fieldPanelController.Panel);
						}
						sectionTreeNode.Nodes.Add(fieldTreeNode);
					}
				}
			}
			// Guarantees at least one tab; the new tab's element is not inserted into the XML
			// document.
			if (GetTabNodeCount() == 0)
			{
				TreeNode newTabNode = CreateTabNode("General", dataPanel, rootXmlNode);
				this.Nodes.Add(newTabNode);
			}
			// GetSectionNodeCount sums the children of every tab, so this branch runs only when no
			// tab has a section; the default section goes to the first tab.
			if (GetSectionNodeCount() == 0)
			{
				TreeNode newSectionNode = CreateSectionNode("General Information", dataPanel, rootXmlNode);
				FirstNode.Nodes.Add(newSectionNode);
			}
			// Runs last so that a section surely exists for the fields the XML did not place.
			loadUnattachedField(dalvaTorData, dataPanel);
		}
		
		/// <summary>
		/// Checks direct children only, comparing ActualText case-insensitively; children that are
		/// plain TreeNodes are ignored.
		/// </summary>
		public bool ContainChildNode(string actualText)
		{
			foreach(TreeNode treeNode in this.Nodes)
			{
				if (treeNode is DalvaTorTreeNode && ((DalvaTorTreeNode) treeNode).actualText.ToLower() == actualText.ToLower())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Skips exceptNode so that MoveNode does not count the moving node against itself. Unlike
		/// the overload above, this one casts every child to DalvaTorTreeNode.
		/// </summary>
		public bool ContainChildNode(string actualText, DalvaTorTreeNode exceptNode)
		{
			foreach(TreeNode treeNode in this.Nodes)
			{
				if (treeNode != exceptNode && ((DalvaTorTreeNode) treeNode).actualText.ToLower() == actualText.ToLower())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The level counter drops once per child visited and is passed down as it stands, not once
		/// per depth. Trace with level 2 on children A and B: A lowers it to 1 and is not compared,
		/// and the call on A compares only A's first child. B then lowers it to 0 and is compared.
		/// Later children push it negative and are never compared.
		/// </summary>
		public bool ContainLevelNode(string actualText, int level)
		{
			foreach(TreeNode treeNode in this.Nodes)
			{
				DalvaTorTreeNode nextNode = (DalvaTorTreeNode) (treeNode);
				level--;
				if (level == 0 && (nextNode).actualText.ToLower() == actualText.ToLower())
				{
					return true;
				}
				else if ((nextNode).ContainLevelNode(actualText, level))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Searches the whole subtree depth-first, excluding this node itself, for a Field node
		/// whose element id equals id case-insensitively. Every child must be a DalvaTorTreeNode
		/// with an XML node set.
		/// </summary>
		public bool ContainFieldNode(string id)
		{
			foreach(TreeNode treeNode in this.Nodes)
			{
				DalvaTorTreeNode dalvaTorTreeNode = (DalvaTorTreeNode) (treeNode);
				XmlNode       xmlNode          = dalvaTorTreeNode.LocalXmlNode;
				if (dalvaTorTreeNode.typeName == "Field" && xmlNode.Attributes["id"] != null && xmlNode.Attributes["id"].Value.ToLower() == id.ToLower())
				{
					return true;
				}
				
				if (dalvaTorTreeNode.ContainFieldNode(id))
				{
					return true;
				}
			}
			return false;
		}

        	/// <summary>
        	/// Finds the next node at the same depth as node: its next sibling, or else, climbing
        	/// one ancestor at a time, the node that many levels down in a later sibling of that
        	/// ancestor. For example, a section that is last in its tab yields the first section of
        	/// the next tab that has one. Returns null when nothing follows.
        	/// </summary>
        	private TreeNode nextParallelNode(TreeNode node)
		{
			int level  = 0;
			// level is still 0 here, so only NextNode decides this branch.
			if (node.NextNode != null && level == 0)
			{
				return node.NextNode;
			}
			
			while (node.Parent != null)
			{
				TreeNode parentNode = node.Parent;
				level++;

				while (parentNode.NextNode != null)
				{
					parentNode = parentNode.NextNode;
					TreeNode nextParallelNode;
					nextParallelNode = firstLevelNode(parentNode, level);
					if (nextParallelNode != null)
					{
						return nextParallelNode;
					}
				}
				node = node.Parent;
			}
			
			return null;
		}

		/// <summary>
		/// As in ContainLevelNode, level drops once per child visited. With level 1 this returns
		/// rootNode's first child, or null when rootNode has none.
		/// </summary>
		private TreeNode firstLevelNode(TreeNode rootNode, int level)
		{
			TreeNode treeNode = rootNode.FirstNode;
			while(treeNode != null)
			{
				level--;
				if (level == 0)
				{
					return treeNode;
				}
				TreeNode traceNode = firstLevelNode(treeNode, level);
				if (traceNode != null)
				{
					return traceNode;
				}
				treeNode = treeNode.NextNode;
			}
			return null;
		}
		
		/// <summary>
		/// Mirror of nextParallelNode searching backward: the previous sibling, or else the last
		/// node at the same depth in an earlier sibling of an ancestor. An example is the last
		/// section of the nearest earlier tab that has one.
		/// </summary>
		private TreeNode prevParallelNode(TreeNode node)
		{
			int level  = 0;
			if (node.PrevNode != null && level == 0)
			{
				return node.PrevNode;
			}
			
			while (node.Parent != null)
			{
				TreeNode parentNode = node.Parent;
				level++;

				while (parentNode.PrevNode != null)
				{
					parentNode = parentNode.PrevNode;
					TreeNode prevParallelNode;
					prevParallelNode = lastLevelNode(parentNode, level);
					if (prevParallelNode != null)
					{
						return prevParallelNode;
					}
				}
				node = node.Parent;
			}
			
			return null;
		}

		/// <summary>
		/// Mirror of firstLevelNode, starting from LastNode and stepping through PrevNode; with
		/// level 1 it returns the last child.
		/// </summary>
		private TreeNode lastLevelNode(TreeNode rootNode, int level)
		{
			TreeNode treeNode = rootNode.LastNode;
			while(treeNode != null)
			{
				level--;
				if (level == 0)
				{
					return treeNode;
				}
				TreeNode traceNode = lastLevelNode(treeNode, level);
				if (traceNode != null)
				{
					return traceNode;
				}
				treeNode = treeNode.PrevNode;
			}
			return null;
		}

		/// <summary>
		/// The node must be in a TreeView, since BeginUpdate is called on it. Remove runs before
		/// Insert, so for a move within one parent, dstIndex refers to the list without this node.
		/// </summary>
		public bool MoveNode(DalvaTorTreeNode srcParentNode, DalvaTorTreeNode dstParentNode, int dstIndex)
		{
			// A case-insensitive clash with any other child of the destination cancels the move
			// and shows a message.
			if (dstParentNode.ContainChildNode(this.actualText, this)) 
			{
				MessageBox.Show("Cannot move this node, a node with the same name already exists.", "Error Moving Node", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
			TreeView.BeginUpdate();
			srcParentNode.Nodes.Remove(this);
			dstParentNode.Nodes.Insert(dstIndex, this);
			TreeView.EndUpdate();
			return true;
		}

		/// <summary>
		/// The root cannot move. Otherwise the result is true when there is a next sibling, or a
		/// next node at the parent's depth to move into, matching the choice MoveDown makes.
		/// </summary>
		public bool CanMoveDown()
		{
			if (this.Parent != null)
			{
				TreeNode parentNode  = this.Parent;
				if (this.NextNode != null)
				{
					return true;
				}
				else
				{
					TreeNode nextParallelNode = this.nextParallelNode(parentNode);
					if (nextParallelNode != null)
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}
		
		public void MoveDown()
		{
			if (this.Parent != null)
			{
				TreeNode parentNode  = this.Parent;
				if (this.NextNode != null)
				{
					// The index is taken before removal. With this at 0 and the next sibling at 1,
					// removing this shifts the sibling to 0, and inserting at 1 swaps the two.
					int dstIndex = parentNode.Nodes.IndexOf(this.NextNode);
					if (!MoveNode((DalvaTorTreeNode) parentNode, (DalvaTorTreeNode) parentNode, dstIndex))
					{
						return;
					}
				}
				else
				{
					// With no next sibling, the node becomes the first child of the next parallel
					// parent; for example, a field that is last in its section goes to the top of
					// the following section.
					TreeNode nextParallelNode = this.nextParallelNode(parentNode);
					if (nextParallelNode != null)
					{
						if (!MoveNode((DalvaTorTreeNode) parentNode, (DalvaTorTreeNode) nextParallelNode, 0))
						{
							return;
						}
					}
				}
				if (!this.IsExpanded)
				{
					this.ExpandAll();
				}
				if (TreeView != null)
				{
					TreeView.SelectedNode = this;
					TreeView.Focus();
				}
			}
		}
		
		/// <summary>
		/// Mirror of CanMoveDown, using the previous sibling or the previous parallel parent.
		/// </summary>
		public bool CanMoveUp()
		{
			if (this.Parent != null)
			{
				TreeNode parentNode  = this.Parent;
				if (this.PrevNode != null)
				{
					return true;
				}
				else
				{
					TreeNode prevParallelNode = this.prevParallelNode(parentNode);
					if (prevParallelNode != null)
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}
		
		public void MoveUp()
		{
			if (this.Parent != null)
			{
				TreeNode parentNode  = this.Parent;
				if (this.PrevNode != null)
				{
					// With this at 2 and the previous sibling at 1, removal leaves the sibling at
					// 1, and inserting at 1 puts this just before it.
					int dstIndex = parentNode.Nodes.IndexOf(this.PrevNode);
					if (!MoveNode((DalvaTorTreeNode) parentNode, (DalvaTorTreeNode) parentNode, dstIndex))
					{
						return;
					}
				}
				else
				{
					TreeNode prevParallelNode = this.prevParallelNode(parentNode);
					if (prevParallelNode != null)
					{
						// Inserting at Nodes.Count makes this the last child of the previous
						// parallel parent.
						if (!MoveNode((DalvaTorTreeNode) parentNode, (DalvaTorTreeNode) prevParallelNode, prevParallelNode.Nodes.Count))
						{
							return;
						}
					}
				}
				if (!this.IsExpanded)
				{
					this.ExpandAll();
				}
				if (TreeView != null)
				{
					TreeView.SelectedNode = this;
					TreeView.Focus();
				}
			}
		}
		
		
		/// <summary>
		/// Maps a field to its section and a section to itself; any other type, or null, gives
		/// null.
		/// </summary>
		public TreeNode SectionParentNode(DalvaTorTreeNode node)
		{
			if (node == null)
			{
				return null;
			}

			if (node.typeName == "Field")
			{
				return node.Parent;
			}
			else if (node.typeName == "Section")
			{
				return node;
			}
			return null;
		}
		
		/// <summary>
		/// Maps a field to its grandparent tab, a section to its parent tab and a tab to itself;
		/// the project, or null, gives null.
		/// </summary>
		public TreeNode TabParentNode(DalvaTorTreeNode node)
		{
			if (node == null)
			{
				return null;
			}

			if (node.typeName == "Field")
			{
				return node.Parent.Parent;
			}
			else if (node.typeName == "Section")
			{
				return node.Parent;
			}
			else if (node.typeName == "Tab")
			{
				return node;
			}
			return null;
		}

		/// <summary>
		/// Builds a detached tab node with its controller and a new tab element carrying the name;
		/// the caller places the tree node. The ActualText setter replaces the constructor text,
		/// giving "Tab: name".
		/// </summary>
		public DalvaTorTreeNode CreateTabNode(string tabName, Panel dataPanel, XmlNode rootXmlNode)
		{
			DalvaTorTreeNode newTabNode = new DalvaTorTreeNode("Tab:" + tabName);
			newTabNode.TypeName       = "Tab";
			newTabNode.ActualText     = tabName;
			DalvaTorTabPanelController  tabPanelController = new DalvaTorTabPanelController();
			tabPanelController.LocalTreeNode = newTabNode;
			newTabNode.Tag            = tabPanelController;
			// dataPanel may be null here, as in LoadTreeFromXml; no panel is added then.
			if (dataPanel != null)
			{
				dataPanel.Controls.Add(tabPanelController.Panel);
			}
				
			// The element is created from the root's document but is not inserted into it here.
			XmlNode tabXmlNode = rootXmlNode.OwnerDocument.CreateNode(XmlNodeType.Element, "tab", "");
			tabXmlNode.Attributes.Append(rootXmlNode.OwnerDocument.CreateAttribute("name"));
			tabXmlNode.Attributes["name"].Value = tabName;
			newTabNode.LocalXmlNode   = tabXmlNode;
			return newTabNode;
		}
			
		/// <summary>
		/// Names the tab New_Tab0, New_Tab1 and so on, taking the first name unused among this
		/// node's children. It inserts the tab after the tab that holds node; for example, a field
		/// selected in the tab at index 1 puts the new tab at index 2. Without a tab parent, the
		/// tab is appended.
		/// </summary>
		public void NewTabNode(TreeNode node, Panel dataPanel, XmlNode rootXmlNode)
		{
			int  dstIndex;
			TreeNode tabParentNode = TabParentNode((DalvaTorTreeNode) node);
			string tabName;
			int i = 0;
			do
			{
				tabName    = string.Format("New_Tab{0}", i);
				i++;
			}
			while (ContainChildNode(tabName));
			DalvaTorTreeNode newTabNode    = CreateTabNode(tabName, dataPanel, rootXmlNode);
			if (tabParentNode != null)
			{
				// The index is taken in the tab's own parent but the insert goes into this node's
				// children, so this node is expected to be that parent, the project.
				dstIndex = tabParentNode.Parent.Nodes.IndexOf(tabParentNode) + 1;
			}
			else
			{
				dstIndex = this.Nodes.Count;
			}
			this.Nodes.Insert(dstIndex, newTabNode);
			if (TreeView != null)
			{
				TreeView.SelectedNode = newTabNode;
				TreeView.Focus();
			}
		}
		
		public DalvaTorTreeNode CreateSectionNode(string sectionName, Panel dataPanel, XmlNode rootXmlNode)
		{
			DalvaTorTreeNode newSectionNode = new DalvaTorTreeNode("Section:" + sectionName);
			newSectionNode.TypeName       = "Section";
			newSectionNode.ActualText     = sectionName;
			DalvaTorSectionPanelController  sectionPanelController = new DalvaTorSectionPanelController();
			sectionPanelController.LocalTreeNode = newSectionNode;
			newSectionNode.Tag            = sectionPanelController;
			if (dataPanel != null)
			{
				dataPanel.Controls.Add(sectionPanelController.Panel);
			}
				
			XmlNode sectionXmlNode = rootXmlNode.OwnerDocument.CreateNode(XmlNodeType.Element, "section", "");
			sectionXmlNode.Attributes.Append(rootXmlNode.OwnerDocument.CreateAttribute("title"));
			sectionXmlNode.Attributes["title"].Value = sectionName;
			newSectionNode.LocalXmlNode   = sectionXmlNode;
			return newSectionNode;
		}
			
		/// <summary>
		/// Adds a uniquely named New_SectionN to the tab that holds node, or to the last tab when
		/// node is not under a tab. The section goes right after the selected section or the
		/// field's section, or at the end when node is a tab.
		/// </summary>
		public void NewSectionNode(TreeNode node, Panel dataPanel, XmlNode rootXmlNode)
		{
			int  dstIndex;
			TreeNode tabParentNode     = TabParentNode((DalvaTorTreeNode) node);
			TreeNode sectionParentNode = SectionParentNode((DalvaTorTreeNode) node);
			TreeNode parentNode;
			if (tabParentNode != null)
			{
				parentNode = tabParentNode;
			}
			else
			{
				parentNode = LastNode;
			}
			string sectionName;
			int i = 0;
			do
			{
				sectionName = string.Format("New_Section{0}", i);
				i++;
			}
			while (((DalvaTorTreeNode) parentNode).ContainChildNode(sectionName));

			DalvaTorTreeNode newSectionNode = CreateSectionNode(sectionName, dataPanel, rootXmlNode);
			if (sectionParentNode != null)
			{
				dstIndex = parentNode.Nodes.IndexOf(sectionParentNode) + 1;
			}
			else
			{
				dstIndex = parentNode.Nodes.Count;
			}
			parentNode.Nodes.Insert(dstIndex, newSectionNode);
			if (TreeView != null)
			{
				TreeView.SelectedNode = newSectionNode;
				TreeView.Focus();
			}
		}
		
		/// <summary>
		/// Sums the child counts of this node's children; on the project, that is the number of
		/// sections across all tabs.
		/// </summary>
		public int GetSectionNodeCount()
		{
			int sectionCount = 0;
			foreach(TreeNode node in this.Nodes)
			{
				sectionCount += node.Nodes.Count;
			}
			return sectionCount;
		}

		public int GetTabNodeCount()
		{
			return this.Nodes.Count;
		}
		
		/// <summary>
		/// Detaches this node after handing its children to the next node at the same depth, or
		/// else to the previous one. Children go to the front of the next node in their original
		/// order (the last one is taken first and each is inserted at 0), or onto the end of the
		/// previous node. When neither node exists, or this is the root, nothing is removed.
		/// </summary>
		public void RemoveSelf()
		{
			if (this.Parent != null)
			{
				TreeNode parentNode = this.Parent;
				TreeNode nextParallelNode = this.nextParallelNode(this);
				if (nextParallelNode != null)
				{
					while (this.Nodes.Count > 0)
					{
						TreeNode treeNode = this.LastNode;
						this.Nodes.Remove(treeNode);
						nextParallelNode.Nodes.Insert(0, treeNode);
					}
					parentNode.Nodes.Remove(this);
					return;
				}
				
				TreeNode prevParallelNode = this.prevParallelNode(this);
				if (prevParallelNode != null)
				{
					while (this.Nodes.Count > 0)
					{
						TreeNode treeNode = this.FirstNode;
						this.Nodes.Remove(treeNode);
						prevParallelNode.Nodes.Add(treeNode);
					}
					parentNode.Nodes.Remove(this);
					return;
				}
			}
		}

		/// <summary>
		/// Searches backward depth-first: the last child, then that child's subtree, then earlier
		/// siblings. For "Section" on the project, this gives the last section of the last tab that
		/// has one.
		/// </summary>
		public TreeNode GetLastNode(string nodeTypeName)
		{
			TreeNode treeNode = LastNode;
			while (treeNode != null)
			{
				DalvaTorTreeNode dalvaTorTreeNode = (DalvaTorTreeNode) treeNode;
				if (dalvaTorTreeNode.typeName == nodeTypeName)
				{
					return treeNode;
				}

				TreeNode lastNode = dalvaTorTreeNode.GetLastNode(nodeTypeName);
				if (lastNode != null)
				{
					return lastNode;
				}
				
				treeNode = treeNode.PrevNode;
			}
			return null;
		}

		/// <summary>
		/// The result depends only on the existing children: the first of New_Section1,
		/// New_Section2 and so on that no child already uses. For example, with New_Section1
		/// present it returns New_Section2. LoadTreeFromXml uses it for tabs, sections and fields
		/// alike.
		/// </summary>
		public string GetUnusedChildName(string refName)
		{
			string newSectionName;
			int i = 1;
			do
			{
				newSectionName = string.Format("New_Section{0}", i);
				i++;
			}
			while (ContainChildNode(newSectionName));
			return newSectionName;
		}
	}
}
