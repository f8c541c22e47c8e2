/*
 * Keeps a length and a number flag for each column name, loaded from the MaterialColumnLength
 * function of the global data center when constructed and written back only by Save. The names
 * list keeps the order in which names were first added, and Save writes them in that order; the
 * two hashtables hold the values.
 */
namespace AudConfig
{
	using System;
	using System.Collections;
	using System.Xml;

	/// <summary>
	/// Keeps the length of each material column by name, in the function "MaterialColumnLength"
	/// of audconfiguration.xml: &lt;column name="" length="" number="true|false"/&gt;.
	/// </summary>
	internal class AudCfgXmlMaterialColumnLengthHelper
	{
		private const string funcName = "MaterialColumnLength";
		private const int defaultLength = 10;

		private ArrayList names = new ArrayList();
		private Hashtable lengths = new Hashtable();
		private Hashtable numbers = new Hashtable();

		public AudCfgXmlMaterialColumnLengthHelper()
		{
			AudCfgDataFunction fn = AudCfgDataCenter.GlobalDataCenter.GetFunction(funcName);
			foreach (XmlNode node in fn.GetNodeListByXPath("/function/column"))
			{
				// Each column element needs name, length and number attributes, and number is true
				// only for exactly "true". A repeated name keeps its first position and takes the
				// last values.
				SetColumnLength(node.Attributes["name"].Value,
					Convert.ToInt32(node.Attributes["length"].Value),
					"true".Equals(node.Attributes["number"].Value));
			}
		}

		/// <summary>
		/// Forgets the lengths of columns that are no longer in the list.
		/// </summary>
		public void CheckColumnNames(string[] columnNames)
		{
			// Iterates over a copy, because removing from names while enumerating it would throw.
			foreach (string name in (ArrayList)names.Clone())
			{
				if (Array.IndexOf(columnNames, name) < 0)
				{
					names.Remove(name);
					lengths.Remove(name);
					numbers.Remove(name);
				}
			}
		}

		public int GetColumnLength(string name)
		{
			if (lengths.ContainsKey(name))
			{
				return (int)lengths[name];
			}
			// Names never set, or dropped by CheckColumnNames or Clear, get the default of 10.
			return defaultLength;
		}

		public void Clear()
		{
			names.Clear();
			lengths.Clear();
			numbers.Clear();
		}

		public void SetColumnLength(string name, int length, bool isNumber)
		{
			if (!names.Contains(name))
			{
				names.Add(name);
			}
			lengths[name] = length;
			numbers[name] = isNumber;
		}

		public void Save()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement funcNode = doc.CreateElement("function");
			funcNode.SetAttribute("name", funcName);
			doc.AppendChild(funcNode);
			foreach (string name in names)
			{
				XmlElement column = doc.CreateElement("column");
				column.SetAttribute("name", name);
				column.SetAttribute("length", lengths[name].ToString());
				column.SetAttribute("number", ((bool)numbers[name]) ? "true" : "false");
				funcNode.AppendChild(column);
			}
			AudCfgDataCenter.GlobalDataCenter.SetFunction(funcName, new AudCfgDataFunction(doc.OuterXml));
		}
	}
}
