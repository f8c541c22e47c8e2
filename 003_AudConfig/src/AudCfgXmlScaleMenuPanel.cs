using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;


namespace AudConfig {
	/// <summary>
	/// Summary description for AudCfgXmlScaleMenuPanel.
	/// </summary>
	internal class AudCfgXmlScaleMenuPanel : UserControl, AudCfgPanel {
		private TextBox dummyTextBox;
		private DataGrid dataGridScaleMenu;

		private DataGridTableStyle tableStyle;
		private AudCfgXmlScaleMenuDataManager dataManager;
		private System.ComponentModel.Container components = null;

		public AudCfgXmlScaleMenuPanel() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.dataGridScaleMenu = new System.Windows.Forms.DataGrid();
			this.dummyTextBox = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.dataGridScaleMenu)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridScaleMenu
			// 
			this.dataGridScaleMenu.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridScaleMenu.CaptionVisible = false;
			this.dataGridScaleMenu.DataMember = "";
			this.dataGridScaleMenu.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGridScaleMenu.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridScaleMenu.Location = new System.Drawing.Point(0, 0);
			this.dataGridScaleMenu.Name = "dataGridScaleMenu";
			this.dataGridScaleMenu.Size = new System.Drawing.Size(496, 368);
			this.dataGridScaleMenu.TabIndex = 0;
			// 
			// dummyTextBox
			// 
			this.dummyTextBox.Location = new System.Drawing.Point(208, 304);
			this.dummyTextBox.Name = "dummyTextBox";
			this.dummyTextBox.TabIndex = 1;
			this.dummyTextBox.Text = "textBox1";
			this.dummyTextBox.Visible = false;
			// 
			// AudCfgXmlScaleMenuPanel
			// 
			this.Controls.Add(this.dummyTextBox);
			this.Controls.Add(this.dataGridScaleMenu);
			this.Name = "AudCfgXmlScaleMenuPanel";
			this.Size = new System.Drawing.Size(496, 368);
			((System.ComponentModel.ISupportInitialize)(this.dataGridScaleMenu)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Interface AudCfgPanel 
		public void Init() {
			// A lot of additional initialization should be set here, but we will do that in PrepareToDisplay, in which
			// case we can refresh some table style style for the I-Variable table
		}
		public bool PrepareToDisplay() {
			// Load Table Style
			createTableStyle();

			// Load Data for display
			loadData();
			
			return true;
		}

		/// <summary>
		/// Moving the focus to a hidden text box commits the grid's current edit before the data is
		/// saved.
		/// </summary>
		public void Save() {
			/* 
			 * Changes in the data grid will not fire validate event until the controls loose the focus. So here
			 * we simulate the focusing event:
			 */
			dummyTextBox.Show();
			dummyTextBox.Focus();
			dummyTextBox.Hide();

			if (dataManager!=null) {
				dataManager.SaveScaleMenuData();
			}
		}

		/* Host Control Property */
		public Control HostControl {
			get {return this;}
		}
		#endregion

		/// <summary>
		/// The style is built only once. The sort flag is turned off while the fixed columns and
		/// the filler column are added, then turned on again.
		/// </summary>
		private void createTableStyle() {
			if (tableStyle==null) {
				// Typical table style: fixed columns
				AudCfgDataGridTableStyle typicalTable = new AudCfgDataGridTableStyle();
				typicalTable.MappingName = "scalemenu";
				typicalTable.AllowSorting = false;
				typicalTable.RowHeadersVisible = true;
				
				DataGridColumnStyle typicalNameColumn = new DataGridTextBoxColumn();
				typicalNameColumn.MappingName = "Feet";
				typicalNameColumn.HeaderText = "Feet";
				typicalNameColumn.ReadOnly = false;
				typicalNameColumn.Width = 120;
				typicalTable.GridColumnStyles.Add(typicalNameColumn);

				DataGridColumnStyle typicalValueColumn = new DataGridTextBoxColumn();
				typicalValueColumn.MappingName = "ScaleFactor";
				typicalValueColumn.HeaderText = "Scale Factor";
				typicalValueColumn.ReadOnly = false;
				typicalValueColumn.Width = 120;
				typicalTable.GridColumnStyles.Add(typicalValueColumn);

				// Assign the table style to tableStyle so that later refreshs can judge it and use it directly rather than construct again
				typicalTable.AddEmptyColumn(this.dataGridScaleMenu);
				typicalTable.AllowSorting = true;
				tableStyle = typicalTable;

				dataGridScaleMenu.TableStyles.Add(tableStyle);
			}
		}

		private void loadData() {
			// Data is loaded and bound only the first time the panel is shown, so later displays
			// keep the user's edits.
			if (dataManager==null) {
				dataManager = new AudCfgXmlScaleMenuDataManager();
				dataManager.Load(); 
			
				// Set data binding to IVariable table
				dataGridScaleMenu.SetDataBinding(dataManager.ScaleMenuTable,null);
			}
		}
	}
}
