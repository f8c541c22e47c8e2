/*
 * Wraps one zone editor DataTable and keeps its labeling columns (Application, LabelType,
 * LabelLine) in step with the table's key columns. The constructor gives columns defaults from the
 * ZoneEditorSchema function and subscribes to RowChanged. When the label helper lists label
 * columns for this table, it adds them, reads the application map, label line keys and label set
 * names, and fills rows from each label set. After that each row change marks the table modified
 * and rebuilds that row's label fields. Export and Import move rows through tab-separated text,
 * and SaveLabel turns the rows back into one labelset XML per label set.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace AudConfig
{
    /// <summary>
    /// AudCfgZoneDataTable contains a DataTable loaded from a Xml node
    /// that describes zone editor data. Only labeling information is 
    /// supported in this version.
    /// </summary>
    internal class AudCfgZoneDataTable
    {
        //This is a private data member.
        private DataTable zeDataTable;

        //This is a private data member.
        private string zeTableName;

        //This is a private data member.
        private bool isExistLabel;

        //This is a private data member.
        private ArrayList keyList;

        //This is a private data member.
        private ArrayList labelSetList;

        //This is a private data member.
        private Hashtable appMapTable;

        //This is a private data member.
        private string appMapColumnName;

        //This is a private data member.
        private bool isTableModified = true;

        //This is a private data member.
        private readonly AudCfgZoneEditorLabelHelper labelHelper =
            new AudCfgZoneEditorLabelHelper();

        //This is a private data member.
        private static readonly AudCfgDataFunction func =
            AudCfgDataCenter.GlobalDataCenter.GetFunction("ZoneEditorSchema");

        /// <summary>
        /// Construct an AudCfgZoneDataTable instance.
        /// </summary>
        /// <param name="dataTable">The data table</param>
        /// <param name="tableName">The table name</param>
		public AudCfgZoneDataTable(DataTable dataTable, string tableName)
		{
            this.zeDataTable = dataTable;
            this.zeTableName = tableName;
            // Defaults are set before initData adds the label columns and the filler column, so
            // only columns the caller's table already had are looked up in the schema.
            this.initColumnDefaultValue();
            this.initData();
        }

        /// <summary>
        /// Get the data table that contains all the zone data.
        /// </summary>
        public DataTable ZETable
        {
            get {return zeDataTable;}
        }

        /// <summary>
        /// Get the data table name.
        /// </summary>
        public string ZETableName
        {
            get {return zeTableName;}
        }

        /// <summary>
        /// Get whether the table is dirty or not.
        /// </summary>
        public bool TableModified
        {
            // Starts true, so a new instance reads as modified; the RowChanged handler sets it
            // again on every row change and only a caller clears it.
            get {return isTableModified;}
            set{isTableModified = value;}
        }

        private void initColumnDefaultValue()
        {
            string xpath;
            XmlNode node;
            foreach(DataColumn col in zeDataTable.Columns)
            {
                // Example: table name "Zones" and column "Width" give
                // /function/folder[@name="Zones"]/item[@name="Width"]; a column with no matching
                // item or no default attribute keeps its own default.
                xpath = String.Format(
                    "/function/folder[@name=\"{0}\"]/item[@name=\"{1}\"]",
                    zeTableName,
                    col.ColumnName);
                node = func.GetNodeNullableByXPath(xpath);
                if(node != null && node.Attributes["default"] != null)
                {
                    // DataColumn converts the string to the column's data type here, so a default
                    // that does not fit the type throws out of the constructor.
                    col.DefaultValue = node.Attributes["default"].Value;
                }
            }
        }

        /// <summary>
        /// initialize the data.
        /// </summary>
        private void initData()
        {
            // Subscribed before loadLabelData writes label values into rows, so those writes
            // already raise RowChanged; isExistLabel is set before any row is written, which makes
            // the handler sync each row as it is filled.
            zeDataTable.RowChanged += new DataRowChangeEventHandler(zeDataTable_RowChanged);

            //Load the labeling data according to whether existing the labeling data in this
            //zone editor or not.
            loadLabelData();
            // Added last, after any label columns; adding a column raises no RowChanged.
            zeDataTable.Columns.Add("ForLastColumnWiden");
        }

        /// <summary>
        /// Load labeling data from current zone table.
        /// </summary>
        private void loadLabelData()
        {
            XmlNodeList columnList = labelHelper.GetColumnList(zeTableName);
            // An empty column list means this table has no labeling: isExistLabel stays false, the
            // key, label set and map fields stay null, the handler never syncs rows and SaveLabel
            // writes nothing.
            if(columnList.Count > 0)
            {
                isExistLabel = true;
                string colName;
                DataColumn col;
                foreach(XmlNode colNode in columnList)
                {
                    colName = colNode.Attributes["name"].Value;
                    col = new DataColumn(colName);
                    // Columns the table already has are kept as they are; a new DataColumn is of
                    // string type.
                    if(!zeDataTable.Columns.Contains(colName))
                        zeDataTable.Columns.Add(col);
                }

                //Loading application data
                XmlNode appNode = labelHelper.GetApplicationNode(zeTableName);
                // The map turns a value of the column named by the map node into an application
                // name; Hashtable.Add throws on a repeated key, which ends construction.
                appMapTable = new Hashtable();
                XmlNode mapNode;
                XmlNodeList itemList;
                // An empty appMapColumnName switches off the application mapping in SyncRowData.
                if(appNode != null)
                {
                    mapNode = appNode.SelectSingleNode("map");
                    if(mapNode != null)
                    {
                        appMapColumnName = mapNode.Attributes["name"].Value;
                        itemList = mapNode.SelectNodes("item");
                        foreach(XmlNode item in itemList)
                        {
                            appMapTable.Add(item.Attributes["key"].Value,
                                item.Attributes["value"].Value);
                        }
                    }
                    else
                        appMapColumnName = "";
                }
                else appMapColumnName = "";

                // Key names are kept in document order, and that order fixes the position of each
                // part in a '|'-separated label line, both when matching in getRowFilter and when
                // building in SyncRowData.
                XmlNodeList keyNodeList = labelHelper.GetLabelLineKeyList(zeTableName);
                keyList = new ArrayList();
                foreach(XmlNode keyNode in keyNodeList)
                {
                    keyList.Add(keyNode.Attributes["name"].Value);
                }

                // Each name here is later loaded by loadLabelSet and saved by SaveLabel.
                labelSetList = new ArrayList();
                XmlNodeList labelSetNodeList = labelHelper.GetLabelSetList(zeTableName);
                foreach (XmlNode labelSetNode in labelSetNodeList)
                {
                    string labelSetName = labelSetNode.Attributes["name"].Value;
                    labelSetList.Add(labelSetName);
                }
                loadAllLabelSetData();
            }
            else
                isExistLabel = false;
            return;
        }

        private void loadAllLabelSetData()
        {
            // Null when the table has no labeling, so Import then skips both label loading and
            // syncing.
            if (labelSetList != null)
            {
                foreach (string labelName in labelSetList)
                {
                    loadLabelSet(labelName);
                }
                // Runs after every set has been applied, so only rows that no set filled get a
                // label line built from their keys.
                SyncTableData();
            }
        }

        /// <summary>
        /// Load the label set from the corresponding nodes.
        /// </summary>
        /// <param name="labelName">The label name.</param>
        private void loadLabelSet(string labelName)
        {
            // For each application, type and label node of the set, every row whose key columns
            // match the label line gets the application name, type name and label line; a label
            // line that matches no row is shown in a warning and skipped.
            XmlNodeList appNodeList = labelHelper.GetApplicationList(labelName);
            foreach(XmlNode app in appNodeList)
            {
                string appName = app.Attributes["name"].Value;
                XmlNodeList typeNodeList = app.SelectNodes("type");
                foreach(XmlNode type in typeNodeList)
                {
                    string typeName = type.Attributes["name"].Value;
                    XmlNodeList labelNodeList = type.SelectNodes("label");
                    foreach(XmlNode label in labelNodeList)
                    {
                        string labelLine = label.Attributes["linelabel"].Value;
                        string filter = getRowFilter(labelLine);
                        DataRow[] rows = zeDataTable.Select(filter);
                        if(rows.Length == 0)
                        {
                            MessageBox.Show("Assembly Unit \"" + labelLine + "\" does not exist in zone editor in aud.cfg",
                                "Labeling Info Mismatch",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                        }
                        else
                        {
                            foreach(DataRow row in rows)
                            {
                                // Each value is written only if its column exists, since label
                                // columns come from the helper's list.
                                if(zeDataTable.Columns.Contains("Application"))
                                    row["Application"] = appName;
                                if(zeDataTable.Columns.Contains("LabelType"))
                                    row["LabelType"] = typeName;
                                if(zeDataTable.Columns.Contains("LabelLine"))
                                    row["LabelLine"] = labelLine;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check label uniqueness.
        /// </summary>
        public bool checkLabelLine()
        {
            // A table with no LabelLine column has nothing to check, so saving may go on.
            if(!zeDataTable.Columns.Contains("LabelLine"))
                return true;
            DataRow[] rows = zeDataTable.Select();
            string filter;
            DataRow[] resultRow;
            // Each row's label line is looked up across all rows with the string helper's
            // escaping; the first line found more than once stops the scan, so only one duplicate
            // is shown. The result is the user's choice, true for OK (save anyway) and false for
            // Cancel.
            foreach(DataRow row in rows)
            {
                filter = string.Format("LabelLine = '{0}'",
                    AudCfgStringHelper.GetEscapedFilterString(row["LabelLine"].ToString()));
                resultRow = zeDataTable.Select(filter);
                if(resultRow.Length > 1)
                {
                    AudCfgProgressReporter.GlobalReporter.StartProgress(
                        "Warning: Duplicate label found \"" + row["LabelLine"].ToString() + "\".");
                    DialogResult result = MessageBox.Show("Duplicate label found:\n"
                        + row["LabelLine"].ToString()
                        + "\n\nPress 'OK' to save with duplicates.",
                        "Labeling Info Duplicate",
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Exclamation);
                    return result == DialogResult.OK;
                }
            }
            return true;
        }

        /// <summary>
        /// Set the app, type, label data from the exist labeling data in current row.
        /// </summary>
        private void SyncTableData()
        {
            // Rows already filled from a label set carry a label line; only rows where it is null
            // or empty are synced.
            DataRow[] rows = zeDataTable.Select("LabelLine is null OR LabelLine = ''");
            foreach (DataRow row in rows)
            {
                SyncRowData(row);
            }
        }

        /// <summary>
        /// Example: keys [Zone, Unit] and label line "A|B" give "1 = 1 AND Zone = 'A' AND Unit =
        /// 'B'". A part count other than the key count returns "1 = 2", which matches no row, so
        /// loadLabelSet reports that label as missing. Key names are inserted as they are; only the
        /// values go through the escaper.
        /// </summary>
        private string getRowFilter(string labelLine)
        {
            string[] ff = labelLine.Split('|');
            if(ff.Length == keyList.Count)
            {
                string filter = "1 = 1";
                for(int i = 0; i < keyList.Count; i++)
                {
                    filter += " AND " + keyList[i].ToString() + " = ";
                    filter += "'" + AudCfgStringHelper.GetEscapedFilterString(ff[i]) + "'";
                }
                return filter;
            }
            return "1 = 2";
        }

        /// <summary>
        /// Sychronize the labeling data with the changed row.
        /// If the row is the first time to be added, it will be
        /// set to the default value.
        /// </summary>
        /// <param name="row"></param>
        public void SyncRowData(DataRow row)
        {
            // A DataRow indexer returns DBNull.Value, not null, for an empty cell, so this test
            // and the Application test pass for every row. The LabelLine and Application columns
            // and each key column must exist, or the indexer throws.
            if(row["LabelLine"] != null)
            {
                if(row["Application"] != null && appMapColumnName != "" && row[appMapColumnName] != null)
                {
                    if(appMapTable.ContainsKey(row[appMapColumnName].ToString()))
                    {
                        if(row["Application"].ToString() != appMapTable[row[appMapColumnName].ToString()].ToString())
                            row["Application"] = appMapTable[row[appMapColumnName].ToString()];
                    }
                    else if(appMapTable.ContainsValue(row["Application"]))
                    {
                        row["Application"] = row[appMapColumnName].ToString();
                    }
                }

                // Assignments in this method raise RowChanged again and re-enter it; the
                // inequality checks make the next pass write nothing for these fields.
                if(keyList.Count > 0)
                {
                    // Example: keys [Zone, Unit] with cells A and B build "A|B"; an empty cell
                    // gives an empty part, e.g. "A|".
                    string newLine = row[keyList[0].ToString()].ToString();
                    for(int i = 1; i < keyList.Count; i++)
                    {
                        newLine += "|" + row[keyList[i].ToString()].ToString();
                    }
                    if(row["LabelLine"].ToString() != newLine)
                    {
                        row["LabelLine"] = newLine;
                    }
                }
            }
        }

        /// <summary>
        /// Export the zone data to a plain text file.
        /// </summary>
        public void Export()
        {
            // Writes one title line and then one line per row, fields joined by tabs. Column names
            // and titles come from the column style helper, so only those columns are written and
            // in its order; Import reads the same layout back.
            SaveFileDialog SFD = new SaveFileDialog();
            SFD.FileName = zeTableName;
            SFD.Filter = "txt files (*.txt)|*.txt";
            SFD.Title = "Export " + zeTableName + " Data";
            SFD.RestoreDirectory = true;
			
            if(SFD.ShowDialog() == DialogResult.OK)
            {
                StreamWriter writer = null;
                try
                {
                    string filename = SFD.FileName;
                    writer = new StreamWriter(filename);

                    string[] column = AudCfgZoneEditorColumnStyleHelper.Helper.GetColumnNames(zeTableName);
                    string[] title  = AudCfgZoneEditorColumnStyleHelper.Helper.GetColumnTitles(zeTableName);
                    string colName;
                    string line = "";
                    for(int i = 0; i < title.Length - 1; i++)
                    {
                        line += title[i];
                        line += "\t";
                    }
                    // Tabs go only between fields; this check skips the last field when the array
                    // is empty, which writes an empty line.
                    if(title.Length - 1>= 0)
                        line += title[title.Length - 1];
                    writer.WriteLine(line);

                    foreach(DataRow row in zeDataTable.Rows)
                    {
                        line = "";
                        for(int i = 0; i < column.Length - 1; i++)
                        {
                            colName = column[i];
                            line += row[colName].ToString();
                            line += "\t";
                        }
                        if(column.Length - 1 >= 0)
                        {
                            colName = column[column.Length - 1];
                            line += row[colName].ToString();
                        }
                        writer.WriteLine(line);
                    }
                    writer.Close();
                }
                catch(Exception ex)
                {
                    // The writer is closed on failure as well, and the error is shown instead of
                    // leaving the method.
                    if(writer != null)
                        writer.Close();
                    MessageBox.Show(ex.Message, SFD.Title + " Falied", MessageBoxButtons.OK, 
                        MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Import the zone data from a plain text file.
        /// </summary>
        public void Import()
        {
            OpenFileDialog OFD = new OpenFileDialog();
            OFD.Filter = "txt files (*.txt)|*.txt";
            OFD.RestoreDirectory = true;
            OFD.Title = "Import " + zeTableName + " Data";

            if(OFD.ShowDialog() == DialogResult.OK)
            {
                StreamReader reader = null;
                try
                {
                    string filename = OFD.FileName;
                    reader = new StreamReader(filename);

                    string line;
                    bool isTitleChecked = false;
                    int errCount = 0;
                    string[] column = AudCfgZoneEditorColumnStyleHelper.Helper.GetColumnNames(zeTableName);
                    string[] strLine;
                    DataRow row;
                    // The first line is the title line and must pass checkColumns, or the table is
                    // left unchanged. Each later line becomes a row only when it has as many tab
                    // fields as there are column names; other lines are only counted.
                    while((line = reader.ReadLine()) != null)
                    {
                        if(!isTitleChecked)
                        {
                            if(!checkColumns(line))
                            {
                                MessageBox.Show("Columns in the text file and current zone table mismatched.",
                                    "Illegal Text Format", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                reader.Close();
                                return;
                            }
                            // The table is cleared only after the title check passes; a failure
                            // after this point leaves only the rows read so far.
                            zeDataTable.Rows.Clear();
                            isTitleChecked = true;
                        }
                        else
                        {
                            strLine = line.Split('\t');
                            if(strLine.Length == column.Length)
                            {
                                row = zeDataTable.NewRow();
                                for(int i = 0; i < column.Length; i++)
                                {
                                    // Each column converts the string to its own type; a value
                                    // that does not convert throws, and the catch shows the error.
                                    row[column[i]] = strLine[i];
                                }
                                // Adding the row raises RowChanged, which marks the table modified
                                // and, when labeling exists, builds the row's label fields.
                                zeDataTable.Rows.Add(row);
                            }
                            else
                                errCount++;
                        }
                    }
                    reader.Close();

                    // Stored label sets are applied again to the imported rows, then rows still
                    // without a label line are synced.
                    loadAllLabelSetData();


                    // Example: a title line plus five data lines, two with the wrong field count,
                    // adds three rows and reports two discarded lines.
                    if(errCount > 0)
                    {
                        string message = string.Format("{0} illegal lines in the text file has been discarded",
                            errCount);
                        MessageBox.Show(message, "Discard Illegal Rows", 
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                catch(Exception ex)
                {
                    if(reader != null)
                        reader.Close();
                    MessageBox.Show(ex.Message, OFD.Title + " Failed", MessageBoxButtons.OK, 
                        MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Check whether the columns specified in the text file is right or not.
        /// </summary>
        /// <param name="columnLine"></param>
        private bool checkColumns(string columnLine)
        {
            // Every title must match exactly, in order and case-sensitively; a different count
            // fails at once.
            string[] title = columnLine.Split('\t');
            string[] original = AudCfgZoneEditorColumnStyleHelper.Helper.GetColumnTitles(zeTableName);
            if(title.Length == original.Length)
            {
                for(int i = 0; i < title.Length; i++)
                {
                    if(!title[i].Equals(original[i]))
                        return false;
                }
                return true;
            }
            return false;
        }

        private void zeDataTable_RowChanged(object sender,
            DataRowChangeEventArgs e)
        {
            // Set on every change, including the ones made while loading or syncing label data.
            isTableModified = true;
            if(isExistLabel)
            {
                SyncRowData(e.Row);
            }
        }

        /// <summary>
        /// Create the prescribed labeling xml part of current zone table data.
        /// </summary>
        /// <returns>the prescribed labeling xml string.</returns>
        private string createLabelingXmlString()
        {
            XmlDocument doc = new XmlDocument();
            XmlNode root = doc.CreateNode("element", "labelset", "");
            return root.OuterXml;
        }

        /// <summary>
        /// Create the prescribed labeling xml part of current zone table data.
        /// </summary>
        /// <returns>the prescribed labeling xml string.</returns>
        private XmlNode createLabelingXmlNode(string labelSetName)
        {
            // Builds a labelset element whose type attribute is the set name, filled with
            // application, type and label nodes from the rows that meet every constraint of that
            // set. Example: one constraint Kind = B gives the filter "1 = 1 AND Kind='B'".
            XmlDocument doc = new XmlDocument();
            XmlNode root = doc.CreateNode("element", "labelset", "");
            XmlAttribute att = doc.CreateAttribute("type");
            att.Value = labelSetName;
            root.Attributes.Append(att);

            string rowFilter = "1 = 1";
            XmlNode constraintNode = labelHelper.GetLabelSetNode(zeTableName, labelSetName);
            XmlNodeList constraitList = constraintNode.SelectNodes("constraint");
            foreach(XmlNode node in constraitList)
            {
                rowFilter += " AND "
                    + node.Attributes["name"].Value
                    + "='"
                    + node.Attributes["value"].Value
                    + "'";
            }

            string sortString = "Application ASC, LabelType ASC";
            DataRow[] rowSet = zeDataTable.Select(rowFilter, sortString);
            XmlNode[] appNodeList;
            // With a single distinct non-empty application, the rows are sorted again by label
            // type only and written under one application node with a blank name. Otherwise they
            // stay grouped by application, then by type.
            if(isOnlyOneApplicationName(rowSet))
            {
                sortString = "LabelType ASC";
                rowSet = zeDataTable.Select(rowFilter, sortString);
                appNodeList = createAppNodeList(doc, rowSet, true);
            }
            else
            {
                appNodeList = createAppNodeList(doc, rowSet, false);
            }

            foreach(XmlNode node in appNodeList)
            {
                root.AppendChild(node);
            }
            return root;
        }

        /// <summary>
        /// Return whether there is only one application name specified.
        /// </summary>
        /// <param name="rows">A row set.</param>
        private bool isOnlyOneApplicationName(DataRow[] rows)
        {
            // Counts changes between consecutive non-empty names, so it relies on rows sorted by
            // Application. Example: "", "X", "X" gives 1 (true); "X", "Y" gives 2 (false); no rows
            // gives 0 (false).
            int count = 0;
            string last = "";
            string cur;
            foreach(DataRow row in rows)
            {
                cur = row["Application"].ToString();
                if(cur != "" && cur != last)
                {
                    count ++;
                    last = cur;
                }
            }

            if(count == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Create application node list from the row set.
        /// </summary>
        /// <param name="doc">The XmlDocument to create nodes.</param>
        /// <param name="rows">The row set.</param>
        /// <param name="bBlankAppName">Whether something is in the Application column or not.</param>
        /// <returns></returns>
        private XmlNode[] createAppNodeList(XmlDocument doc, DataRow[] rows, bool bBlankAppName)
        {
            // Walks the rows in order and opens a new node when the group value changes, so rows
            // must be sorted by Application and LabelType. Each row adds a label node with its
            // LabelLine as the linelabel attribute and its Description cell as text, so the table
            // needs a Description column.
            bool firstApp = true;
            bool firstType = true;
            XmlNode app = null;
            XmlNode type = null;
            ArrayList appNodeList = new ArrayList();
            for(int i = 0; i < rows.Length; i++)
            {
                // && binds tighter than ||: after the first row, a new application node is opened
                // only when bBlankAppName is false and the name changes.
                if(firstApp || !bBlankAppName && app.Attributes["name"].Value != rows[i]["Application"].ToString())
                {
                    app = doc.CreateNode("element", "application", "");
                    XmlAttribute attApp = doc.CreateAttribute("name");
                    if(bBlankAppName)
                        attApp.Value = "";
                    else
                        attApp.Value = rows[i]["Application"].ToString();
                    app.Attributes.Append(attApp);
                    appNodeList.Add(app);
                    // A new application resets type grouping, so its first row opens a type node
                    // even when the type equals the previous one.
                    firstType = true;
                    firstApp = false;
                }

                if(firstType || type.Attributes["name"].Value != rows[i]["LabelType"].ToString())
                {
                    type = doc.CreateNode("element", "type", "");
                    XmlAttribute attType = doc.CreateAttribute("name");
                    attType.Value = rows[i]["LabelType"].ToString();
                    type.Attributes.Append(attType);
                    app.AppendChild(type);
                    firstType = false;
                }
                XmlNode label = doc.CreateNode("element", "label", "");
                XmlAttribute attLabel = doc.CreateAttribute("linelabel");
                attLabel.Value = rows[i]["LabelLine"].ToString();
                label.Attributes.Append(attLabel);
                label.InnerText = rows[i]["Description"].ToString();
                type.AppendChild(label);
            }
            return (XmlNode[])appNodeList.ToArray(typeof(XmlNode));
        }

        /// <summary>
        /// Save the XmlData to the corresponding columns.
        /// </summary>
        public void SaveLabel()
        {
            // Does nothing for a table without labeling; otherwise each label set's XML is handed
            // to the label helper under that set's name.
            if(isExistLabel)
            {
                foreach(string labelName in labelSetList)
                {
                    XmlNode node = createLabelingXmlNode(labelName);
                    labelHelper.SaveLabelData(labelName, node.OuterXml);
                }
            }
        }
    }
}
