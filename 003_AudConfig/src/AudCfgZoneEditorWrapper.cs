namespace AudConfig
{
	using System;
	using System.Collections;
	using System.Text;
	using System.Xml;

	/// <summary>
	/// Turns the lines of one zone section of aud.cfg into the "function/table" XML that the zone
	/// editor reads, and back. A line is a row of fixed-width fields, in the order and with the
	/// widths of the table's attr elements in "ZoneEditorTableSchema".
	/// </summary>
	internal class AudCfgZoneEditorWrapper
	{
		private string tableName;
		private AudCfgMainConfigFileWrapper host;

		/// <summary>
		/// The kind code at column 10 of each ZONELIN line, by table; the file wrapper sorts the
		/// lines into their tables by it.
		/// </summary>
		private static string[] lineTables = new string[]{"OverheadWire","UndergroundCable","Conduit","GasPipe","WaterPipe"};
		private static string lineKinds = "OWCGA";
		private const int kindPosition = 10;

		internal AudCfgZoneEditorWrapper(string tableName, AudCfgMainConfigFileWrapper host)
		{
			this.tableName = tableName;
			this.host = host;
		}

		/// <summary>
		/// One table element per line, with one child per field, its text trimmed of the padding.
		/// </summary>
		public string GetXml()
		{
			string[] names = AudCfgZoneEditorMeta.Meta.GetAttrNames(tableName);
			int[] widths = AudCfgZoneEditorMeta.Meta.GetAttrWidths(tableName);

			XmlDocument doc = new XmlDocument();
			// No attributes on the root: the zone editor reads this into a data set named
			// "function" with the one table "table", and writes it back the same way.
			XmlElement funcNode = doc.CreateElement("function");
			doc.AppendChild(funcNode);

			foreach (string line in host.GetZoneEditorSection(tableName))
			{
				XmlElement tableNode = doc.CreateElement("table");
				funcNode.AppendChild(tableNode);
				int pos = 0;
				for (int i = 0; i < names.Length; i++)
				{
					string field = "";
					if (pos < line.Length)
					{
						// The last field takes the rest of the line.
						int length = (i == names.Length - 1) ? line.Length - pos : Math.Min(widths[i], line.Length - pos);
						field = line.Substring(pos, length).Trim();
					}
					pos += widths[i];
					XmlElement fieldNode = doc.CreateElement(names[i]);
					fieldNode.InnerText = field;
					tableNode.AppendChild(fieldNode);
				}
			}
			return doc.OuterXml;
		}

		/// <summary>
		/// Replaces the section's lines with one line per table element; each field is padded or
		/// cut to its width, and a line table gets its kind code.
		/// </summary>
		public void SetXml(string xml)
		{
			string[] names = AudCfgZoneEditorMeta.Meta.GetAttrNames(tableName);
			int[] widths = AudCfgZoneEditorMeta.Meta.GetAttrWidths(tableName);
			int kindIndex = Array.IndexOf(lineTables, tableName);

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			ArrayList lines = host.GetZoneEditorSection(tableName);
			lines.Clear();
			foreach (XmlNode tableNode in doc.SelectNodes("/function/table"))
			{
				StringBuilder line = new StringBuilder();
				for (int i = 0; i < names.Length; i++)
				{
					XmlNode fieldNode = tableNode.SelectSingleNode(names[i]);
					string field = (fieldNode == null) ? "" : fieldNode.InnerText;
					if (field.Length > widths[i])
					{
						field = field.Substring(0, widths[i]);
					}
					line.Append(field.PadRight(widths[i]));
				}
				if (kindIndex >= 0)
				{
					line[kindPosition] = lineKinds[kindIndex];
				}
				lines.Add(line.ToString().TrimEnd());
			}
		}
	}
}
