/*
 * Answers the zone label editor's queries from two data functions. The "ZoneEditorLabelSchema"
 * function describes, for each table folder, its appended columns and label sets. The "labeling"
 * function holds saved label sets keyed by type. Both are fetched in the constructor;
 * SaveLabelData edits the labeling function and writes it back to the global data center.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace AudConfig
{
	internal class AudCfgZoneEditorLabelHelper
	{
		private AudCfgDataFunction schemaFunc;
		private AudCfgDataFunction labelingFunc;
		private bool manualConfig;

		public AudCfgZoneEditorLabelHelper()
		{
			schemaFunc = AudCfgDataCenter.GlobalDataCenter.GetFunction("ZoneEditorLabelSchema");

			labelingFunc = AudCfgDataCenter.GlobalDataCenter.GetFunction("labeling");
            if(labelingFunc==null)
            {
                // When no labeling function is stored, an empty one is used, so queries find
                // nothing and SaveLabelData creates the function.
                labelingFunc = new AudCfgDataFunction("<function name=\"labeling\">\n</function>");
            }

			// This is true only when the root function element carries manualConfig="true", and in
			// that case SaveLabelData writes nothing.
			manualConfig = !(null==labelingFunc.GetValueNullableByXPath("/function[@manualConfig='true']/@manualConfig"));
		}

		/// <summary>
		/// Returns null when the schema does not list the column under the table's folder. For
		/// example, GetColumnStyle("Zones", "Color") looks for the folder named Zones and a column
		/// named Color inside its appendcolumns.
		/// </summary>
		public DataGridColumnStyle GetColumnStyle(string tableName, string columnName)
		{
			DataGridColumnStyle gridCol;

			string xpath = String.Format("/function/folder[@name=\"{0}\"]/appendcolumns/column[@name=\"{1}\"]", tableName, columnName);
			XmlNode columnNode = schemaFunc.GetNodeNullableByXPath(xpath);
			if (columnNode==null)
			{
				return null;
			}
			
			gridCol = new DataGridTextBoxColumn();
			gridCol.NullText = "";
			gridCol.MappingName = columnName;
			gridCol.HeaderText = columnNode.Attributes["title"].Value;

			XmlAttribute editableAttr = columnNode.Attributes["editable"];
			// The editable check ignores case; any other value, or a missing attribute, makes the
			// column read-only.
			if (editableAttr!=null && editableAttr.Value.ToLower()=="true")
			{
				gridCol.ReadOnly = false;
			}
			else
			{
				gridCol.ReadOnly = true;
			}

			XmlAttribute widthAttr = columnNode.Attributes["width"];
			if (widthAttr!=null)
			{
				gridCol.Width = Convert.ToInt32(widthAttr.Value);
			}
			else
			{
				gridCol.Width = 75; // default width = 75
			}

			return gridCol;
		}

		public XmlNodeList GetLabelSetList(string tableName)
		{
			string xpath = String.Format("/function/folder[@name=\"{0}\"]/labelsets/labelset", tableName);
			return schemaFunc.GetNodeListByXPath(xpath);
		}

		public XmlNode GetLabelSetNode(string tableName, string labelSetName)
		{
			string xpath = String.Format("/function/folder[@name=\"{0}\"]/labelsets/labelset[@name=\"{1}\"]", tableName, labelSetName);
			return schemaFunc.GetNodeByXPath(xpath);
		}

		public XmlNodeList GetLabelLineKeyList(string tableName)
		{
			string xpath = String.Format("/function/folder[@name=\"{0}\"]/appendcolumns/column[@name=\"LabelLine\"]/key", tableName);
			return schemaFunc.GetNodeListByXPath(xpath);
		}

		public XmlNodeList GetColumnList(string tableName)
		{
			string xpath = String.Format("/function/folder[@name=\"{0}\"]/appendcolumns/column", tableName);
			return schemaFunc.GetNodeListByXPath(xpath);
		}

		public XmlNodeList GetApplicationList(string labelName)
		{
			string xpath = String.Format("/function/labelset[@type=\"{0}\"]/application", labelName);
			// This query runs against the saved labeling function, not the schema, and returns the
			// application entries of the label set whose type is labelName.
			return labelingFunc.GetNodeListByXPath(xpath);

		}

		public XmlNode GetApplicationNode(string tableName)
		{
			string xpath = String.Format("/function/folder[@name=\"{0}\"]/appendcolumns/column[@name=\"Application\"]", tableName);
			return schemaFunc.GetNodeNullableByXPath(xpath);
		}

		public void SaveLabelData(string labelSetName, string outerXml)
		{
			if (manualConfig)
			{
				return;
			}

			string xpath = String.Format("/function/labelset[@type=\"{0}\"]", labelSetName);
			XmlNode labelSetNode = labelingFunc.GetNodeNullableByXPath(xpath);
			// New and replacement label sets are placed as children of the root function element.
			xpath = String.Format("/function");

			if (labelSetNode!=null)
			{
				// An existing label set of this type is replaced in place rather than added a
				// second time.
				labelingFunc.ReplaceXmlAsChildByXPath(labelSetNode, xpath, outerXml);
			}
			else
			{
				labelingFunc.AppendXmlAsChildByXPath(xpath, outerXml);
			}

			// Writing the edited function back lets other readers of the data center see it.
			AudCfgDataCenter.GlobalDataCenter.SetFunction("labeling", labelingFunc);
		}
	}
}
