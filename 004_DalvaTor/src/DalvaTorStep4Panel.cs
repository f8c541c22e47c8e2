/*
 * A wizard step that shows the project layout as a tree of tab and section nodes and swaps the
 * matching edit panel into dataPanel when a node is selected. Each node's Tag holds its panel
 * controller, and curPanelController tracks the one on screen. A selection change and each button
 * first validate that panel through CheckPanelData, and most of them then write its edits back
 * with UpdateData. Entering the step rebuilds the tree from configData, going back saves the tree
 * to configData and empties it, and going forward needs valid panel data and key fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AudConfig;

namespace DalvaTor
{
	public class DalvaTorStep4Panel : DalvaTorStepPanel
	{
		/// <summary>
		/// The root node is reused across visits: SteppingInFromPrior reloads it and
		/// SteppingOutToPrior saves it back.
		/// </summary>
		private DalvaTorTreeNode dalvaTorTreeNode = new DalvaTorTreeNode("");
		private System.Windows.Forms.TreeView tvProject;
		private System.Windows.Forms.Panel dataPanel;
		/// <summary>
		/// Null before the first selection and after stepping back.
		/// </summary>
		private DalvaTorPanelController curPanelController = null;
		private System.Windows.Forms.Button btnMoveUp;
		private System.Windows.Forms.Button btnMoveDown;
		private System.Windows.Forms.Button btnNewTab;
		private System.Windows.Forms.Button btnNewSection;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Panel titlePanel;
		private DalvaTorTitlePanel dalvaTorTitlePanel;
		private System.ComponentModel.Container components = null;

		public DalvaTorStep4Panel()
		{
			InitializeComponent();
			dalvaTorTitlePanel.SetTitle("Visual Layout", "How would you like Project Explorer to visually display your data?");
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.tvProject = new System.Windows.Forms.TreeView();
			this.dataPanel = new System.Windows.Forms.Panel();
			this.btnMoveUp = new System.Windows.Forms.Button();
			this.btnMoveDown = new System.Windows.Forms.Button();
			this.btnNewTab = new System.Windows.Forms.Button();
			this.btnNewSection = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.dalvaTorTitlePanel = new DalvaTorTitlePanel();
			this.titlePanel = new System.Windows.Forms.Panel();
			this.titlePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// tvProject
			// 
			this.tvProject.AllowDrop = true;
			this.tvProject.FullRowSelect = true;
			this.tvProject.HideSelection = false;
			this.tvProject.ImageIndex = -1;
			this.tvProject.Location = new System.Drawing.Point(8, 72);
			this.tvProject.Name = "tvProject";
			this.tvProject.SelectedImageIndex = -1;
			this.tvProject.Size = new System.Drawing.Size(240, 288);
			this.tvProject.TabIndex = 0;
			this.tvProject.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvProject_AfterSelect);
			this.tvProject.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvProject_BeforeSelect);
			// 
			// dataPanel
			// 
			this.dataPanel.Location = new System.Drawing.Point(248, 64);
			this.dataPanel.Name = "dataPanel";
			this.dataPanel.Size = new System.Drawing.Size(392, 368);
			this.dataPanel.TabIndex = 1;
			// 
			// btnMoveUp
			// 
			this.btnMoveUp.Location = new System.Drawing.Point(48, 368);
			this.btnMoveUp.Name = "btnMoveUp";
			this.btnMoveUp.Size = new System.Drawing.Size(72, 23);
			this.btnMoveUp.TabIndex = 2;
			this.btnMoveUp.Text = "Move Up";
			this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
			// 
			// btnMoveDown
			// 
			this.btnMoveDown.Location = new System.Drawing.Point(128, 368);
			this.btnMoveDown.Name = "btnMoveDown";
			this.btnMoveDown.Size = new System.Drawing.Size(80, 23);
			this.btnMoveDown.TabIndex = 3;
			this.btnMoveDown.Text = "Move Down";
			this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
			// 
			// btnNewTab
			// 
			this.btnNewTab.Location = new System.Drawing.Point(8, 400);
			this.btnNewTab.Name = "btnNewTab";
			this.btnNewTab.Size = new System.Drawing.Size(72, 23);
			this.btnNewTab.TabIndex = 4;
			this.btnNewTab.Text = "New Tab";
			this.btnNewTab.Click += new System.EventHandler(this.btnNewTab_Click);
			// 
			// btnNewSection
			// 
			this.btnNewSection.Location = new System.Drawing.Point(88, 400);
			this.btnNewSection.Name = "btnNewSection";
			this.btnNewSection.Size = new System.Drawing.Size(80, 23);
			this.btnNewSection.TabIndex = 5;
			this.btnNewSection.Text = "New Section";
			this.btnNewSection.Click += new System.EventHandler(this.btnNewSection_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Enabled = false;
			this.btnRemove.Location = new System.Drawing.Point(176, 400);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(72, 23);
			this.btnRemove.TabIndex = 6;
			this.btnRemove.Text = "Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// dalvaTorTitlePanel
			// 
			this.dalvaTorTitlePanel.AutoScroll = true;
			this.dalvaTorTitlePanel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.dalvaTorTitlePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dalvaTorTitlePanel.Enabled = false;
			this.dalvaTorTitlePanel.Location = new System.Drawing.Point(0, 0);
			this.dalvaTorTitlePanel.Name = "dalvaTorTitlePanel";
			this.dalvaTorTitlePanel.Size = new System.Drawing.Size(640, 64);
			this.dalvaTorTitlePanel.TabIndex = 0;
			// 
			// titlePanel
			// 
			this.titlePanel.Controls.Add(this.dalvaTorTitlePanel);
			this.titlePanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.titlePanel.Location = new System.Drawing.Point(0, 0);
			this.titlePanel.Name = "titlePanel";
			this.titlePanel.Size = new System.Drawing.Size(640, 64);
			this.titlePanel.TabIndex = 7;
			// 
			// DalvaTorStep4Panel
			// 
			this.Controls.Add(this.titlePanel);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.btnNewSection);
			this.Controls.Add(this.btnNewTab);
			this.Controls.Add(this.btnMoveDown);
			this.Controls.Add(this.btnMoveUp);
			this.Controls.Add(this.dataPanel);
			this.Controls.Add(this.tvProject);
			this.Name = "DalvaTorStep4Panel";
			this.Size = new System.Drawing.Size(640, 432);
			this.titlePanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion


		public DalvaTorTreeNode RootTreeNode
		{
			get { return dalvaTorTreeNode; }
		}

		public override bool SteppingInFromPrior()
		{
			// Cleared first, so the AfterSelect raised by setting SelectedNode below calls Init
			// and Show on the root's controller and does not call UpdateData on a stale one.
			curPanelController = null;
			dalvaTorTreeNode.LoadTreeFromXml(configData, dataPanel);
			tvProject.Nodes.Clear();
			tvProject.Nodes.Add(dalvaTorTreeNode);
			tvProject.ExpandAll();
			tvProject.SelectedNode = tvProject.Nodes[0];
			tvProject.Focus();
			
			return true;
		}

		public override bool SteppingOutToNext()
		{
			// Going forward is blocked while the shown panel reports an error; edits are saved
			// before the key fields are checked.
			if (!CheckPanelData())
				return false;

			if (this.curPanelController != null)
				this.curPanelController.UpdateData();

			return this.configData.CheckKeyFields();
		}

		public override bool SteppingOutToPrior()
		{
			// Only update if there is not an error in the data
			if (CheckPanelData() && (curPanelController != null))
				curPanelController.UpdateData();

			// The tree is saved even when the panel failed its check, in which case that panel's
			// edits are not written first.
			configData.SaveToRootNode(dalvaTorTreeNode);
			tvProject.Nodes.Clear();
			if (curPanelController != null)
			{
				curPanelController.Hide();
				curPanelController = null;
			}
			return true;
		}

		private void tvProject_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			Cursor OldCursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			DalvaTorPanelController newPanelController = (DalvaTorPanelController)e.Node.Tag;
			if (null != curPanelController)
			{
				if ((curPanelController != newPanelController))
					curPanelController.UpdateData();
				// Controllers can share one panel (section controllers use a static one), so
				// hiding and showing happen only when the panel changes; moving between two such
				// nodes only reinitialises the same panel.
				if (newPanelController == null || curPanelController.Panel != newPanelController.Panel)
					curPanelController.Hide();
			}
			if (newPanelController != null)
			{
				if (newPanelController != curPanelController)
					newPanelController.Init();
				if (curPanelController == null || newPanelController.Panel != curPanelController.Panel)
					newPanelController.Show();
			}
			curPanelController = newPanelController;
			SetButtonsStatus();
			this.Cursor = OldCursor;
		}

		private void tvProject_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// Cancelling keeps the node with invalid data selected, so AfterSelect never runs past
			// a failed check.
			if (!CheckPanelData())
				e.Cancel = true;
		}

		private void btnMoveUp_Click(object sender, System.EventArgs e)
		{
			if (!CheckPanelData())
				return;

			if (this.curPanelController != null)
				this.curPanelController.UpdateData();

			if (this.curPanelController != null && this.curPanelController.LocalTreeNode != null)
			{
				this.curPanelController.LocalTreeNode.MoveUp();
				SetButtonsStatus();
			}
		}

		private void btnMoveDown_Click(object sender, System.EventArgs e)
		{
			if (!CheckPanelData())
				return;

			if (this.curPanelController != null)
				this.curPanelController.UpdateData();

			if (this.curPanelController != null && this.curPanelController.LocalTreeNode != null)
			{
				this.curPanelController.LocalTreeNode.MoveDown();
				SetButtonsStatus();
			}
		}

		private void btnNewTab_Click(object sender, System.EventArgs e)
		{
			if (!CheckPanelData())
				return;

			if (this.curPanelController != null)
				this.curPanelController.UpdateData();

			if (this.curPanelController != null && this.curPanelController.LocalTreeNode != null)
			{
				this.dalvaTorTreeNode.NewTabNode(this.curPanelController.LocalTreeNode, this.dataPanel, configData.RootNode);
				SetButtonsStatus();
			}
		}

		private void btnNewSection_Click(object sender, System.EventArgs e)
		{
			if (!CheckPanelData())
				return;

			if (this.curPanelController != null)
				this.curPanelController.UpdateData();

			if (this.curPanelController != null && this.curPanelController.LocalTreeNode != null)
			{
				this.dalvaTorTreeNode.NewSectionNode(this.curPanelController.LocalTreeNode, this.dataPanel, configData.RootNode);
				SetButtonsStatus();
			}
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			if (!CheckPanelData())
				return;

			// Unlike the other buttons, Remove does not call UpdateData before deleting the node.
			if (this.curPanelController != null && this.curPanelController.LocalTreeNode != null)
			{
				this.curPanelController.LocalTreeNode.RemoveSelf();
				SetButtonsStatus();
			}
		}

		private void SetButtonsStatus()
		{
			// With no controller or no tree node, the buttons keep their previous state.
			if (this.curPanelController != null && this.curPanelController.LocalTreeNode != null)
			{
				string sTypeName = this.curPanelController.LocalTreeNode.TypeName;

				// Remove is allowed only while another node of the same type would remain; with 2
				// tabs a tab can be removed, but with 1 it cannot.
				if ((sTypeName == "Tab" && this.dalvaTorTreeNode.GetTabNodeCount() > 1) ||
					(sTypeName == "Section" && this.dalvaTorTreeNode.GetSectionNodeCount() > 1))
				{
					this.btnRemove.Enabled = true;
				}
				else
				{
					this.btnRemove.Enabled = false;
				}

				if (this.curPanelController.LocalTreeNode.CanMoveDown())
				{
					this.btnMoveDown.Enabled = true;
				}
				else
				{
					this.btnMoveDown.Enabled = false;
				}

				if (this.curPanelController.LocalTreeNode.CanMoveUp())
				{
					this.btnMoveUp.Enabled = true;
				}
				else
				{
					this.btnMoveUp.Enabled = false;
				}
			}
		}
		
		/// <summary>
		/// Fails only when a panel is shown and its CheckData returns something other than
		/// eSuccess; with nothing shown it passes.
		/// </summary>
		private bool CheckPanelData()
		{
			if (this.curPanelController != null)
			{
				DalvaTorEditPanel	 panel;
				panel = this.curPanelController.Panel;
				
				if (panel.CheckData() != DataError.eSuccess)
				{
					return false;
				}
			}
			
			return true;
		}
	}
}
