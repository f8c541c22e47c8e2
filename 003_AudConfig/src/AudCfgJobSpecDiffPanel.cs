/*
 * Shows the job-spec I:Variables whose override flag is 'Yes' in an editable grid next to the
 * value from the main configuration, and lets the user revert one of them or all of them. The four
 * overrides give the base panel its table, row filter, grid style and save step, with ivTable as
 * the backing store. A right-click on a cell stores the row in rightClickRow and opens the revert
 * menu. The menu handlers copy the main value into the job-spec row and blank its override flag,
 * which drops that row out of the filtered view.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace AudConfig
{
	internal class AudCfgJobSpecDiffPanel : AudCfgIVariablePanel
	{
		private AudCfgJobSpecIVariableTable ivTable;
		private ContextMenu revertContextMenu;
		private MenuItem revertMenu;
		private MenuItem revertAllMenu;
		/// <summary>
		/// Index into dataView of the last right-clicked cell row; it is -1 until the first
		/// right-click and is checked against dataView.Count before use, because the view shrinks
		/// after a revert.
		/// </summary>
		private int rightClickRow = -1;

		public AudCfgJobSpecDiffPanel(AudCfgJobSpecIVariableTable ivTable) : base("JobSpecDiff")
		{
			this.ivTable = ivTable;
			initContextMenu();
			// Right-clicks are handled on MouseUp so the clicked row can be selected and
			// remembered before the menu opens.
			dataGrid1.MouseUp += new MouseEventHandler(dataGrid_MouseUp);
		}

		private void initContextMenu()
		{
			revertContextMenu = new ContextMenu();
			revertMenu = new MenuItem();
			revertAllMenu = new MenuItem();
			revertContextMenu.MenuItems.AddRange(new MenuItem[] {revertMenu, revertAllMenu});
			
			revertMenu.Index = 0;
			revertMenu.Text = "Revert";
			revertMenu.Click += new EventHandler(this.revertMenu_Click);

			revertAllMenu.Index = 1;
			revertAllMenu.Text = "Revert All";
			revertAllMenu.Click += new EventHandler(this.revertAllMenu_Click);
		}

		#region from AudCfgIVariablePanel
		protected override void saveDataTable()
		{
			ivTable.Save();
		}

		/// <summary>
		/// Returns null when reading IVariableTable throws, after reporting the failure to the
		/// global status reporter and showing the exception message.
		/// </summary>
		protected override DataTable loadDataTable()
		{
			DataTable ivTable = null;
			try
			{
				ivTable = this.ivTable.IVariableTable;
			}
			catch (Exception e)
			{
				string caption = "The IVariable data table can not be loaded!";
				AudCfgStatusReporter.GlobalReporter.Report(caption);
				string text = e.Message;
				System.Windows.Forms.MessageBox.Show(text, caption, 
					MessageBoxButtons.OK
				);
			}
			return ivTable;
		}

		protected override void setRowFilter()
		{
			if (dataView != null)
			{
				// Only overridden rows are shown; with password items P1 and P2 the loop builds "
				// override='Yes' and (not name='P1') and (not name='P2')".
				string filter = " override='Yes'";
				// set filter to filter out password ivariables
				AudCfgDataFunction ivFunction = AudCfgDataCenter.GlobalDataCenter.GetFunction("IVariableSchema");
				
				
				string xpath = String.Format("//folder[@name=\"{0}\"]/item/@name", "EditPasswords");
				// Names of the items in the EditPasswords folder of the IVariableSchema function.
				string[] passwordNames = ivFunction.GetValueArrayByXPath(xpath);

				foreach (string passwordName in passwordNames) 
				{
					filter += String.Format(" and (not name='{0}')", passwordName);
				}

				// Rows can be edited but not added or deleted through the view.
				dataView.AllowNew = false;
				dataView.AllowDelete = false;
				// An exception from a filter expression the view rejects is swallowed.
				try
				{
					dataView.RowFilter = filter;
				}
				catch (Exception)
				{
				}
			}	
		}

		protected override void createTableStyle()
		{
			if (tableStyle == null)
			{
                AudCfgDataGridTableStyle ts = new AudCfgDataGridTableStyle();
				ts.MappingName = "variable";
				ts.AllowSorting = false;
				ts.RowHeadersVisible = false;
				ts.AllowSorting = true;

				// Add a Column Style to the Table Style. 
				DataGridColumnStyle col1 = new DataGridTextBoxColumn();
				col1.MappingName = "name";
				col1.HeaderText = "I:Variable";
				col1.ReadOnly = true;
				col1.Width = 100;
				ts.GridColumnStyles.Add(col1);

				// Only the value column is editable, and it uses AudCfgIVariableColumn; the other
				// three columns are read-only text boxes.
				DataGridColumnStyle col2 = new AudCfgIVariableColumn();
				col2.MappingName = "value";
				col2.HeaderText = "Value";
				col2.ReadOnly = false;
				col2.Width = 180;
				ts.GridColumnStyles.Add(col2);
				
				DataGridColumnStyle col3 = new DataGridTextBoxColumn();
				col3.MappingName = "mainValue";
				col3.HeaderText = "Main Value";
				col3.ReadOnly = true;
				col3.Width = 180;
				ts.GridColumnStyles.Add(col3);

				DataGridColumnStyle col4 = new DataGridTextBoxColumn();
				col4.MappingName = "description";
				col4.HeaderText = "Description";
				col4.ReadOnly = true;
				col4.Width = 300;
				ts.GridColumnStyles.Add(col4);
				
				// add empty column at the end to prevent main value column from stretching
				ts.AddEmptyColumn(dataGrid1);

				// add the table style
				tableStyle = ts;
				dataGrid1.TableStyles.Add(tableStyle);
			}
		}

		#endregion
		private void dataGrid_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right) 
			{
				DataGrid.HitTestInfo hit = dataGrid1.HitTest(e.X, e.Y);
				// Only right-clicks on a cell open the menu; the clicked row becomes the current,
				// selected row so the user sees which variable the menu acts on.
				if (hit.Type == DataGrid.HitTestType.Cell) 
				{
					rightClickRow = hit.Row;
					dataGrid1.UnSelect(dataGrid1.CurrentRowIndex);
					dataGrid1.CurrentRowIndex = hit.Row;
					dataGrid1.Select(hit.Row);
					revertContextMenu.Show(dataGrid1, new Point(e.X, e.Y));
				}
			}
		}

		private void revertMenu_Click(object sender, System.EventArgs e)
		{
			if (rightClickRow>=0 && rightClickRow<dataView.Count)
			{
				// Column 0 of the view row is read as the variable name, which
				// revertIVariableValue then looks up by name in both tables.
				string name = dataView[rightClickRow][0].ToString();
				revertIVariableValue(name);
			}
		}
		
		private void revertAllMenu_Click(object sender, System.EventArgs e)
		{
			// Names are gathered first because each revert clears the override flag, which takes
			// that row out of the filtered view and shifts the indices of the rows after it.
			ArrayList variableNames = new ArrayList();
			for (int i=0; i<dataView.Count; i++)
				variableNames.Add(dataView[i][0].ToString());

			foreach (string name in variableNames)
				revertIVariableValue(name);
		}

		private void revertIVariableValue(string name)
		{
			// Nothing changes if the main table is null or if the name does not match exactly one
			// row in each table.
			DataTable mainIvTable = AudCfgIVariableTable.GlabalIVariableTable.IVariableTable;
			if (mainIvTable != null) 
			{
				// Single quotes are doubled for the Select expression, so a'b is searched as
				// name='a''b'.
				string escapedName = name.Replace("'", "''");
				DataRow[] rowInDif = ivTable.IVariableTable.Select(
					String.Format("name='{0}'", escapedName)
				);

				DataRow[] rowInMain = mainIvTable.Select(
					String.Format("name='{0}'", escapedName)
				);

				if (rowInMain.Length == 1 && rowInDif.Length == 1) 
				{
					string value = (string)rowInMain[0]["value"];
					rowInDif[0]["value"] = value;
					// Once override is cleared the row no longer passes the override='Yes' filter,
					// so it leaves the view.
					rowInDif[0]["override"] = "";
				}
			}
		}
	}
}
