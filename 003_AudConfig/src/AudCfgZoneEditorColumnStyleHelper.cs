using System;
using System.Windows.Forms;
using System.Data;

namespace AudConfig
{
	internal class AudCfgZoneEditorColumnStyleHelper
	{
		/// <summary>
		/// Both schemas are read once when the class is first used; later schema changes are not
		/// seen here.
		/// </summary>
		static AudCfgDataFunction func = AudCfgDataCenter.
			GlobalDataCenter.GetFunction("ZoneEditorSchema");

		static AudCfgDataFunction funcT = AudCfgDataCenter.
			GlobalDataCenter.GetFunction("ZoneEditorTableSchema");

		public AudCfgZoneEditorColumnStyleHelper()
		{
		}

		public DataGridColumnStyle GetColumnStyle(string tableName, 
			string columnName)
		{
			DataGridColumnStyle res;
			string xPath = String.Format("/function/folder[@name=\"{0}\"]" +
				"/item[@name=\"{1}\"]", tableName, columnName);

			//Get the column schema node
			System.Xml.XmlNode colNode = func.GetNodeNullableByXPath(xPath);

			if(colNode == null){
				// A column missing from the schema returns null, so the caller must skip it.
				return null;
			}
			//Get the type attribute
			string colType = this.getType(colNode);
			
			//for enum type, create combo box column
			if(colType.Equals("enum") || colType.Equals("enumandedit")){
				DataTable valueDisplayMap = this.generateDisplayMap(colNode);
				if(colType.Equals("enum")){
				//If the type is enum, set the value not editable
					res = new AudCfgComboBoxColumn(valueDisplayMap, 
						"Display", "Value", true);
				}else{
					res = new AudCfgComboBoxColumn(valueDisplayMap, 
						"Display", "Value", false);
				}
			}else{
				//for yn type, create a yes/no combo box column
				if(colType.Equals("yn")){
					DataTable res2 = new DataTable();
					res2.Columns.Add("Display");
					res2.Columns.Add("Value");
					// Shows Yes and No but stores Y and N.
					res2.Rows.Add(new string[]{"Yes", "Y"});
					res2.Rows.Add(new string[]{"No", "N"});

					res = new AudCfgComboBoxColumn(res2, 
						"Display", "Value", true);
				}else{
					//For text type, create a text box
					//First, Get the table schema node
					string tXPath = 
						String.Format(@"/function/table[@name=""{0}""]" + 
						"/attr[@name=\"{1}\"]", 
						tableName, columnName);
					System.Xml.XmlNode tNode = funcT.GetNodeNullableByXPath(tXPath);

					DataGridTextBoxColumn dgtbRes = 
						new DataGridTextBoxColumn();
					//if the table schema node exists, set the max length
					if(tNode != null){
						if(tNode.Attributes["editwidth"] != null){
							// editwidth wins over width; with neither attribute present, reading
							// width throws.
							dgtbRes.TextBox.MaxLength = int.Parse(
								tNode.Attributes["editwidth"].Value);
						}else{
							dgtbRes.TextBox.MaxLength = int.Parse(
								tNode.Attributes["width"].Value);
						}
					}
					res = dgtbRes;
				}
			}
			res.MappingName = columnName;

			//It should be enough to get the title text
			res.HeaderText = getTitle(colNode, columnName);
			res.NullText = "";
			
			return res;
		}

		public string[] GetColumnNames(string tableName)
		{
			string xPath = String.Format(@"/function/folder[@name=""{0}""]" + 
				"/item/@name", tableName);
			return func.GetValueArrayByXPath(xPath);
		}

		public string[] GetColumnTitles(string tableName){
			string xPath = String.Format(@"/function/folder[@name=""{0}""]" + 
				"/item/@title", tableName);
			return func.GetValueArrayByXPath(xPath);
		}

		private string getType(System.Xml.XmlNode colNode){
			System.Xml.XmlAttribute typeAttr = colNode.Attributes["type"];

			if(typeAttr == null){
				// A column without a type attribute is treated as text.
				return "text";
			}
			return typeAttr.Value;
		}

		private string getTitle(System.Xml.XmlNode colNode, string columnName){
			System.Xml.XmlAttribute titleAttr = colNode.Attributes["title"];
			if(titleAttr == null){
				return columnName;
			}
			return titleAttr.Value;
		}

		private DataTable generateDisplayMap(System.Xml.XmlNode colNode){
			DataTable res = new DataTable();
			res.Columns.Add("Display");
			res.Columns.Add("Value");

			//select the value node under the column node. For enum type,
			//value nodes contain display-store map
			System.Xml.XmlNodeList valList = colNode.SelectNodes("value");
			foreach(System.Xml.XmlNode valNode in valList){
				// Every value node needs both store and display attributes, or reading them
				// throws.
				string store = valNode.Attributes["store"].Value;
				string display = valNode.Attributes["display"].Value;

				res.Rows.Add(new string[]{display, store});
			}

			return res;
		}

		static public AudCfgZoneEditorColumnStyleHelper Helper = 
			new AudCfgZoneEditorColumnStyleHelper();
	}
}
