/*
 * Edits a grid that pairs I: variables with A: variables, bound to the AVar table of
 * AudCfgXmlAVariableDataManager. PrepareToDisplay builds the table style and loads the data only
 * on its first call, so later calls keep the existing binding and any unsaved edits. The
 * A:Variable column is a combo box. Its choices come from the id attributes of field nodes in the
 * ProjectExplorer function. Save moves focus off the grid before asking the data manager to save.
 */
namespace AudConfig
{
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Xml;
	using System.Data;

    internal class AudCfgXmlAVariablePanel :  System.Windows.Forms.UserControl,AudCfgPanel
	{
		private System.Windows.Forms.DataGrid dataGridAVar;
		private System.Windows.Forms.TextBox dummyTextBox;
		private AudCfgDataGridTableStyle tableStyle;
		private AudCfgXmlAVariableDataManager dataManager;
		private System.ComponentModel.Container components = null;

		public AudCfgXmlAVariablePanel()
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
			this.dataGridAVar = new System.Windows.Forms.DataGrid();
			this.dummyTextBox = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.dataGridAVar)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridAVar
			// 
			this.dataGridAVar.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridAVar.CaptionVisible = false;
			this.dataGridAVar.DataMember = "";
			this.dataGridAVar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGridAVar.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridAVar.Location = new System.Drawing.Point(0, 0);
			this.dataGridAVar.Name = "dataGridAVar";
			this.dataGridAVar.RowHeadersVisible = false;
			this.dataGridAVar.Size = new System.Drawing.Size(528, 424);
			this.dataGridAVar.TabIndex = 0;
			// 
			// dummyTextBox
			// 
			this.dummyTextBox.Location = new System.Drawing.Point(192, 360);
			this.dummyTextBox.Name = "dummyTextBox";
			this.dummyTextBox.TabIndex = 1;
			this.dummyTextBox.Text = "textBox1";
			this.dummyTextBox.Visible = false;
			// 
			// AudCfgXmlAVariablePanel
			// 
			this.Controls.Add(this.dummyTextBox);
			this.Controls.Add(this.dataGridAVar);
			this.Name = "AudCfgXmlAVariablePanel";
			this.Size = new System.Drawing.Size(528, 424);
			((System.ComponentModel.ISupportInitialize)(this.dataGridAVar)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region AudCfgPanel implement

		public void Init()
		{}

		public bool PrepareToDisplay()
		{
			createTableStyle();
			loadData();
			return true;
		}

		public void Save()
		{
			// Showing and focusing the hidden text box takes focus away from the grid, so a cell
			// still being edited is committed to the bound table before saving.
			dummyTextBox.Show();
			dummyTextBox.Focus();
			dummyTextBox.Hide();
			// Calling Save before PrepareToDisplay has loaded data saves nothing.
			if(dataManager!=null)
			{
				dataManager.SaveAVarData();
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

		#region Private definition
		private void createTableStyle()
		{
			if(tableStyle==null)
			{
				tableStyle=new AudCfgDataGridTableStyle();
				tableStyle.MappingName="AVar";
				// AllowSorting is set twice; the later true assignment is the one that holds.
				tableStyle.AllowSorting=false;
				tableStyle.RowHeadersVisible=true;
				tableStyle.AllowSorting=true;

				#region Add table column style
				DataGridColumnStyle ivaColumnStyle=new DataGridTextBoxColumn();
				ivaColumnStyle.MappingName="IVar";
				ivaColumnStyle.HeaderText="I:Variable";
				ivaColumnStyle.ReadOnly=false;
				ivaColumnStyle.Width=150;
				tableStyle.GridColumnStyles.Add(ivaColumnStyle);

				DataTable dt=generateAVarTable();
				// Each choice row holds the same "A:" string in Display and Value, so the stored
				// value matches what the user sees.
				DataGridColumnStyle evaColumn=new AudCfgComboBoxColumn(dt,"Display","Value",true);
				evaColumn.MappingName="AVar";
				evaColumn.HeaderText="A:Variable";
				evaColumn.ReadOnly=false;
				evaColumn.Width=150;
				tableStyle.GridColumnStyles.Add(evaColumn);
				
				tableStyle.AddEmptyColumn(dataGridAVar);
				// Finally
				dataGridAVar.TableStyles.Add(tableStyle);
				#endregion
			}
		}

		/// <summary>
		/// Each field node with an id attribute yields one row whose display and value are both
		/// "A:" plus the id; for example, id Owner gives A:Owner. Nodes without an id are skipped,
		/// and duplicate ids give duplicate rows.
		/// </summary>
		private DataTable generateAVarTable()
		{
			AudCfgDataFunction dataFunc=AudCfgDataCenter.GlobalDataCenter.GetFunction("ProjectExplorer");
			string xpath="function/config/tab/section/field";
			XmlNodeList nodeList=dataFunc.GetNodeListByXPath(xpath);

			DataTable dt=new DataTable();
			dt.Columns.Add("Display");
			dt.Columns.Add("Value");
			

			foreach(XmlNode node in nodeList)
			{
				if(node.Attributes["id"]!=null)
				{
					string var="A:"+node.Attributes["id"].Value;
					dt.Rows.Add(new string[]{var,var});
				}
			}
			return dt;
		}

		private void loadData()
		{
			if(dataManager==null)
			{
				dataManager=new AudCfgXmlAVariableDataManager();
				dataManager.Load();
				this.dataGridAVar.SetDataBinding(dataManager.AVarTable,null);
			}
		}
	
		#endregion
	}
}
