using System;
using System.Data;
using System.Xml;
using System.Windows.Forms;

namespace AudConfig {
	/// <summary>
	/// Manage the AVariable data
	/// </summary>
	internal class AudCfgXmlAVariableDataManager {
		// Variables
		private DataTable avarTable;
		private AudCfgDataFunction avarFunc;
		private DataTable ivarNameTable;

		// Methods
		public AudCfgXmlAVariableDataManager() {
			avarTable = new DataTable("AVar");
			avarTable.Columns.Add("IVar");
			avarTable.Columns.Add("AVar");
            avarTable.Columns["IVar"].AllowDBNull = false;
            avarTable.Columns["AVar"].AllowDBNull = false;
            // IVar is the primary key, so each I-variable can map to only one A-variable. A
            // duplicate or missing attribute fails when the row is added.
            avarTable.PrimaryKey = new DataColumn[] { avarTable.Columns["IVar"] };
			// Add columns for last column widening.
			avarTable.Columns.Add("ForLastColumnWiden");			
		}

		public DataTable AVarTable {
			get {return avarTable;}
		}

		public void Load() {
			avarTable.Rows.Clear();
			if (avarFunc == null) {
				avarFunc = AudCfgDataCenter.GlobalDataCenter.GetFunction("GetValue");
				loadAVarTable();
				loadIVarNameTable();	
			}		
		}

		private void loadAVarTable() {
			// The part should look like:
			/*
			<function name="GetValue">
				<map>
					<value iname="IEAPC" aname="catav_avar.eapc" />
					<value iname="IFEED" aname="catav_cfeed.no" />
					<value iname="IRU" aname="catav_ru.no" />
				</map>
			</function>
			*/
			if (avarFunc != null) {
				XmlNodeList valueNodes = avarFunc.GetNodeListByXPath("function/map/value");
				foreach (XmlNode valueNode in valueNodes) {
					// A bad entry is reported and skipped, so the rest of the map still loads.
					try {
						DataRow row = avarTable.NewRow();
						row["IVar"] = valueNode.Attributes["iname"].Value;
						row["AVar"] = valueNode.Attributes["aname"].Value;
						avarTable.Rows.Add(row);
					} catch (Exception caught) {
						// One message box appears for each bad entry.
						MessageBox.Show(caught.Message + "\nThis row will be ignored.", "Loading A:Variable Mappings Data");
					}
				}				
			}
		}

		private void loadIVarNameTable() {
			ivarNameTable = new DataTable("IVarName");
			ivarNameTable.Columns.Add("name");

			AudCfgDataFunction curFunction = AudCfgDataCenter.GlobalDataCenter.GetFunction("IVariableSchema");

			XmlNodeList iNodes = curFunction.GetNodeListByXPath("//item");
			foreach (XmlNode elem in iNodes) {
				// Names get an "I:" prefix and are upper-cased, e.g. "ieapc" becomes "I:IEAPC".
				string iVariableName = "I:" + elem.Attributes["name"].Value.ToUpper();
				DataRow row = ivarNameTable.NewRow();
				row["name"] = iVariableName;
				ivarNameTable.Rows.Add(row);
			}
		}

		public void SaveAVarData() {
			if (avarTable != null) {
				// A:Variable mapping function
				string funcString = createAVarXmlString();
 
				// Parse the mapping string
				AudCfgDataFunction curFunction = new AudCfgDataFunction(funcString);

				// Save to DataCenter
				AudCfgDataCenter.GlobalDataCenter.SetFunction("GetValue",curFunction);
			}		
		}

		private string createAVarXmlString() {
			// The part should look like:
			/*
			<function name="GetValue">
				<map>
					<value iname="IEAPC" aname="catav_avar.eapc" />
					<value iname="IFEED" aname="catav_cfeed.no" />
					<value iname="IRU" aname="catav_ru.no" />
				</map>
			</function>
			*/
			
			// Create XML Document
			XmlDocument xmlDoc = new XmlDocument();				
			
			// Create "function" node
			XmlNode functionNode = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element,"function","");
			XmlAttribute functionAttribute = xmlDoc.CreateAttribute("name");
			functionAttribute.Value = "GetValue";
			functionNode.Attributes.Append(functionAttribute);
			
			// Create "value" map node
			XmlNode mapNode = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element,"map","");
			functionNode.AppendChild(mapNode);

			// Create "value" nodes
			foreach (DataRow row in avarTable.Rows) {
				XmlNode valueNode = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element,"value","");
				// Attribute iname
				XmlAttribute inameAttribute = xmlDoc.CreateAttribute("iname");
				inameAttribute.Value = row["IVar"].ToString();
				valueNode.Attributes.Append(inameAttribute);
				
				// Attribute aname
				XmlAttribute anameAttribute = xmlDoc.CreateAttribute("aname");
				anameAttribute.Value = row["AVar"].ToString();
				valueNode.Attributes.Append(anameAttribute);
				mapNode.AppendChild(valueNode);
			}
			
			// Return
			return functionNode.OuterXml; 
		}	
	}	

}
