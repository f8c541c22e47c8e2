/*
 * Holds the scale menu as an editable DataTable of feet to scale factor rows, loaded from the
 * global data center's "Scale" function and written back to it. Load fills the table from each
 * function/setting node of that function. SaveScaleMenuData rebuilds the function XML from the
 * rows, sorted by feet, and replaces the "Scale" function in the data center. The scaleMenuFunc
 * field caches the fetched function between calls.
 */
using System;
using System.Data;
using System.Xml;
using System.Windows.Forms;

namespace AudConfig
{
    /// <summary>
    /// This class is used to manage the ScaleMenu data.
    /// </summary>
    internal class AudCfgXmlScaleMenuDataManager
    {
        /// <summary>
        /// Null until the first Load; once set, Load no longer fetches the function from the data
        /// center.
        /// </summary>
        private AudCfgDataFunction scaleMenuFunc;

        //This is a private data member.
        private DataTable scaleMenuTable;

        /// <summary>
        /// Construct an AudCfgXmlScaleMenuDataManager instance.
        /// </summary>
		public AudCfgXmlScaleMenuDataManager()
		{
            scaleMenuTable = new DataTable("scalemenu");
            scaleMenuTable.Columns.Add("Feet", Type.GetType("System.Int32"));
            scaleMenuTable.Columns.Add("ScaleFactor", Type.GetType("System.Double"));
            // Feet is the primary key and ScaleFactor is unique and non-null, so adding a row that
            // repeats either value throws; during loading that row is reported and skipped.
            scaleMenuTable.Columns["ScaleFactor"].Unique = true;
            scaleMenuTable.Columns["ScaleFactor"].AllowDBNull = false;

            scaleMenuTable.PrimaryKey = new DataColumn[1]
                {scaleMenuTable.Columns["Feet"]};
            // Added after the key setup as an untyped column; createScaleMenuXmlString reads only
            // Feet and ScaleFactor, so it is never saved.
            scaleMenuTable.Columns.Add("ForLastColumnWiden");
		}

        /// <summary>
        /// Get the ScaleMenu data table.
        /// </summary>
        public DataTable ScaleMenuTable
        {
            get {return scaleMenuTable;}
        }

        public void Load()
        {
            scaleMenuTable.Rows.Clear();
            if(scaleMenuFunc == null)
            {
                // Fetched only while scaleMenuFunc is null, so the data center is read once per
                // instance.
                scaleMenuFunc = AudCfgDataCenter.GlobalDataCenter.GetFunction("Scale");
                loadScaleMenuTable();
            }
        }

        //This is a private method.
        private void loadScaleMenuTable()
        {
            if(scaleMenuFunc != null)
            {
                // If the XPath matches nothing the loop adds no rows and the table stays empty.
                XmlNodeList list = scaleMenuFunc.GetNodeListByXPath("function/setting");
                DataRow row;
                foreach(XmlNode node in list)
                {
                    try
                    {
                        row = scaleMenuTable.NewRow();
                        // Attribute values are strings and the row converts them to Int32 and
                        // Double. A missing attribute, a non-numeric value or a repeated key
                        // throws, and the catch shows the message and moves on to the next node.
                        row["Feet"] = node.Attributes["feet"].Value;
                        row["ScaleFactor"] = node.Attributes["scaleFactor"].Value;
                        scaleMenuTable.Rows.Add(row);
                    }
                    catch(Exception e)
                    {
                        MessageBox.Show(e.Message + "\nThis row will be ignored.",
                            "Loading Scale Menu Data");
                    }
                }
            }
        }

        /// <summary>
        /// Save the scale menu. Saving data from DataTable to XmlNode.
        /// </summary>
        public void SaveScaleMenuData()
        {
            if(scaleMenuTable != null)
            {
                // The data center's "Scale" function is replaced as a whole, so rows removed from
                // the table disappear from the saved data.
                string xml = createScaleMenuXmlString();
                AudCfgDataFunction func = new AudCfgDataFunction(xml);
                AudCfgDataCenter.GlobalDataCenter.SetFunction("Scale", func);
            }
        }

        //This is a private method.
        private string createScaleMenuXmlString()
        {
            XmlDocument doc = new XmlDocument();
            XmlNode func = doc.CreateNode("element", "function", "");
            XmlAttribute att = doc.CreateAttribute("name");
            att.Value = "Scale";
            func.Attributes.Append(att);

            // An empty filter selects every row; sorting by Feet ascending orders the saved
            // settings by feet whatever order the grid shows.
            DataRow[] rows = scaleMenuTable.Select("", "Feet ASC");
            XmlNode setting;
            XmlAttribute attFeet, attScaleFactor;
            foreach(DataRow row in rows)
            {
                setting = doc.CreateNode("element", "setting", "");
                attFeet = doc.CreateAttribute("feet");
                attFeet.Value = row["Feet"].ToString();
                setting.Attributes.Append(attFeet);

                attScaleFactor = doc.CreateAttribute("scaleFactor");
                attScaleFactor.Value = row["ScaleFactor"].ToString();
                setting.Attributes.Append(attScaleFactor);

                func.AppendChild(setting);
            }
            // The function element is never appended to doc, so OuterXml is that element alone,
            // e.g. a function named Scale holding one setting element with feet="10" and
            // scaleFactor="0.5" per row.
            return func.OuterXml;
        }
    }
}
