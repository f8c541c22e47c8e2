/*
 * Builds the main category tree from the MainCategorySchema XML. Each element below the root
 * becomes a tree node labelled by its desc attribute and tagged with its name, tooltip, security
 * level and import/export flag. Folder elements recurse into their children, and item elements
 * also get a panel that the factory creates from their name and type and that is then initialized.
 * The returned root node carries no text or tag and only holds the top-level entries.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace AudConfig
{
    class AudCfgMainCategory
    {
        #region Static members
        /// <summary>
        /// A shared instance; the constructor and Init do no work, so CreateRootNode can be called
        /// on it directly.
        /// </summary>
        public static AudCfgMainCategory MainCategory = new AudCfgMainCategory();
        #endregion
        public AudCfgMainCategory()
        {
        }
        public void Init()
        {
        }
        public TreeNode CreateRootNode()
        {
            TreeNode root = new TreeNode();
            AudCfgDataFunction function = AudCfgDataCenter.GlobalDataCenter.GetFunction("MainCategorySchema");
            // Selects only the root's children; deeper levels are reached through addItem's
            // recursion on folder elements.
            XmlNodeList xmlnodeList = function.GetNodeListByXPath("/function/*");
            foreach (XmlNode item in xmlnodeList)
            {
                addItem(item, root);
            }
            return root;
        }
        private void addItem(XmlNode xmlNode, TreeNode parentNode)
        {
            // Comments, text and other non-element nodes are skipped without adding a tree node.
            if (xmlNode.NodeType == XmlNodeType.Element)
            {
                AudCfgCategoryNodeTag nodeTag = new AudCfgCategoryNodeTag();
                //Set up node tag
                nodeTag.Name = xmlNode.Attributes["name"].Value;
                // The name, tooltip, securitylevel and desc attributes are read without null
                // checks, so each element needs all four; securitylevel must also parse as an
                // integer, or Convert.ToInt32 throws.
                nodeTag.Tooltip = xmlNode.Attributes["tooltip"].Value;

                nodeTag.SecurityLevel = System.Convert.ToInt32(xmlNode.Attributes["securitylevel"].Value);
                
                if (xmlNode.Attributes["allowimportandexport"] != null)
                {
                    // Only the exact lowercase "true" enables import and export; "True" or a
                    // missing attribute leaves it off.
                    if (xmlNode.Attributes["allowimportandexport"].Value == "true")
                        nodeTag.AllowImportAndExport = true;
                    else
                        nodeTag.AllowImportAndExport = false;
                }
                else
                {
                    nodeTag.AllowImportAndExport = false;
                }

                string desc = xmlNode.Attributes["desc"].Value; 
                //Create tree node
                TreeNode newNode = new TreeNode(desc);
                newNode.Tag = nodeTag;
                parentNode.Nodes.Add(newNode);
                // Elements named neither folder nor item still get a node, but no children and no
                // panel.
                if ("folder".Equals(xmlNode.Name))
                {
                    //add child items
                    XmlNodeList childNodes = xmlNode.ChildNodes;
                    foreach (XmlNode item in childNodes)
                    {
                        addItem(item, newNode);
                    }
                }
                else if ("item".Equals(xmlNode.Name))
                {
                    //add panel
                    string panelName = xmlNode.Attributes["name"].Value;
                    string panelType = xmlNode.Attributes["type"].Value;
                    // The panel is stored on the tag even when the factory returns null; only a
                    // non-null panel is initialized.
                    AudCfgPanel panel = AudCfgPanelFactory.GlobalPanelFactory.CreatePanel(panelName, panelType);
                    if (panel != null)
                    {
                        panel.Init();
                    }
                    nodeTag.Panel = panel;
                }
            }
        }
    }
}
