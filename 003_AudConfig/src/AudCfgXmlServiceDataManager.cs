/*
 * Keeps the service settings in a DataTable with one text column per service attribute, plus a
 * spare column for grid layout. Load fills the table from the data center's "Service" function,
 * and the grid edits it. SaveServiceData turns the first two rows back into XML and stores it
 * under the same name.
 */
using System.Data;
using System.Xml;

namespace AudConfig {
	/// <summary>
	/// Summary description for AudCfgXmlServiceDataManager.
	/// </summary>
	internal class AudCfgXmlServiceDataManager {
		// Constants
		private string[] columnNames = new string[] {
			"type", 
			"beginBlock", 
			"endBlock", 
			"defaultLoad"};
		
		// Variables
		private DataTable serviceTable;
		private AudCfgDataFunction serviceFunc;

		// Methods
		public AudCfgXmlServiceDataManager() {
			serviceTable = new DataTable("service");
			foreach (string colName in columnNames) {
				ServiceTable.Columns.Add(colName);				
			}
			// Add columns for last column widening.
			serviceTable.Columns.Add("ForLastColumnWiden");
		}	

		public DataTable ServiceTable {
			get {return serviceTable;}
		}

		public void Load() {
			serviceTable.Rows.Clear();

			// The function is fetched and parsed only while serviceFunc is null. If no "Service"
			// function exists, it stays null and the two default rows are used.
			if (serviceFunc == null) {
				serviceFunc = AudCfgDataCenter.GlobalDataCenter.GetFunction("Service");
				loadServiceTable();	
			}		
		}

		private void loadServiceTable() {
			if (serviceFunc!=null) {
				XmlNodeList serviceNodes = serviceFunc.GetNodeListByXPath("function/service");
				foreach (XmlNode serviceNode in serviceNodes) {
					DataRow row = serviceTable.NewRow();
					foreach (string columnName in columnNames) {
						// A missing attribute leaves that column null in the row.
						if (serviceNode.Attributes[columnName]!=null) {
							row[columnName] = serviceNode.Attributes[columnName].Value;
						}
					}
					serviceTable.Rows.Add(row);
				}				
			} else {
				// Default rows
				serviceTable.Rows.Add(new string[] {"gas","NIPPLE","","10"});
				serviceTable.Rows.Add(new string[] {"water","WMtr","","15"});				
			}
		}

		public void SaveServiceData() {
			if (serviceTable != null) {
				// Service function
				string funcString = createServiceXmlString();
 
				// Parse the service string
				AudCfgDataFunction serviceFunction = new AudCfgDataFunction(funcString);

				// Save to DataCenter
				AudCfgDataCenter.GlobalDataCenter.SetFunction("Service",serviceFunction);
			}		
		}

		private string createServiceXmlString() {
			// The part should look like:
			/*
			<function name="Service">
				<service type="gas" beginBlock="NIPPLE" endBlock="" defaultLoad="10" />
				<service type="water" beginBlock="WMtr" endBlock="" defaultLoad="15" />
			</function>
			*/

            // Create XML Document
			XmlDocument xmlDoc = new XmlDocument();				
			
			// Create "function" node
			XmlNode functionNode = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element,"function","");
			XmlAttribute functionAttribute = xmlDoc.CreateAttribute("name");
			functionAttribute.Value = "Service";
			functionNode.Attributes.Append(functionAttribute);
			
			// Create "service" nodes
			string[] attrNames = new string[] {
				"type", 
				"beginBlock", 
				"endBlock", 
				"defaultLoad"
			};
				
			// Only the first two rows are written, so any rows beyond them are dropped on save.
			for (int i=0;i<2 && i<serviceTable.Rows.Count;i++) { // only 2.
				DataRow row = serviceTable.Rows[i];

				// Create node
				XmlNode serviceNode = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element,"service","");
				foreach (string attrName in attrNames) {
					// Create "value" nodes
					XmlAttribute serviceAttribute = xmlDoc.CreateAttribute(attrName);
					// A null cell reads as DBNull, whose ToString is empty, so a missing value
					// becomes an empty attribute.
					if (row[attrName] != null) 
						serviceAttribute.Value = row[attrName].ToString();
					else
						serviceAttribute.Value = "";
					serviceNode.Attributes.Append(serviceAttribute);
				}
				functionNode.AppendChild(serviceNode);
			}
			
			// Return
			return functionNode.OuterXml; 
		}		
	}

}
