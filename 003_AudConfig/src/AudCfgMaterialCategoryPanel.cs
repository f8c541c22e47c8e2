using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// AudCfgMaterialCategoryPanel class 
	/// </summary>
	internal class AudCfgMaterialCategoryPanel : System.Windows.Forms.UserControl, AudCfgPanel
	{
		/// <summary>
		/// Button to add material category
		/// </summary>
		private System.Windows.Forms.Button buttonAddCategory;

		/// <summary>
		/// Button to remove material category
		/// </summary>
		private System.Windows.Forms.Button buttonRemoveCategory;

		/// <summary>
		/// Button to move category up
		/// </summary>
		private System.Windows.Forms.Button buttonMoveUp;

		/// <summary>
		/// Button to move category down
		/// </summary>
		private System.Windows.Forms.Button buttonMoveDown;

		/// <summary>
		/// Tree view for material category
		/// </summary>
		private System.Windows.Forms.TreeView tvMaterialCategory;

		/// <summary>
		/// Hold AudCfgMaterialCategoryDataManager object
		/// </summary>
		private AudCfgMaterialCategoryDataManager dataMan;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// AudCfgMaterialCategoryPanel constructor
		/// </summary>
		public AudCfgMaterialCategoryPanel()
		{
			// The panel starts empty; the tree is filled by loadData when the panel becomes
			// visible or PrepareToDisplay is called.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing) 
			{
				if ( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonAddCategory = new System.Windows.Forms.Button();
			this.buttonRemoveCategory = new System.Windows.Forms.Button();
			this.buttonMoveUp = new System.Windows.Forms.Button();
			this.buttonMoveDown = new System.Windows.Forms.Button();
			this.tvMaterialCategory = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// buttonAddCategory
			// 
			this.buttonAddCategory.Location = new System.Drawing.Point(0, 8);
			this.buttonAddCategory.Name = "buttonAddCategory";
			this.buttonAddCategory.Size = new System.Drawing.Size(88, 23);
			this.buttonAddCategory.TabIndex = 0;
			this.buttonAddCategory.Text = "Add Category";
			this.buttonAddCategory.Click += new System.EventHandler(this.buttonAddCategory_Click);
			// 
			// buttonRemoveCategory
			// 
			this.buttonRemoveCategory.Enabled = false;
			this.buttonRemoveCategory.Location = new System.Drawing.Point(104, 8);
			this.buttonRemoveCategory.Name = "buttonRemoveCategory";
			this.buttonRemoveCategory.Size = new System.Drawing.Size(104, 23);
			this.buttonRemoveCategory.TabIndex = 1;
			this.buttonRemoveCategory.Text = "Remove Category";
			this.buttonRemoveCategory.Click += new System.EventHandler(this.buttonRemoveCategory_Click);
			// 
			// buttonMoveUp
			// 
			this.buttonMoveUp.Location = new System.Drawing.Point(224, 8);
			this.buttonMoveUp.Name = "buttonMoveUp";
			this.buttonMoveUp.Size = new System.Drawing.Size(64, 23);
			this.buttonMoveUp.TabIndex = 2;
			this.buttonMoveUp.Text = "Move Up";
			this.buttonMoveUp.Click += new System.EventHandler(this.buttonMoveUp_Click);
			// 
			// buttonMoveDown
			// 
			this.buttonMoveDown.Location = new System.Drawing.Point(296, 8);
			this.buttonMoveDown.Name = "buttonMoveDown";
			this.buttonMoveDown.TabIndex = 3;
			this.buttonMoveDown.Text = "Move Down";
			this.buttonMoveDown.Click += new System.EventHandler(this.buttonMoveDown_Click);
			// 
			// tvMaterialCategory
			// 
			this.tvMaterialCategory.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.tvMaterialCategory.HideSelection = false;
			this.tvMaterialCategory.ImageIndex = -1;
			this.tvMaterialCategory.Location = new System.Drawing.Point(0, 40);
			this.tvMaterialCategory.Name = "tvMaterialCategory";
			this.tvMaterialCategory.SelectedImageIndex = -1;
			this.tvMaterialCategory.Size = new System.Drawing.Size(568, 376);
			this.tvMaterialCategory.TabIndex = 4;
			this.tvMaterialCategory.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvMaterialCategory_AfterSelect);
			this.tvMaterialCategory.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvMaterialCategory_AfterLabelEdit);
			// 
			// AudCfgMaterialCategoryPanel
			// 
			this.Controls.Add(this.tvMaterialCategory);
			this.Controls.Add(this.buttonMoveDown);
			this.Controls.Add(this.buttonMoveUp);
			this.Controls.Add(this.buttonRemoveCategory);
			this.Controls.Add(this.buttonAddCategory);
			this.Name = "AudCfgMaterialCategoryPanel";
			this.Size = new System.Drawing.Size(568, 416);
			this.SizeChanged += new System.EventHandler(this.panel_SizeChanged);
			this.VisibleChanged += new System.EventHandler(this.panel_VisibleChanged);
			this.ResumeLayout(false);

		}
		#endregion

		#region AudCfgPanel interface

		/// <summary>
		/// Implement 'AudCfgPanel' interface.
		/// 
		/// AudCfgMainForm will first call this method to initialize the panel.
		/// </summary>
		public void Init()
		{
		}

		/// <summary>
		/// Implement 'AudCfgPanel' interface.
		/// 
		/// When 'AudCfgMainForm' call this method, the panel should
		/// load relevant data.
		/// </summary>
		public bool PrepareToDisplay()
		{
			// The loadData result is not passed on. On failure the error has already been shown
			// and the panel disabled.
			loadData();
			return true;
		}

		/// <summary>
		/// Implement 'AudCfgPanel' interface.
		/// 
		/// When 'AudCfgMainForm' call this method, the panel should
		/// save possibly changed data.
		/// </summary>
		public void Save()
		{
			// dataMan is null if data never loaded or the last load failed, so nothing is saved in
			// that case.
			if ( dataMan != null )
			{
				dataMan.SaveToAudMaterialCategoryTable();
			}
		}

		/// <summary>
		/// Implement 'AudCfgPanel' interface.
		/// 
		/// 'AudCfgMainForm' call this method, get host
		/// control reference.
		/// </summary>
		/// <returns> an instance of 'System.Windows.Forms.Control' in which 
		/// the panel is hosted. </returns> 
		public Control HostControl
		{
			get { return this; }
		}
		#endregion

		/// <summary>
		/// Adjust displayed controls' size according to
		/// panel's size.
		/// </summary>
		private void adjustControlSize()
		{
			// The tree sits below the 40-pixel button strip, e.g. a 568x416 panel gives a 568x376
			// tree.
			this.tvMaterialCategory.Location = new Point(0,40);
			this.tvMaterialCategory.Size = new Size(this.Width,this.Height-40);
		}

		/// <summary>
		/// Handle panel's 'SizeChanged' event.
		/// </summary>
		private void panel_SizeChanged(object sender, System.EventArgs e)
		{
			adjustControlSize();
		}

		/// <summary>
		/// Handle panel's 'VisibleChanged' event.
		/// </summary>
		private void panel_VisibleChanged(object sender, System.EventArgs e)
		{
			// VisibleChanged also fires when hiding, so data is reloaded only when the panel is
			// shown.
			if ( this.Visible )
				loadData();
		}

		/// <summary>
		/// Load material category data
		/// </summary>
		private bool loadData()
		{
			try
			{
				// The first successful load builds the manager and the tree. Later loads only sync
				// the existing nodes, so tree node objects are kept.
				if ( dataMan == null )
				{
					dataMan = new AudCfgMaterialCategoryDataManager();
					dataMan.LoadMaterialCategories();

					tvMaterialCategory.Nodes.Clear();
					tvMaterialCategory.Nodes.Add(dataMan.RootNode);
					tvMaterialCategory.ExpandAll();
					// With no node selected, Remove keeps its designer-disabled state until the
					// user picks a node.
					tvMaterialCategory.SelectedNode = null;
				}
				else
				{
					dataMan.SyncCategoryNode();
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message,"Load Material Category Error");
				// Dropping the manager makes the next show retry a full load instead of a sync.
				dataMan = null;
				Enabled = false;
				return false;
			}
			
			// Re-enables the panel after an earlier failed load.
			Enabled = true;
			return true;
		}

		/// <summary>
		/// Handle 'Add Category' button-click event.
		/// </summary>
		private void buttonAddCategory_Click(object sender, System.EventArgs e)
		{
			if ( dataMan != null )
			{
				// SelectedNode may be null here, and it is passed on as null.
				dataMan.NewCategory((AudCfgMaterialCategoryTreeNode)tvMaterialCategory.SelectedNode);
			}
		}
		
		/// <summary>
		/// Handle 'Remove Category' button-click event.
		/// </summary>
		private void buttonRemoveCategory_Click(object sender, System.EventArgs e)
		{
			TreeNode selTreeNode = tvMaterialCategory.SelectedNode;

			if ( selTreeNode != null && dataMan != null )
			{
				dataMan.RemoveCategory(selTreeNode);
			}
		}
		
		/// <summary>
		/// Handle 'Move Up' button-click event.
		/// </summary>
		private void buttonMoveUp_Click(object sender, System.EventArgs e)
		{
			TreeNode selTreeNode = tvMaterialCategory.SelectedNode;

			if ( selTreeNode != null && dataMan != null )
			{
				dataMan.MoveUpCategory(selTreeNode);
				// Reselects the same node object so the highlight follows it after the move.
				tvMaterialCategory.SelectedNode = selTreeNode;
			}
		}

		/// <summary>
		/// Handle 'Move Down' button-click event.
		/// </summary>
		private void buttonMoveDown_Click(object sender, System.EventArgs e)
		{
			TreeNode selTreeNode = tvMaterialCategory.SelectedNode;

			if ( selTreeNode != null && dataMan != null )
			{
				dataMan.MoveDownCategory(selTreeNode);
				tvMaterialCategory.SelectedNode = selTreeNode;
			}
		}

		/// <summary>
		/// Handle the tree view's 'AfterSelect' event
		/// </summary>
		private void tvMaterialCategory_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			TreeNode selNode = tvMaterialCategory.SelectedNode;
			if ( selNode != null )
			{
				// Root nodes and UdsMatCategory nodes can be neither removed nor renamed. The cast
				// assumes every node is an AudCfgMaterialCategoryTreeNode.
				if ( ((AudCfgMaterialCategoryTreeNode)selNode).UdsMatCategory || selNode.Parent == null )
				{
					buttonRemoveCategory.Enabled = false;
					tvMaterialCategory.LabelEdit = false;
				}
				else
				{
					buttonRemoveCategory.Enabled = true;
					tvMaterialCategory.LabelEdit = true;
				}
			}
		}

		/// <summary>
		/// Handle the tree view's 'AfterLabelEdit' event
		/// 
		/// Check validity of new category names specified by users.
		/// </summary>
		private void tvMaterialCategory_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			// WinForms passes a null label when the edit is cancelled or the text is unchanged.
			// Cancelling keeps the old label.
			if ( e.Label == null )
			{
				e.CancelEdit = true;
				return;
			}

			if ( !AudCfgStringHelper.IsValidString(e.Label) )
			{
				MessageBox.Show("Category name should not be empty or blank string.", "Category Name");
				e.CancelEdit = true;
				return;
			}

			// A duplicate name is rejected and the old label is restored.
			if ( dataMan.ContainCategoryName(e.Label) )
			{
				MessageBox.Show("There has a same category name, please specify another name.", "Category Name");
				e.CancelEdit = true;
				return;
			}
		}
	}
}
