/*
 * Hosts a category tree on the left and a data area on the right. Each category panel's control is
 * added to the data area once, hidden and docked, and only the selected node's panel is shown.
 * Selecting a node hides the previous panel, makes the node current, updates the main form's
 * import and export buttons, and shows the new panel only if the current security level reaches
 * the node's level. Save walks the whole tree and saves each panel, and UpdateSecurityLevel
 * applies the level check again to the current panel. SetMainForm must be called before a node is
 * selected, since the toolbar update uses that form.
 */
using System;
using System.Windows.Forms;

namespace AudConfig
{
	internal class AudCfgMainConfigSet : System.Windows.Forms.UserControl, AudCfgConfigSet
	{
		/// <summary>
		/// Node whose panel is showing or was last chosen; null until the first selection.
		/// </summary>
		private TreeNode curCatNode;
		private ToolTip toolTip = new System.Windows.Forms.ToolTip();

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.TreeView treeView1;
		private System.Windows.Forms.Panel dataPanel;
		protected AudCfgMainForm4 audCfgMainForm=null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AudCfgMainConfigSet()
		{

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// The tooltip is not part of components, so it is disposed separately.
				toolTip.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.dataPanel = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.treeView1});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(184, 496);
			this.panel1.TabIndex = 0;
			// 
			// treeView1
			// 
			this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView1.HideSelection = false;
			this.treeView1.ImageIndex = -1;
			this.treeView1.Location = new System.Drawing.Point(0, 0);
			this.treeView1.Name = "treeView1";
			this.treeView1.SelectedImageIndex = -1;
			this.treeView1.Size = new System.Drawing.Size(184, 496);
			this.treeView1.TabIndex = 0;
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			this.treeView1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseMove);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(184, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(8, 496);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// dataPanel
			// 
			this.dataPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataPanel.Location = new System.Drawing.Point(192, 0);
			this.dataPanel.Name = "dataPanel";
			this.dataPanel.Size = new System.Drawing.Size(624, 496);
			this.dataPanel.TabIndex = 2;
			// 
			// AudCfgMainConfigSet
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.dataPanel,
																		  this.splitter1,
																		  this.panel1});
			this.Name = "AudCfgMainConfigSet";
			this.Size = new System.Drawing.Size(816, 496);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region from AudCfgConfigSet
		public void Init()
		{
			initCategory();
		}

		public void Save()
		{
			// Only the roots are iterated here; savePanel recurses into their children.
			foreach (TreeNode node in treeView1.Nodes) 
			{
				savePanel(node);
			}
		}

		public void UpdateSecurityLevel()
		{
			// get current opened panel and hide or show it according the the security level
			hideCurrentPanel();
			// Showing again runs PrepareToDisplay and shows the panel without a level check; the
			// check below then hides it again for the listed panel types when the level is too
			// low.
			showCurrentPanel();

			if (curCatNode !=null)
			{
				AudCfgCategoryNodeTag tag = (AudCfgCategoryNodeTag)curCatNode.Tag;
				// For every panel type the security check is repeated, so a lower level after
				// logout hides a panel that showCurrentPanel just showed.
				if (tag.Panel is AudCfgIVariablePanel ||
					tag.Panel is AudCfgPasswordPanel ||
					tag.Panel is AudCfgZoneEditorPanel ||
					tag.Panel is AudCfgXmlMaterialPanel ||
					tag.Panel is AudCfgXmlScaleMenuPanel ||
					tag.Panel is AudCfgXmlAVariablePanel ||
					tag.Panel is AudCfgMaterialCategoryPanel ||
					tag.Panel is AudCfgCatalogPanel ||
					tag.Panel is AudCfgXmlServicePanel)
				{
                    if (AudCfgSecurityManager.GlobalManager.CurrentLevel < tag.SecurityLevel)
						tag.Panel.HostControl.Hide();
					else
						tag.Panel.HostControl.Show();
				}
				SetMainFormControlStatus();
			}	
		}

		public Control HostControl
		{
			get
			{
				return this;
			}
		}
		#endregion
		
		/// <summary>
		/// Subclasses can supply a different tree; by default the root nodes come from the main
		/// category.
		/// </summary>
		protected virtual TreeNodeCollection getCategoryNodes()
		{
			return AudCfgMainCategory.MainCategory.CreateRootNode().Nodes;
		}

		protected virtual void CloseConfigSet()
		{
		}

		private void savePanel(TreeNode node)
		{
			// Each node's Tag is cast to AudCfgCategoryNodeTag; nodes without a panel are skipped,
			// but their children are still saved.
			AudCfgPanel p = ((AudCfgCategoryNodeTag)node.Tag).Panel;
			if (p != null)
			{
				p.Save();
			}
			foreach (TreeNode child in node.Nodes)
				savePanel(child);
		}

		#region private init functions
		private void initCategory()
		{
			TreeNodeCollection nodes = getCategoryNodes();
            
			foreach (TreeNode node in nodes) 
			{
				treeView1.Nodes.Add(node);
				addPanelRecursively(node);
			}
		}

		private void addPanelRecursively(TreeNode node) 
		{
			AudCfgCategoryNodeTag tag = (AudCfgCategoryNodeTag)node.Tag;
			if (tag != null && tag.Panel != null) 
			{
				// Every panel's control lives in dataPanel, hidden and docked to fill, so
				// switching categories only changes which one is visible.
				Control c = tag.Panel.HostControl;
				c.Hide();
				dataPanel.Controls.Add(c);
				c.Dock = DockStyle.Fill;
			}
			foreach (TreeNode child in node.Nodes)
				addPanelRecursively(child);
		}
		#endregion
		private void adjustCategoryToolTip(TreeNode node)
		{
			string text;
			// A pointer over no node clears the tooltip text.
			if (node == null) 
			{
				text = String.Empty;
			}  
			else
			{
				text = ((AudCfgCategoryNodeTag)node.Tag).Tooltip;
			}

			// The tooltip is reset only when the text changes, so moving within one node does not
			// restart it.
			if (!text.Equals(toolTip.GetToolTip(treeView1))) 
			{
				// hide initiated because the tooltip behaves abnormal when it accros 
				// the node with diffeent tooltip
				if (toolTip.Active) 
				{
					toolTip.Active = false;
				}
				toolTip.SetToolTip(treeView1, text);
				toolTip.Active = true;
			}

		}

		private void updatePanel(TreeNode node)
		{
			try 
			{
				// Selecting the current node again does nothing.
				if (node != null && node != curCatNode) 
				{
					hideCurrentPanel();
						
					// The node becomes current even when access is refused below; its panel stays
					// hidden, but later UpdateSecurityLevel calls act on it.
					curCatNode = node;
                    AudCfgCategoryNodeTag tag = (AudCfgCategoryNodeTag)node.Tag;

					// if other part of aud is already opened then
					// some control status must be changed
					SetMainFormControlStatus();
					
					if (AudCfgSecurityManager.GlobalManager.CurrentLevel >= tag.SecurityLevel) 
					{
						showCurrentPanel();
					} 
					else 
					{
						string prompt = String.Format(
							"You must login with security level not less than {0} to see this panel.",
							tag.SecurityLevel
						);
						string caption ="Security Level Error";
						MessageBox.Show(prompt, caption);
					}
				}
			} 
			catch (AudCfgException audEx)
			{
				MessageBox.Show(audEx.Message, "Aud could not continue!");
			}
			catch (SystemException sysEx)
			{
				// For system exceptions, the inner exception's message is shown when there is one.
				if (sysEx.InnerException != null)
					MessageBox.Show(sysEx.InnerException.Message, "Aud could not continue!");
				else
					MessageBox.Show(sysEx.Message, "Aud could not continue!");
			}
			catch (Exception)
			{
				MessageBox.Show("Unknown error!", "Aud could not continue!");
			}
		}

		public void SetMainFormControlStatus()
		{
			if (curCatNode !=null)
			{
				AudCfgCategoryNodeTag tag = (AudCfgCategoryNodeTag)curCatNode.Tag;
                // Import and export are enabled only when the tag allows them and the current
                // level is exactly 9.
                bool adminLogin = AudCfgSecurityManager.GlobalManager.CurrentLevel == 9;
				audCfgMainForm.EnableControl( "toolBarButtonImport", tag.AllowImportAndExport && adminLogin);
				audCfgMainForm.EnableControl( "toolBarButtonExport", tag.AllowImportAndExport && adminLogin);
			}
		}

		private void hideCurrentPanel()
		{
			if (curCatNode != null) 
			{
				AudCfgCategoryNodeTag tag = (AudCfgCategoryNodeTag)curCatNode.Tag;
				if (tag.Panel != null) 
				{
					tag.Panel.HostControl.Hide();
				}
			}
		}

		private void showCurrentPanel()
		{
			if (curCatNode != null) 
			{
				AudCfgCategoryNodeTag tag = (AudCfgCategoryNodeTag)curCatNode.Tag;
				AudCfgPanel p  = tag.Panel;
				if (p != null) 
				{
					// PrepareToDisplay runs each time the panel is shown, before it becomes
					// visible.
					tag.Panel.PrepareToDisplay();
					tag.Panel.HostControl.Show();
				}
			}
		}

		public void SetMainForm(AudCfgMainForm4 mainForm)
		{
			audCfgMainForm = mainForm;
		}

		public void Export()
		{
			// Needs a selected node; only zone editor panels whose tag allows import and export
			// are exported.
			AudCfgCategoryNodeTag tag = (AudCfgCategoryNodeTag)curCatNode.Tag;
			if (tag.AllowImportAndExport && tag.Panel is AudCfgZoneEditorPanel) 
			{
				((AudCfgZoneEditorPanel)tag.Panel).Export();
			}
		}

		public void Import()
		{
			// Like Export, this needs a selected node and acts only on a zone editor panel that
			// allows import.
			AudCfgCategoryNodeTag tag = (AudCfgCategoryNodeTag)curCatNode.Tag;
			if (tag.AllowImportAndExport && tag.Panel is AudCfgZoneEditorPanel) 
			{
				((AudCfgZoneEditorPanel)tag.Panel).Import();
			}

		}

		#region verify functions

		/// <summary>
		/// Checks zone editor panels on the root nodes and their direct children only, and returns
		/// false at the first table that fails its check.
		/// </summary>
		public bool checkZoneTable()
		{
			foreach (TreeNode node in treeView1.Nodes)
			{
				AudCfgPanel p = ((AudCfgCategoryNodeTag)node.Tag).Panel;
				if(p!=null && p is AudCfgZoneEditorPanel)
				{
					if( !((AudCfgZoneEditorPanel)p).checkZETable())
						return false;
				}
				foreach (TreeNode child in node.Nodes)
				{
					AudCfgPanel cp  = ((AudCfgCategoryNodeTag)child.Tag).Panel;
					if(cp!=null && cp is AudCfgZoneEditorPanel)
					{
						if( !((AudCfgZoneEditorPanel)cp).checkZETable())
							return false;
					}
				}
			}
			return true;
		}
		#endregion

		private void treeView1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			TreeNode node = treeView1.GetNodeAt(e.X, e.Y);
			adjustCategoryToolTip(node);
		}

		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			TreeNode node=treeView1.SelectedNode;
			updatePanel(node );
		}
	}
}
