/*
 * Shows service data in a grid where each row's Type is read-only and its beginBlock, endBlock and
 * defaultLoad cells can be edited. PrepareToDisplay builds the table style and, on the first call
 * only, loads the data manager and binds its ServiceTable through a view that forbids adding or
 * deleting rows. Save hands the data back to the data manager and does nothing if the panel was
 * never displayed.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// Summary description for AudCfgXmlServicePanel.
	/// </summary>
	internal class AudCfgXmlServicePanel : System.Windows.Forms.UserControl, AudCfgPanel
	{
		private System.Windows.Forms.DataGrid dataGridService;
		private System.Windows.Forms.DataGridTableStyle tableStyle;
		private AudCfgXmlServiceDataManager dataManager;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AudCfgXmlServicePanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.dataGridService = new System.Windows.Forms.DataGrid();
			((System.ComponentModel.ISupportInitialize)(this.dataGridService)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridService
			// 
			this.dataGridService.AllowNavigation = false;
			this.dataGridService.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridService.CaptionVisible = false;
			this.dataGridService.DataMember = "";
			this.dataGridService.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGridService.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridService.Location = new System.Drawing.Point(0, 0);
			this.dataGridService.Name = "dataGridService";
			this.dataGridService.Size = new System.Drawing.Size(540, 424);
			this.dataGridService.TabIndex = 0;
			// 
			// AudCfgXmlServicePanel
			// 
			this.Controls.Add(this.dataGridService);
			this.Name = "AudCfgXmlServicePanel";
			this.Size = new System.Drawing.Size(540, 424);
			((System.ComponentModel.ISupportInitialize)(this.dataGridService)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region AudCfgPanel Members

		/// <summary>
		/// Nothing is set up here; all setup happens in PrepareToDisplay.
		/// </summary>
		public void Init()
		{		
		}

		public bool PrepareToDisplay()
		{
			createTableStyle();
			loadData();
			return true;
		}

		public void Save()
		{
			if( dataManager != null )
			{
				dataManager.SaveServiceData();
			}
		}

		public System.Windows.Forms.Control HostControl
		{
			get
			{
				return this;
			}
		}

		#endregion


		private void createTableStyle()
		{
			if(tableStyle == null)
			{
				AudCfgDataGridTableStyle ts = new AudCfgDataGridTableStyle();
				// MappingName must equal the ServiceTable's table name, which the bound view
				// exposes, for these column styles to be applied.
				ts.MappingName = "service";
				ts.AllowSorting = true;
				ts.RowHeadersVisible = false;

				// add columns to grid
				DataGridColumnStyle ds;
				ds = new DataGridTextBoxColumn();
				ds.MappingName  = "Type";
				ds.HeaderText = "Type";
				ds.ReadOnly = true;
				ds.Width = 100;
				ts.GridColumnStyles.Add( ds );

				{
					// These three columns use the raw mapping name as their header text.
					string[] names = { "beginBlock", "endBlock", "defaultLoad" };
					foreach(string name in names)
					{
						ds = new DataGridTextBoxColumn();
						ds.MappingName = name;
						ds.HeaderText  = name;
						ds.ReadOnly    = false;
						ds.Width       = 100;
						ts.GridColumnStyles.Add(ds);
					}
				}

				ts.AddEmptyColumn(dataGridService);

				tableStyle = ts;
				dataGridService.TableStyles.Add(tableStyle);
			}
		}

		private void loadData()
		{
			if(dataManager == null)
			{
				dataManager = new AudCfgXmlServiceDataManager();
				dataManager.Load();

				// The view, not the table, is bound so that AllowNew and AllowDelete take effect:
				// the grid shows no new-row line and cannot remove rows, leaving only existing
				// cells editable.
				DataView grid = new DataView(dataManager.ServiceTable);
				grid.AllowNew = false;
				grid.AllowDelete = false;
				dataGridService.SetDataBinding(grid, null);
			}
		}
	}
}
