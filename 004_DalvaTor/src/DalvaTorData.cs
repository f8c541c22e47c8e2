using System;
using System.Data;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
using AudConfig;

namespace DalvaTor
{
	/// <summary>
	/// The wizard's data: the ProjectExplorer function of the configuration (RootNode is its
	/// function element) and the table "Field" built from its field elements. Field changes are
	/// made to the rows and to the field elements together, and SaveToRootNode writes the layout
	/// tree and the rows back into the function.
	/// </summary>
	public class DalvaTorData
	{
		/// <summary>
		/// Field attributes kept as columns of the same name.
		/// </summary>
		private static readonly string[] attributeColumns = new string[] {
			"id", "name", "type", "editable", "maxlen", "default", "rows", "key",
			"sapObject", "sapProperty", "sapMatchProp", "sapMatchValue", "image" };

		/// <summary>
		/// Child elements of a field, one element a line; the rows keep the lines joined by "\n".
		/// </summary>
		private static readonly string[] lineColumns = new string[] { "description", "option" };

		private const string functionName = "ProjectExplorer";

		private AudCfgDataFunction peFunction;
		private XmlNode rootNode;
		private DataSet fieldSet;

		public DalvaTorData()
		{
			fieldSet = new DataSet("FieldSet");
			DataTable fieldTable = fieldSet.Tables.Add("Field");
			foreach (string column in attributeColumns)
			{
				fieldTable.Columns.Add(column, typeof(string)).DefaultValue = "";
			}
			foreach (string column in lineColumns)
			{
				fieldTable.Columns.Add(column, typeof(string)).DefaultValue = "";
			}
		}

		public XmlNode RootNode
		{
			get { return rootNode; }
		}

		public DataSet FieldSet
		{
			get { return fieldSet; }
		}

		/// <summary>
		/// Loads the ProjectExplorer function of the configuration and fills the field table from
		/// its field elements, one row for each id.
		/// </summary>
		public void LoadExistPeData()
		{
			peFunction = AudCfgDataCenter.GlobalDataCenter.GetFunction(functionName);
			if (peFunction == null)
			{
				throw new AudCfgException("The configuration has no " + functionName + " function.", null);
			}
			rootNode = peFunction.GetNodeByXPath("/function");

			DataTable fieldTable = fieldSet.Tables["Field"];
			fieldTable.Rows.Clear();
			foreach (XmlNode field in rootNode.SelectNodes("config/tab/section/field[@id]"))
			{
				if (GetFieldRowById(field.Attributes["id"].Value) != null)
				{
					continue;
				}
				DataRow row = fieldTable.NewRow();
				writeRow(row, field);
				fieldTable.Rows.Add(row);
			}
		}

		/// <summary>
		/// Writes the function, with the layout saved by SaveToRootNode, back to the configuration
		/// file.
		/// </summary>
		public void SavePeData()
		{
			AudCfgDataCenter.GlobalDataCenter.SetFunction(functionName, peFunction);
			AudCfgDataCenter.GlobalDataCenter.SaveAll();
		}

		#region field rows
		/// <summary>
		/// Ids are matched ignoring case, as the layout tree matches them.
		/// </summary>
		public DataRow GetFieldRowById(string id)
		{
			foreach (DataRow row in fieldSet.Tables["Field"].Rows)
			{
				if (string.Compare(row["id"].ToString(), id, true) == 0)
				{
					return row;
				}
			}
			return null;
		}

		/// <summary>
		/// True when no field has this visible name yet, ignoring case.
		/// </summary>
		public bool CheckFieldName(string name)
		{
			foreach (DataRow row in fieldSet.Tables["Field"].Rows)
			{
				if (string.Compare(row["name"].ToString(), name, true) == 0)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A new field is an editable text field. Its element is made when the layout step places
		/// it in a section.
		/// </summary>
		public void NewField(string id, string name)
		{
			DataRow row = fieldSet.Tables["Field"].NewRow();
			row["id"] = id;
			row["name"] = name;
			row["type"] = "Text";
			row["editable"] = "true";
			row["sapObject"] = "none";
			fieldSet.Tables["Field"].Rows.Add(row);
		}

		public void RemoveField(string id)
		{
			DataRow row = GetFieldRowById(id);
			if (row != null)
			{
				fieldSet.Tables["Field"].Rows.Remove(row);
			}
			foreach (XmlNode field in getFieldNodes(id))
			{
				field.ParentNode.RemoveChild(field);
			}
		}

		public void RenameField(string oldId, string newId)
		{
			DataRow row = GetFieldRowById(oldId);
			if (row != null)
			{
				row["id"] = newId;
			}
			foreach (XmlNode field in getFieldNodes(oldId))
			{
				field.Attributes["id"].Value = newId;
			}
		}

		public string GetFieldType(string id)
		{
			DataRow row = GetFieldRowById(id);
			return row == null ? "" : row["type"].ToString();
		}

		public void ModifyFieldType(string id, string type)
		{
			DataRow row = GetFieldRowById(id);
			if (row != null)
			{
				row["type"] = type;
			}
		}

		public string[] GetDescLines(string id)
		{
			return getLines(id, "description");
		}

		public void SetDescLines(string id, string[] lines)
		{
			setLines(id, "description", lines);
		}

		public string[] GetComboValues(string id)
		{
			return getLines(id, "option");
		}

		public void SetComboValues(string id, string[] lines)
		{
			setLines(id, "option", lines);
		}

		public string GetCheckBoxImage(string id)
		{
			DataRow row = GetFieldRowById(id);
			return row == null ? "" : row["image"].ToString();
		}

		public void SetCheckBoxImage(string id, string path)
		{
			DataRow row = GetFieldRowById(id);
			if (row != null)
			{
				row["image"] = path;
			}
		}

		private string[] getLines(string id, string column)
		{
			DataRow row = GetFieldRowById(id);
			return row == null ? new string[0] : splitLines(row[column].ToString());
		}

		private static string[] splitLines(string text)
		{
			return text == "" ? new string[0] : text.Split('\n');
		}

		private void setLines(string id, string column, string[] lines)
		{
			DataRow row = GetFieldRowById(id);
			if (row != null)
			{
				row[column] = string.Join("\n", lines).TrimEnd('\n');
			}
		}

		private XmlNode[] getFieldNodes(string id)
		{
			ArrayList fields = new ArrayList();
			foreach (XmlNode field in rootNode.SelectNodes("config/tab/section/field[@id]"))
			{
				if (string.Compare(field.Attributes["id"].Value, id, true) == 0)
				{
					fields.Add(field);
				}
			}
			return (XmlNode[])fields.ToArray(typeof(XmlNode));
		}
		#endregion

		#region SQL input
		public string GetFieldXmlSchema()
		{
			return fieldSet.GetXmlSchema();
		}

		public string GetFieldXml()
		{
			return fieldSet.GetXml();
		}
		#endregion

		/// <summary>
		/// Each key of Project Explorer (workorder, filename, designer, project) may be given to
		/// one field only. Tells the user which key is given twice and returns false.
		/// </summary>
		public bool CheckKeyFields()
		{
			Hashtable keyFields = new Hashtable();
			foreach (DataRow row in fieldSet.Tables["Field"].Rows)
			{
				string key = row["key"].ToString();
				if (key == "")
				{
					continue;
				}
				if (keyFields.ContainsKey(key))
				{
					MessageBox.Show(string.Format("The key \"{0}\" is set on both the {1} and the {2} field. A key can be set on one field only.", key, keyFields[key], row["id"]),
						"Key Field Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				keyFields.Add(key, row["id"].ToString());
			}
			return true;
		}

		/// <summary>
		/// Rebuilds config from the layout tree: the tabs, sections and fields in tree order, each
		/// field written from its row. Other children of config (imagepath, tabs the tree could
		/// not read) are kept.
		/// </summary>
		public void SaveToRootNode(DalvaTorTreeNode root)
		{
			XmlNode config = rootNode.SelectSingleNode("config");
			if (config == null)
			{
				config = rootNode.AppendChild(rootNode.OwnerDocument.CreateElement("config"));
			}
			ArrayList keptNodes = new ArrayList(root.IllegalXmlNodes);
			foreach (XmlNode tab in config.SelectNodes("tab"))
			{
				if (!keptNodes.Contains(tab))
				{
					config.RemoveChild(tab);
				}
			}
			foreach (DalvaTorTreeNode tabNode in root.Nodes)
			{
				XmlNode tab = tabNode.LocalXmlNode;
				foreach (XmlNode section in tab.SelectNodes("section"))
				{
					tab.RemoveChild(section);
				}
				foreach (DalvaTorTreeNode sectionNode in tabNode.Nodes)
				{
					XmlNode section = sectionNode.LocalXmlNode;
					foreach (XmlNode field in section.SelectNodes("field"))
					{
						section.RemoveChild(field);
					}
					foreach (DalvaTorTreeNode fieldNode in sectionNode.Nodes)
					{
						XmlNode field = fieldNode.LocalXmlNode;
						DataRow row = GetFieldRowById(field.Attributes["id"].Value);
						if (row != null)
						{
							writeField(field, row);
						}
						section.AppendChild(field);
					}
					tab.AppendChild(section);
				}
				config.AppendChild(tab);
			}
		}

		private void writeRow(DataRow row, XmlNode field)
		{
			foreach (string column in attributeColumns)
			{
				if (field.Attributes[column] != null)
				{
					row[column] = field.Attributes[column].Value;
				}
			}
			foreach (string column in lineColumns)
			{
				ArrayList lines = new ArrayList();
				foreach (XmlNode line in field.SelectNodes(column))
				{
					lines.Add(line.InnerText);
				}
				row[column] = string.Join("\n", (string[])lines.ToArray(typeof(string)));
			}
		}

		private void writeField(XmlNode field, DataRow row)
		{
			XmlDocument doc = field.OwnerDocument;
			foreach (string column in attributeColumns)
			{
				if (field.Attributes[column] == null)
				{
					field.Attributes.Append(doc.CreateAttribute(column));
				}
				field.Attributes[column].Value = row[column].ToString();
			}
			foreach (string column in lineColumns)
			{
				foreach (XmlNode line in field.SelectNodes(column))
				{
					field.RemoveChild(line);
				}
				foreach (string text in splitLines(row[column].ToString()))
				{
					field.AppendChild(doc.CreateElement(column)).InnerText = text;
				}
			}
		}
	}
}
