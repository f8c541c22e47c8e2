/*
 * Builds a TreeNode hierarchy from the "JobSpecCategorySchema" function held by the global data
 * center. Each element becomes one node, tagged with an AudCfgCategoryNodeTag. Folder elements
 * recurse into their children. Item elements also get an editing panel that shares the ivTable
 * passed to the constructor.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// Internal class; used to create tree category for JobSpec.
	/// </summary>
	internal class AudCfgJobSpecCategory
	{
		private AudCfgJobSpecIVariableTable ivTable;
		private TreeNode rootNode = new TreeNode();

		public AudCfgJobSpecCategory (AudCfgJobSpecIVariableTable ivTable)
		{
			this.ivTable = ivTable;
		}

		public TreeNode CreateRootNode()
		{
			// Each call returns a fresh root with no text, and the schema's top-level elements
			// become its children.
			TreeNode root = new TreeNode();

			AudCfgDataFunction schemaFunc = AudCfgDataCenter.GlobalDataCenter.GetFunction("JobSpecCategorySchema");

			XmlNodeList nodeList = schemaFunc.GetNodeListByXPath("/function/*");
			foreach (XmlNode node in nodeList)
			{
				addItem(node, root);
			}

			return root;
		}


		private void addItem(XmlNode xmlNode, TreeNode parentNode)
		{
			// Comments, text and other non-element nodes are skipped.
			if (xmlNode.NodeType==XmlNodeType.Element)
			{
				AudCfgCategoryNodeTag tag = new AudCfgCategoryNodeTag();
				tag.Name = xmlNode.Attributes["name"].Value;
				tag.Tooltip = xmlNode.Attributes["tooltip"].Value;
				tag.SecurityLevel = Convert.ToInt32(xmlNode.Attributes["securitylevel"].Value);
                if(xmlNode.Attributes["allowimportandexport"]!=null)
                {
                    // Only the exact text "true" enables it; "True" or a missing attribute gives
                    // false.
                    if(xmlNode.Attributes["allowimportandexport"].Value=="true")
                        tag.AllowImportAndExport=true;
                    else
                        tag.AllowImportAndExport = false;
                }
                else
                {
                    tag.AllowImportAndExport = false;
                }
                
                // The name, tooltip, securitylevel and desc attributes are read unconditionally,
                // so an element missing one of them throws NullReferenceException, and
                // securitylevel must parse as an integer.
                string text = xmlNode.Attributes["desc"].Value;

				TreeNode thisNode = new TreeNode(text);
				thisNode.Tag = tag;
				parentNode.Nodes.Add(thisNode);

				if ("folder".Equals(xmlNode.Name))
				{
					XmlNodeList childList = xmlNode.ChildNodes;
					foreach (XmlNode childNode in childList)
					{
						addItem(childNode, thisNode);
					}
				}
				else if ("item".Equals(xmlNode.Name))
				{
					string name = xmlNode.Attributes["name"].Value;
					string type = xmlNode.Attributes["type"].Value;
					AudCfgPanel panel;

					if ("JobSpecIVariable".Equals(type))
					{
						panel = new AudCfgJobSpecIVariablePanel(ivTable, name);
					}
					else if ("JobSpecDiff".Equals(type))
					{
						panel = new AudCfgJobSpecDiffPanel(ivTable);
					}
					else
					{
						panel = null;
					}

					if(panel!=null)
					{
						// The panel is initialised before it is stored in the tag; an unrecognised
						// type leaves Panel null.
						panel.Init();
					}
                
					tag.Panel = panel;
				}
			}
		}
	}
}
