using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// Value column of the I:Variable grids: the editor of a cell follows the type of the
	/// row's variable in "IVariableSchema". Text is typed, a file or folder path is typed or
	/// browsed for with the "..." button, and an enumeration is picked from a combo box that shows
	/// the display values and stores the store values.
	/// </summary>
	internal class AudCfgIVariableColumn : DataGridTextBoxColumn
	{
		private AudCfgIVariableTypeHelper typeHelper = new AudCfgIVariableTypeHelper();
		private AudCfgNoKeyUpComboBox comboBox = new AudCfgNoKeyUpComboBox();
		private Button browseButton = new Button();
		private DataTable valueTable;
		private CurrencyManager editSource;
		private int editRow = -1;
		private string editName;

		public AudCfgIVariableColumn()
		{
			comboBox.Visible = false;
			comboBox.SelectionChangeCommitted += new EventHandler(comboBox_SelectionChangeCommitted);
			browseButton.Text = "...";
			browseButton.Visible = false;
			browseButton.Click += new EventHandler(browseButton_Click);
		}

		protected override void SetDataGridInColumn(DataGrid value)
		{
			base.SetDataGridInColumn(value);
			if (value != null && comboBox.Parent != value)
			{
				value.Controls.Add(comboBox);
				value.Controls.Add(browseButton);
			}
		}

		/// <summary>
		/// An enumerated value is shown by its display value.
		/// </summary>
		protected override object GetColumnValueAtRow(CurrencyManager source, int rowNum)
		{
			// The grid also paints the empty row below the last one.
			if (rowNum >= source.Count)
			{
				return DBNull.Value;
			}
			object stored = base.GetColumnValueAtRow(source, rowNum);
			DataTable values = getValueTable(getVariableName(source, rowNum));
			if (values != null)
			{
				foreach (DataRow row in values.Rows)
				{
					if (row["Value"].ToString().Equals(stored.ToString()))
					{
						return row["Display"];
					}
				}
			}
			return stored;
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
		{
			hideEditors();
			editSource = source;
			editRow = rowNum;
			editName = getVariableName(source, rowNum);
			AudCfgIVariableTypeHelper.Type type = typeHelper.GetType(editName);
			valueTable = getValueTable(editName);
			if (valueTable != null && !readOnly && !ReadOnly && cellIsVisible)
			{
				comboBox.Items.Clear();
				foreach (DataRow row in valueTable.Rows)
				{
					comboBox.Items.Add(row["Display"].ToString());
				}
				comboBox.Bounds = bounds;
				comboBox.SelectedIndex = comboBox.Items.IndexOf(GetColumnValueAtRow(source, rowNum).ToString());
				comboBox.Visible = true;
				comboBox.BringToFront();
				comboBox.Focus();
				return;
			}
			base.Edit(source, rowNum, bounds, readOnly, displayText, cellIsVisible);
			if ((type == AudCfgIVariableTypeHelper.Type.FilePath || type == AudCfgIVariableTypeHelper.Type.FolderPath)
				&& !readOnly && !ReadOnly && cellIsVisible)
			{
				browseButton.Bounds = new Rectangle(bounds.Right - bounds.Height, bounds.Top, bounds.Height, bounds.Height);
				browseButton.Visible = true;
				browseButton.BringToFront();
			}
		}

		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			if (comboBox.Visible)
			{
				setValue(comboBox.SelectedIndex);
				hideEditors();
				return true;
			}
			browseButton.Visible = false;
			return base.Commit(dataSource, rowNum);
		}

		protected override void Abort(int rowNum)
		{
			hideEditors();
			base.Abort(rowNum);
		}

		private void hideEditors()
		{
			comboBox.Visible = false;
			browseButton.Visible = false;
		}

		private string getVariableName(CurrencyManager source, int rowNum)
		{
			DataRowView rowView = source.List[rowNum] as DataRowView;
			if (rowView == null)
			{
				return "";
			}
			return rowView["name"].ToString();
		}

		/// <summary>
		/// Display/Value pairs of an enumerated variable, or null for the other types.
		/// </summary>
		private DataTable getValueTable(string name)
		{
			DataTable table = typeHelper.GetValueTable(name);
			string[] display = typeHelper.GetDisplayValues(name);
			if (table == null && display != null)
			{
				string[] store = typeHelper.GetStoreValues(name);
				table = new DataTable();
				table.Columns.Add("Display");
				table.Columns.Add("Value");
				for (int i = 0; i < display.Length; i++)
				{
					table.Rows.Add(new string[]{display[i], store[i]});
				}
			}
			return table;
		}

		private void setValue(int index)
		{
			if (index >= 0 && editRow >= 0)
			{
				string newValue = valueTable.Rows[index]["Value"].ToString();
				if (!newValue.Equals(base.GetColumnValueAtRow(editSource, editRow).ToString()))
				{
					SetColumnValueAtRow(editSource, editRow, newValue);
				}
			}
		}

		private void comboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			setValue(comboBox.SelectedIndex);
		}

		/// <summary>
		/// A file path keeps the part the schema asks for: "name" the file name, otherwise the
		/// full path.
		/// </summary>
		private void browseButton_Click(object sender, EventArgs e)
		{
			string path = null;
			if (typeHelper.GetType(editName) == AudCfgIVariableTypeHelper.Type.FolderPath)
			{
				FolderBrowserDialog dialog = new FolderBrowserDialog();
				dialog.SelectedPath = TextBox.Text;
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					path = dialog.SelectedPath;
				}
			}
			else
			{
				string ext, part;
				typeHelper.GetFileNameAttribute(editName, out ext, out part);
				OpenFileDialog dialog = new OpenFileDialog();
				if (ext != "")
				{
					dialog.Filter = string.Format("{0} files (*.{0})|*.{0}", ext);
				}
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					path = "name".Equals(part) ? Path.GetFileName(dialog.FileName) : dialog.FileName;
				}
			}
			if (path != null)
			{
				TextBox.Text = path;
				SetColumnValueAtRow(editSource, editRow, path);
			}
		}
	}
}
