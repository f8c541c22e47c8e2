/*
 * Hosts the material-column editor: a grid listing material columns, a combo for choosing which
 * number column is the quantity column, and a lower panel for per-column detail. PrepareToDisplay
 * creates and loads the data manager once, binds the column table to the grid and refills the
 * combo. Moving the grid's current cell copies the row's type into the column model and loads that
 * column into the sub-panel. Save flushes the sub-panel and then the data manager, but only when
 * at least two columns exist and a quantity column is counted.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;

namespace AudConfig
{
	/// <summary>
	/// Summary description for AudCfgXmlMaterialPanel.
	/// </summary>
	internal class AudCfgXmlMaterialPanel : System.Windows.Forms.UserControl, AudCfgPanel
	{
		/// <summary>
		/// Created lazily on the first PrepareToDisplay and kept afterwards, so later displays
		/// reuse the same loaded data instead of reloading it.
		/// </summary>
		private AudCfgXmlMaterialDataManager dataMan;
		/// <summary>
		/// Builds the DataTable shown in the grid from dataMan and receives this panel as
		/// MaterialPanel; like dataMan it is created only once.
		/// </summary>
		private AudCfgXmlMaterialColumnTableManager columnTableMan;
		private AudCfgXmlMaterialSubPanelManager subPanelManager;

		private AudCfgDataGridTableStyle tableStyle;

		private System.Windows.Forms.ComboBox comboQuantityColumn;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panelMiddle;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label labelWarning;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AudCfgXmlMaterialPanel()
		{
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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.comboQuantityColumn = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panelTop = new System.Windows.Forms.Panel();
			this.labelWarning = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panelBottom = new System.Windows.Forms.Panel();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.panelMiddle = new System.Windows.Forms.Panel();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.panelTop.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panelMiddle.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// comboQuantityColumn
			// 
			this.comboQuantityColumn.Location = new System.Drawing.Point(0, 24);
			this.comboQuantityColumn.Name = "comboQuantityColumn";
			this.comboQuantityColumn.Size = new System.Drawing.Size(176, 21);
			this.comboQuantityColumn.TabIndex = 0;
			this.comboQuantityColumn.SelectionChangeCommitted += new System.EventHandler(this.comboQuantityColumn_SelectionChangeCommitted);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Quantity column:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// panelTop
			// 
			this.panelTop.Controls.Add(this.labelWarning);
			this.panelTop.Controls.Add(this.label2);
			this.panelTop.Controls.Add(this.label1);
			this.panelTop.Controls.Add(this.comboQuantityColumn);
			this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTop.Location = new System.Drawing.Point(0, 0);
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new System.Drawing.Size(560, 72);
			this.panelTop.TabIndex = 2;
			// 
			// labelWarning
			// 
			this.labelWarning.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.labelWarning.ForeColor = System.Drawing.Color.Red;
			this.labelWarning.Location = new System.Drawing.Point(64, 56);
			this.labelWarning.Name = "labelWarning";
			this.labelWarning.Size = new System.Drawing.Size(336, 16);
			this.labelWarning.TabIndex = 3;
			this.labelWarning.Text = "Warning: There is no Quantity column, please add one.";
			this.labelWarning.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(0, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "Columns:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 72);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(560, 3);
			this.splitter1.TabIndex = 3;
			this.splitter1.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.panelBottom);
			this.panel2.Controls.Add(this.splitter2);
			this.panel2.Controls.Add(this.panelMiddle);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 75);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(560, 333);
			this.panel2.TabIndex = 4;
			// 
			// panelBottom
			// 
			this.panelBottom.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelBottom.Location = new System.Drawing.Point(0, 136);
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.Size = new System.Drawing.Size(560, 197);
			this.panelBottom.TabIndex = 2;
			// 
			// splitter2
			// 
			this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter2.Location = new System.Drawing.Point(0, 128);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(560, 8);
			this.splitter2.TabIndex = 1;
			this.splitter2.TabStop = false;
			// 
			// panelMiddle
			// 
			this.panelMiddle.Controls.Add(this.dataGrid1);
			this.panelMiddle.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelMiddle.Location = new System.Drawing.Point(0, 0);
			this.panelMiddle.Name = "panelMiddle";
			this.panelMiddle.Size = new System.Drawing.Size(560, 128);
			this.panelMiddle.TabIndex = 0;
			// 
			// dataGrid1
			// 
			this.dataGrid1.AllowNavigation = false;
			this.dataGrid1.AllowSorting = false;
			this.dataGrid1.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGrid1.CaptionVisible = false;
			this.dataGrid1.DataMember = "";
			this.dataGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(0, 0);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.ParentRowsVisible = false;
			this.dataGrid1.PreferredColumnWidth = 120;
			this.dataGrid1.RowHeadersVisible = false;
			this.dataGrid1.Size = new System.Drawing.Size(560, 128);
			this.dataGrid1.TabIndex = 0;
			this.dataGrid1.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged);
			// 
			// AudCfgXmlMaterialPanel
			// 
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panelTop);
			this.Name = "AudCfgXmlMaterialPanel";
			this.Size = new System.Drawing.Size(560, 408);
			this.panelTop.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panelMiddle.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region AudCfgPanel Members

		/// <summary>
		/// Init has to run before PrepareToDisplay, because binding the grid can raise
		/// CurrentCellChanged, and updateSubPanel then uses subPanelManager, which is created here.
		/// </summary>
		public void Init()
		{
			createColumnTableStyle();
			initSubPanel();
		}

		public bool PrepareToDisplay()
		{
			loadData();
			return true;
		}

		public void Save()
		{
			// Save before the panel was ever displayed does nothing, since dataMan is only created
			// in loadData.
			if(dataMan != null)
			{
				// The save is refused with a message when there are fewer than two columns or
				// GetQuantityColumnCount returns zero; a single column fails this check whatever
				// its type.
				if(dataMan.Columns.Count >= 2 && dataMan.Columns.GetQuantityColumnCount() > 0)
				{
					saveData();
				}
				else
				{
					MessageBox.Show("At least two columns are required, or there is no Quantity Column.\nThe material columns will not be saved to file, please reconfigure them.", 
						"Save Material Column Failed");
				}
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

		// UI init //////////////////////////////////////////////////////////////

		private void createColumnTableStyle()
		{
			// The style is built once; its MappingName must match the bound table's name,
			// Material_Column, for the grid to apply these column styles.
			if(tableStyle == null)
			{
				tableStyle = new AudCfgDataGridTableStyle();
				tableStyle.MappingName = "Material_Column";
				tableStyle.AllowSorting = false;
				tableStyle.RowHeadersVisible = true;

				// add columns to grid
				DataGridColumnStyle ds;
				ds = new DataGridTextBoxColumn();
				ds.MappingName  = "name";
				ds.HeaderText = "Name";
				ds.Width = 150;
				tableStyle.GridColumnStyles.Add( ds );

				// Display and Value are identical, so the cell stores the same lower-case text the
				// user sees; updateSubPanel later turns that text into a ColumnType with
				// GetColumnType.
				DataTable typeValues = new DataTable();
				typeValues.Columns.Add("Display");
				typeValues.Columns.Add("Value");
				typeValues.Rows.Add(new string[] { "text", "text"} );
				typeValues.Rows.Add(new string[] { "combo", "combo"} );
				typeValues.Rows.Add(new string[] { "number", "number" } );
				typeValues.Rows.Add(new string[] { "graphic", "graphic"} );

				ds = new AudCfgComboBoxColumn( typeValues, "Display", "Value", true );
				ds.MappingName = "type";
				ds.HeaderText = "Type";
				ds.Width = 60;
				tableStyle.GridColumnStyles.Add( ds );

				DataTable placementValues = new DataTable();
				placementValues.Columns.Add("Display");
				placementValues.Columns.Add("Value");
				placementValues.Rows.Add(new string[] { "Yes", "Yes"} );
				placementValues.Rows.Add(new string[] { "No", "No"} );

				ds = new AudCfgComboBoxColumn( placementValues, "Display", "Value", true );
				ds.MappingName = "placement";
				ds.HeaderText = "Show in sub-grid?";
				ds.Width = 100;
				tableStyle.GridColumnStyles.Add( ds );

				ds = new DataGridTextBoxColumn();
				ds.MappingName  = "length";
				ds.HeaderText = "Length";
				ds.Width = 60;
				tableStyle.GridColumnStyles.Add( ds );

				ds = new DataGridTextBoxColumn();
				ds.MappingName  = "default";
				ds.HeaderText = "Default";
				ds.Width = 150;
				tableStyle.GridColumnStyles.Add( ds );

				tableStyle.AddEmptyColumn(this.dataGrid1);

				dataGrid1.TableStyles.Add( tableStyle );
			}
		}

		private void initSubPanel()
		{
			if(subPanelManager == null)
			{
				subPanelManager = new AudCfgXmlMaterialSubPanelManager();
				subPanelManager.Init(panelBottom);
			}
		}

		// Data /////////////////////////////////////////////////////////////////

		private void loadData()
		{
			// load materials data
			if( dataMan == null )
			{
				dataMan = new AudCfgXmlMaterialDataManager();
				dataMan.Load();
			}
			loadColumnTable();
			// Passing null makes the combo pick its entry by the stored quantity column name
			// rather than by id.
			loadQuantityColumnComboBox(null);			
		}

		private void loadColumnTable()
		{
			if(columnTableMan == null)
			{
				columnTableMan = new AudCfgXmlMaterialColumnTableManager(dataMan);
				columnTableMan.MaterialPanel = this;
				columnTableMan.Load();

				DataTable data = columnTableMan.Table;
				dataGrid1.SetDataBinding(data, null);
			}
		}

		private void loadQuantityColumnComboBox(string id)
		{
			if(dataMan != null)
			{
				DataTable data = new DataTable();
				data.Columns.Add("id");
				data.Columns.Add("name");

				DataRow row;
				foreach(AudCfgXmlMaterialColumn col in dataMan.Columns)
				{
					// Only number columns can be the quantity column, so columns of other types
					// never appear in the combo.
					if(col.Type == AudCfgXmlMaterialColumn.ColumnType.Number)
					{
						row = data.NewRow();
						row["id"] = col.Id;
						row["name"] = col.Name;
						data.Rows.Add(row);
					}
				}

				comboQuantityColumn.DataSource = data;
				comboQuantityColumn.DisplayMember = "name";
				comboQuantityColumn.ValueMember = "id";

				if(id == null)
				{
					comboQuantityColumn.Text = dataMan.QuantityColumnName;
				}
				else
				{
					// let's use id to set it
					comboQuantityColumn.SelectedValue = id;
				}

				// If neither the name nor the id matched an item, the first number column is
				// selected and the model's quantity name is overwritten with whatever the combo
				// now shows; with no number columns the warning is shown and the model's name is
				// left unchanged.
				if(comboQuantityColumn.Items.Count > 0)
				{
					if(comboQuantityColumn.SelectedIndex < 0)
					{
						comboQuantityColumn.SelectedIndex = 0;
					}

					updateQuantityColumnName(comboQuantityColumn.Text);
					labelWarning.Visible = false;
				}
				else
				{
					labelWarning.Visible = true;
				}
			}
		}

		public void SyncQuantityColumn()
		{
			// sometime the data model isn't updated yet but the combobox has
			// already been updated by user.
			// so we need to sync them manually
			object id = comboQuantityColumn.SelectedValue;
			// The current selection's id is applied again after the list is rebuilt, so the same
			// column stays chosen while it is still a number column; with nothing selected the id
			// is null and the rebuild matches by name instead.
			loadQuantityColumnComboBox((string)id);
		}

		private void saveData()
		{
			// first check if there any pending sub panel data is unsaved
			if(subPanelManager != null)
			{
				// Pending sub-panel edits are written first, so they are part of what dataMan.Save
				// writes out.
				subPanelManager.SaveSubPanel();
			}

			if(dataMan != null)
			{
				dataMan.Save();
			}
		}

		//////////////////////////////////////////////////////////////////////////

		private void updateSubPanel()
		{
			int index = dataGrid1.CurrentRowIndex;
			DataTable table = columnTableMan.Table;
			
			// CurrentRowIndex can point at the grid's new-row line, one past the last table row;
			// that index is skipped and the sub-panel keeps its previous content.
			if(index < table.Rows.Count)
			{
				DataRow row = table.Rows[index];
				// The row's id column links the grid row to its column object in dataMan.
				string id = (string)row["id"];
				AudCfgXmlMaterialColumn col = dataMan.Columns[id];
				
				// update datamodel's column type by reading the current datarow
				// since it might not have applied if the user just changed the cell
				string sType = (string)row["type"];
				AudCfgXmlMaterialColumn.ColumnType type = columnTableMan.GetColumnType(sType);
				col.Type = type;

				subPanelManager.LoadSubPanel(col);				
			}
		}
		
		private void updateQuantityColumnName(string name)
		{
			if(dataMan != null)
			{
				dataMan.QuantityColumnName = name;
			}
		}

		private void dataGrid1_CurrentCellChanged(object sender, System.EventArgs e)
		{
			updateSubPanel();
			// Focus is put back on the grid after the sub-panel is loaded, so keyboard navigation
			// continues in the grid.
			dataGrid1.Focus();
		}

		private void comboQuantityColumn_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			if(comboQuantityColumn.SelectedIndex >= 0)
			{
				// Text still holds the previous entry while the commit event runs.
				string name = comboQuantityColumn.GetItemText(comboQuantityColumn.SelectedItem);
				updateQuantityColumnName(name);
			}
		}
	}
}
