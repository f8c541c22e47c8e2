/*
 * Shows one named view of the shared zone table in a DataGrid. The constructor builds a table
 * style from this view's column list in the ZoneEditorView function and binds the grid to ZETable.
 * Width changes on a column go through the parent panel to every view of that panel. In the view
 * named "All", Ctrl+V with tab-separated clipboard text inserts one table row per pasted line at
 * the current row and selects the inserted rows.
 */
namespace AudConfig
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms; 
	using System.Data;

	/// <summary>
	/// Summary description for AudCfgZoneEditorTableView.
	/// </summary>
	class AudCfgZoneEditorView : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.DataGrid zeDataGrid;
		private System.Windows.Forms.Panel panel1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Hidden focus target used by FinishDataGridEditing.
		/// </summary>
		private System.Windows.Forms.TextBox dummyTextBox;

		private string viewName;
		private AudCfgZoneDataTable zoneDataTable;
		private AudCfgZoneEditorLabelHelper labelHelper = new AudCfgZoneEditorLabelHelper();
		private AudCfgZoneEditorPanel parentPanel;

		public AudCfgZoneEditorView(AudCfgZoneEditorPanel parentPanel, AudCfgZoneDataTable zeDataTable, string viewName)
		{
			this.zoneDataTable = zeDataTable;
			this.parentPanel = parentPanel;
			this.viewName = viewName;
			InitializeComponent();

			setupTableStyle();
			initData();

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
			this.zeDataGrid = new System.Windows.Forms.DataGrid();
			this.panel1 = new System.Windows.Forms.Panel();
			this.dummyTextBox = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.zeDataGrid)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// zeDataGrid
			// 
			this.zeDataGrid.BackgroundColor = System.Drawing.SystemColors.Window;
			this.zeDataGrid.CaptionVisible = false;
			this.zeDataGrid.DataMember = "";
			this.zeDataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.zeDataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.zeDataGrid.Name = "zeDataGrid";
			this.zeDataGrid.RowHeadersVisible = false;
			this.zeDataGrid.Size = new System.Drawing.Size(664, 552);
			this.zeDataGrid.TabIndex = 1;
			this.zeDataGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.zeDataGrid_KeyDown);
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.zeDataGrid,
																				 this.dummyTextBox});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(664, 552);
			this.panel1.TabIndex = 3;
			// 
			// dummyTextBox
			// 
			this.dummyTextBox.Location = new System.Drawing.Point(416, 528);
			this.dummyTextBox.Name = "dummyTextBox";
			this.dummyTextBox.TabIndex = 2;
			this.dummyTextBox.Text = "textBox1";
			this.dummyTextBox.Visible = false;
			// 
			// AudCfgZoneEditorView
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panel1});
			this.Name = "AudCfgZoneEditorView";
			this.Size = new System.Drawing.Size(664, 552);
			((System.ComponentModel.ISupportInitialize)(this.zeDataGrid)).EndInit();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public void UpdateColumnWidth(string colName, int width)
		{
			DataGridTableStyle style = zeDataGrid.TableStyles["table"];
			if (style == null)
				return;
			DataGridColumnStyle column = style.GridColumnStyles[colName];
			if (column == null)
				return;
			column.Width = width;
		}

		public void FinishDataGridEditing()
		{
			// Moving focus off the grid ends the current cell edit so its value reaches the row;
			// the box is shown briefly because a hidden control cannot take focus.
			this.dummyTextBox.Show();
			this.dummyTextBox.Focus();
			this.dummyTextBox.Hide();
		}

		#region private
		private void setupTableStyle()
		{
			string tableName = zoneDataTable.ZETableName;
			string xpathCol = string.Format("/function/table[@name=\"{0}\"]/view[@name=\"{1}\"]/column/@name",
				tableName, viewName);
			string xpathViewName = string.Format("/function/table[@name=\"{0}\"]/view[@name=\"{1}\"]",tableName, viewName);
			AudCfgDataFunction func=
				AudCfgDataCenter.GlobalDataCenter.GetFunction("ZoneEditorView");
			string[] columnNames = func.GetValueArrayByXPath(xpathCol);

			AudCfgDataGridTableStyle style = new AudCfgDataGridTableStyle();
			// This must match the DataTable name "table" that the panel creates or reads, or the
			// style is not applied.
			style.MappingName = "table";
			style.AllowSorting = false;
			style.RowHeadersVisible = true;
			style.PreferredColumnWidth = 75;
			System.Xml.XmlNode viewNode = func.GetNodeByXPath(xpathViewName);
			// Sorting ends up enabled unless the view has allowsorting equal to "false", compared
			// case-insensitively; the earlier setting is always overwritten.
			if(viewNode.Attributes["allowsorting"] != null)
			{
				if(viewNode.Attributes["allowsorting"].Value.ToLower().Equals("false"))
				{
					style.AllowSorting = false;
				}
				else
				{
					style.AllowSorting = true;	
				}
			}
			else
			{
				style.AllowSorting = true;
			}

			//Determine if xml file in the ZoneEditorView.func has some columns
			//not declared in xml file in the ZoneEditorTableSchema.func 
			bool bFound = false;
			// Once a column has come from labelHelper, bFound stays true and every later column
			// skips the ColumnStyleHelper lookup and goes straight to labelHelper; a column that
			// neither helper resolves is left out.
			foreach( string colName in columnNames) 
			{				
				DataGridColumnStyle columnStyle = null;

				//If no other columns have been found in existent xml file
				//continue to search the existent
				if(!bFound)
				{
					columnStyle = AudCfgZoneEditorColumnStyleHelper.Helper.GetColumnStyle(tableName, colName);
				}

				//If no columns to create in the existent xml file, 
				//try to create columns in the ZoneEditorView xml file
				if(bFound || columnStyle == null)
				{
					columnStyle = this.labelHelper.GetColumnStyle(tableName, colName);
					if (columnStyle == null)
						continue;
					//Search completed in the ZoneEditorTableSchema xml file
					bFound = true;
				}

				style.GridColumnStyles.Add(columnStyle);
				// Width drags are reported to the parent panel, which passes them on to every
				// view.
				columnStyle.WidthChanged +=new EventHandler(OnColumn_WidthChanged);
			}
			style.AddEmptyColumn(this.zeDataGrid);

			this.zeDataGrid.TableStyles.Add(style);

			
		}

		private void initData()
		{				
			this.zeDataGrid.SetDataBinding(zoneDataTable.ZETable, null);
		}

		private void propagateColumnWidthChange(DataGridColumnStyle column)
		{
			string colName = column.MappingName;
			int width = column.Width;
			parentPanel.UpdateColumnWidthOnAllViews(colName, width);
		}

		public void SetDataGridReadStatus(bool readOnly)
		{
			this.zeDataGrid.ReadOnly = readOnly;
		}


		#endregion
		
		private void OnColumn_WidthChanged(object sender, EventArgs e)
		{
			DataGridColumnStyle col = (DataGridColumnStyle)sender;
			propagateColumnWidthChange(col);
		}

		private void zeDataGrid_KeyDown(object sender, KeyEventArgs e)
		{
			if(Clipboard.ContainsText() 
			   && (this.viewName == "All")
			   && e.Modifiers == Keys.Control
			   && e.KeyCode == Keys.V)
			{
				string txt = Clipboard.GetText(TextDataFormat.Text);
				// Only text containing a tab is pasted as rows; other text is left to the grid's
				// normal handling because Handled stays false.
				if(txt.Contains("\t"))
				{
					e.Handled = true;

					DataView data = ((DataTable)this.zeDataGrid.DataSource).DefaultView;

					//add rows
					// A spreadsheet ends each row with CR LF, the last one too.
					string[] lines = txt.TrimEnd('\r', '\n').Split('\n');
					//Remember these newly added rows
					ArrayList newRows = new ArrayList();
					//Start from the currently selected row above
					int targetIndex = tableRowIndex(this.zeDataGrid.CurrentRowIndex);
					// With no current row, the pasted rows are appended after the last view row.
					if (-1 == targetIndex)
						targetIndex = data.Count;
					foreach(string line in lines) 
					{						
						DataRow row = this.zoneDataTable.ZETable.NewRow();
						string[] items = 
							line.TrimEnd('\r').Split('\t');
						int gColIndex = 0;
						foreach(string item in items)
						{
							// Paste position follows grid column order, mapped to a table column
							// by name; for example, item 0 lands in whatever table column the
							// first grid column shows, and items past the last grid column are
							// dropped.
							int tColIndex = tableColumnIndex(gColIndex);
							if (-1 != tColIndex)
								row[tColIndex] = item;
							gColIndex++;
						}
						this.zoneDataTable.ZETable.Rows.InsertAt(row,targetIndex);
						newRows.Add(row);
						// Incrementing keeps the pasted lines in their original order.
						targetIndex++;
					}
					//Select these newly added rows
					int gridRowIndex = 0;
					// Walks the default view so that the index counts grid rows in display order.
					foreach (DataRowView rowView in data)
					{
						if (newRows.Contains(rowView.Row))
						{
							this.zeDataGrid.Select(gridRowIndex);
						}
						gridRowIndex++;
					}
				}
			}
		}

		/// <summary>
		/// Converts a grid row position to its index in ZETable.Rows, which can differ when the
		/// view is sorted; returns -1 when out of range.
		/// </summary>
		private int tableRowIndex(int gridRowIndex)
		{
			DataView data = ((DataTable)this.zeDataGrid.DataSource).DefaultView;
			if (gridRowIndex < 0 || gridRowIndex >= data.Count)
				return -1;
			DataRowView row =  data[gridRowIndex];
			if (null == row)
				return gridRowIndex;
			return this.zoneDataTable.ZETable.Rows.IndexOf(row.Row);
		}
		/// <summary>
		/// Returns -1 when there is no style, the position is past the last column style, or the
		/// column's name is not in the table.
		/// </summary>
		private int tableColumnIndex(int gridColumnIndex)
		{
			DataGridTableStyle style = this.zeDataGrid.TableStyles["table"];
			if (null == style)
				return -1;
			if (gridColumnIndex >= style.GridColumnStyles.Count)
				return -1;
			DataGridColumnStyle column = style.GridColumnStyles[gridColumnIndex];
			if (null == column)
				return -1;
			string columnMappingName = column.MappingName;
			return this.zoneDataTable.ZETable.Columns.IndexOf(columnMappingName);
		}
	}
}
