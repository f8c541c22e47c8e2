using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// Grid of the I:Variables of one folder of "IVariableSchema" (the panel's name), with the
	/// values editable; variables above the current security level are hidden. Derived panels
	/// show another table or other rows.
	/// </summary>
	internal class AudCfgIVariablePanel : System.Windows.Forms.UserControl, AudCfgPanel
	{
		protected System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.TextBox dummyTextBox;
		protected DataView dataView;
		protected DataGridTableStyle tableStyle;
		private string panelName;

		private System.ComponentModel.Container components = null;

		public AudCfgIVariablePanel(string name)
		{
			this.panelName = name;
			InitializeComponent();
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
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.dummyTextBox = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid1
			// 
			this.dataGrid1.AllowNavigation = false;
			this.dataGrid1.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGrid1.CaptionVisible = false;
			this.dataGrid1.DataMember = "";
			this.dataGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(0, 0);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.Size = new System.Drawing.Size(528, 424);
			this.dataGrid1.TabIndex = 0;
			// 
			// dummyTextBox
			// 
			this.dummyTextBox.Location = new System.Drawing.Point(192, 360);
			this.dummyTextBox.Name = "dummyTextBox";
			this.dummyTextBox.TabIndex = 1;
			this.dummyTextBox.Visible = false;
			// 
			// AudCfgIVariablePanel
			// 
			this.Controls.Add(this.dummyTextBox);
			this.Controls.Add(this.dataGrid1);
			this.Name = "AudCfgIVariablePanel";
			this.Size = new System.Drawing.Size(528, 424);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region AudCfgPanel Members
		public void Init()
		{
		}

		/// <summary>
		/// The table is loaded on the first display; the row filter is set again on every display,
		/// since the security level may have changed.
		/// </summary>
		public bool PrepareToDisplay()
		{
			createTableStyle();
			if (dataView == null)
			{
				DataTable table = loadDataTable();
				if (table == null)
				{
					return false;
				}
				dataView = new DataView(table);
				dataView.AllowNew = false;
				dataView.AllowDelete = false;
			}
			// Unbound while the filter is set and bound again after, so the grid counts the
			// filtered rows and no row the grid has not laid out becomes its current cell.
			dataGrid1.SetDataBinding(null, null);
			setRowFilter();
			dataGrid1.SetDataBinding(dataView, null);
			return true;
		}

		/// <summary>
		/// Moving the focus off the grid ends a pending cell edit before the table is saved.
		/// </summary>
		public void Save()
		{
			if (dataView != null)
			{
				dummyTextBox.Show();
				dummyTextBox.Focus();
				dummyTextBox.Hide();
				saveDataTable();
			}
		}

		public Control HostControl
		{
			get {return this;}
		}
		#endregion

		protected virtual void saveDataTable()
		{
			AudCfgIVariableTable.GlabalIVariableTable.Save();
		}

		protected virtual DataTable loadDataTable()
		{
			return AudCfgIVariableTable.GlabalIVariableTable.IVariableTable;
		}

		/// <summary>
		/// Keeps the variables of the panel's folder, when the schema has such a folder, whose
		/// level is not above the current security level.
		/// </summary>
		protected virtual void setRowFilter()
		{
			if (dataView != null)
			{
				string filter = string.Format("Convert(securitylevel, 'System.Int32') <= {0}",
					AudCfgSecurityManager.GlobalManager.CurrentLevel);
				AudCfgDataFunction ivFunction = AudCfgDataCenter.GlobalDataCenter.GetFunction("IVariableSchema");
				string xpath = String.Format("//folder[@name=\"{0}\"]/item/@name", panelName);
				string[] names = ivFunction.GetValueArrayByXPath(xpath);
				if (names.Length > 0)
				{
					filter += " and name in (";
					for (int i = 0; i < names.Length; i++)
					{
						filter += (i > 0 ? ", '" : "'") + AudCfgStringHelper.GetEscapedFilterString(names[i]) + "'";
					}
					filter += ")";
				}
				dataView.RowFilter = filter;
			}
		}

		protected virtual void createTableStyle()
		{
			if (tableStyle == null)
			{
				AudCfgDataGridTableStyle ts = new AudCfgDataGridTableStyle();
				ts.MappingName = "variable";
				ts.AllowSorting = true;
				ts.RowHeadersVisible = false;

				DataGridColumnStyle col1 = new DataGridTextBoxColumn();
				col1.MappingName = "name";
				col1.HeaderText = "I:Variable";
				col1.ReadOnly = true;
				col1.Width = 100;
				ts.GridColumnStyles.Add(col1);

				DataGridColumnStyle col2 = new AudCfgIVariableColumn();
				col2.MappingName = "value";
				col2.HeaderText = "Value";
				col2.ReadOnly = false;
				col2.Width = 180;
				ts.GridColumnStyles.Add(col2);

				DataGridColumnStyle col3 = new DataGridTextBoxColumn();
				col3.MappingName = "description";
				col3.HeaderText = "Description";
				col3.ReadOnly = true;
				col3.Width = 300;
				ts.GridColumnStyles.Add(col3);

				ts.AddEmptyColumn(dataGrid1);

				tableStyle = ts;
				dataGrid1.TableStyles.Add(tableStyle);
			}
		}
	}
}
