using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// Grid column whose cells are picked from a list: the cell stores the value member of a row
	/// of the source table and shows its display member; editing opens a combo box over the cell.
	/// With listOnly false the user may also type a value that is not in the list.
	/// </summary>
	internal class AudCfgComboBoxColumn : DataGridTextBoxColumn
	{
		private DataTable source;
		private string displayMember;
		private string valueMember;
		private bool listOnly;
		private AudCfgNoKeyUpComboBox comboBox;
		private CurrencyManager editSource;
		private int editRow = -1;

		public AudCfgComboBoxColumn(DataTable source, string displayMember, string valueMember, bool listOnly)
		{
			this.source = source;
			this.displayMember = displayMember;
			this.valueMember = valueMember;
			this.listOnly = listOnly;

			comboBox = new AudCfgNoKeyUpComboBox();
			if (!listOnly)
			{
				comboBox.DropDownStyle = ComboBoxStyle.DropDown;
			}
			foreach (DataRow row in source.Rows)
			{
				comboBox.Items.Add(row[displayMember].ToString());
			}
			comboBox.Visible = false;
			comboBox.SelectionChangeCommitted += new EventHandler(comboBox_SelectionChangeCommitted);
		}

		/// <summary>
		/// The display text of a stored value; a value not in the list is shown as it is.
		/// </summary>
		public string GetDisplayText(object storedValue)
		{
			string text = (storedValue == null || storedValue is DBNull) ? "" : storedValue.ToString();
			foreach (DataRow row in source.Rows)
			{
				if (row[valueMember].ToString().Equals(text))
				{
					return row[displayMember].ToString();
				}
			}
			return text;
		}

		/// <summary>
		/// The value to store for a display text; a text not in the list is stored as it is.
		/// </summary>
		public string GetStoreValue(string displayText)
		{
			foreach (DataRow row in source.Rows)
			{
				if (row[displayMember].ToString().Equals(displayText))
				{
					return row[valueMember].ToString();
				}
			}
			return displayText;
		}

		protected override void SetDataGridInColumn(DataGrid value)
		{
			base.SetDataGridInColumn(value);
			if (comboBox.Parent != value && value != null)
			{
				value.Controls.Add(comboBox);
			}
		}

		protected override object GetColumnValueAtRow(CurrencyManager source, int rowNum)
		{
			// The grid also paints the empty row below the last one.
			if (rowNum >= source.Count)
			{
				return DBNull.Value;
			}
			return GetDisplayText(base.GetColumnValueAtRow(source, rowNum));
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
		{
			if (readOnly || ReadOnly || !cellIsVisible)
			{
				return;
			}
			editSource = source;
			editRow = rowNum;
			comboBox.Bounds = bounds;
			comboBox.Text = GetColumnValueAtRow(source, rowNum).ToString();
			comboBox.SelectedIndex = comboBox.Items.IndexOf(comboBox.Text);
			comboBox.Visible = true;
			comboBox.BringToFront();
			comboBox.Focus();
		}

		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			if (comboBox.Visible && editRow == rowNum && editSource == dataSource)
			{
				string text = comboBox.Text;
				if (!listOnly || comboBox.Items.Contains(text))
				{
					string newValue = GetStoreValue(text);
					if (!newValue.Equals(base.GetColumnValueAtRow(dataSource, rowNum).ToString()))
					{
						SetColumnValueAtRow(dataSource, rowNum, newValue);
					}
				}
				hideComboBox();
			}
			return true;
		}

		protected override void Abort(int rowNum)
		{
			hideComboBox();
		}

		private void hideComboBox()
		{
			editRow = -1;
			comboBox.Visible = false;
		}

		private void comboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			if (editRow >= 0 && comboBox.SelectedIndex >= 0)
			{
				string newValue = GetStoreValue(comboBox.SelectedItem.ToString());
				SetColumnValueAtRow(editSource, editRow, newValue);
			}
		}
	}
}
