/*
 * Builds DataGrid column styles for catalog columns. Each header is taken from a title stored in
 * the shared IVariable table, and the "Type" column gets a drop-down list. GetCatalogColumnStyle
 * picks the style and calls GetUdsTitleName for the header text.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace AudConfig {
	/// <summary>
	/// Summary description for AudCfgCatalogHelper.
	/// </summary>
	internal class AudCfgCatalogHelper {
		public static AudCfgCatalogHelper Helper = new AudCfgCatalogHelper();

		public AudCfgCatalogHelper() {
		}

		/// <summary>
		/// The part after the last underscore names an IVariable called "MATLTIT" plus that part,
		/// so for "COL_3" the row named MATLTIT3 supplies the title. The column name comes back
		/// unchanged when there is no underscore, when it is the first or last character, or when
		/// the lookup finds zero or several rows.
		/// </summary>
		public string GetUdsTitleName(string columnName) {
			// Get UDS Title Field
			int pos = columnName.LastIndexOf('_');
			if (pos>0 && pos<columnName.Length-1) {
				string udsName = columnName.Substring(pos + 1);
				string matlUdsTitle = "MATLTIT" + udsName;
				// Single quotes are doubled so the name stays a valid DataTable.Select literal.
				string matlUdsTitleSelectString = "name='" + matlUdsTitle.Replace("'", "''") + "'";
				DataRow[] rows = AudCfgIVariableTable.GlabalIVariableTable.IVariableTable.Select(matlUdsTitleSelectString);				
				if (rows.Length == 1) {
					return rows[0]["value"].ToString();
				} else {
					return columnName;
				}				
			}
			return columnName;
		}

		public DataGridColumnStyle GetCatalogColumnStyle(string columnName) {
			DataGridColumnStyle style;		

			// The Type combo box offers Assembly and Part, shown and stored as the same text.
			if (columnName.Equals("Type")) { // For Type used ComboBox
				DataTable typeSource = new DataTable();
				typeSource.Columns.Add("Display");					// for Display
				typeSource.Columns.Add("Value");					// for Value
				typeSource.Rows.Add(new string[] {"Assembly","Assembly"});
				typeSource.Rows.Add(new string[] {"Part","Part"});
				style = new AudCfgComboBoxColumn(typeSource,"Display","Value",true);
			} else {
				style = new DataGridTextBoxColumn();				
			}				

			style.MappingName = columnName;
			style.HeaderText = this.GetUdsTitleName(columnName);
			style.NullText = "";
			return style;
		}
	}
}
