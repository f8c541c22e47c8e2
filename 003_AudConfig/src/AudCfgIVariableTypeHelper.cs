using System;
using System.Data;
using System.Xml;

namespace AudConfig
{
	/// <summary>
	/// IVariableTypeHelper provide type information.
	/// </summary>
	internal class AudCfgIVariableTypeHelper
	{
        /// <summary>
        /// Represent the variable type.
        /// </summary>
        public enum Type{Text, FilePath, FolderPath, Enumeration};

        //This is a static data member.
        private static AudCfgDataFunction dataFunction = AudCfgDataCenter.GlobalDataCenter.GetFunction("IVariableSchema");

        /// <summary>
        /// Construct an AudCfgIVariableTypeHelper instance.
        /// </summary>
        public AudCfgIVariableTypeHelper()
        {
        }
        
        /// <summary>
        /// Get value indicating type of a specified I: Variable.
        /// </summary>
        /// <param name="ivName">The I: Variable's name.</param>
        /// <returns>Those values that can be displayed to the user.</returns>
        public AudCfgIVariableTypeHelper.Type GetType(string ivName)
        {
            // The name is lowercased, so an item is found only if its name is lowercase in the
            // schema. The "//" path matches at any depth.
            string xpath = string.Format(
                "//item[@name=\"{0}\"]",
                ivName.ToLower());
            XmlNode node = dataFunction.GetNodeNullableByXPath(xpath);
            if(node != null && node.Attributes["type"] != null)
            {
                // The type is compared without regard to case. "enum" and "yn" both mean
                // Enumeration, and a missing or unknown type means Text.
                string type = node.Attributes["type"].Value.ToLower();
                if(type.Equals("folderpath"))
                {
                    return Type.FolderPath;
                }
                else if(type.Equals("filepath"))
                {
                    return Type.FilePath;
                }
                else if(type.Equals("enum"))
                {
                    return Type.Enumeration;
                }
                else if(type.Equals("yn"))
                {
                    return Type.Enumeration;
                }
                else
                {
                    return Type.Text;
                }
            }
            return Type.Text;
        }

        /// <summary>
        /// Get value indicating values to display of a specified I: Variable.
        /// </summary>
        /// <param name="ivName">The I: Variable's name.</param>
        /// <returns>Those values that can be displayed to the user.</returns>
        public string[] GetDisplayValues(string ivName)
        {
            // The match is exact and case-sensitive, unlike GetType. Entries pair by index with
            // GetStoreValues, and any other name returns null.
            if("FILECASE".Equals(ivName))
            {
                return new string[]{
                                       @"Yes",
                                       @"No",
                                   };
            }
            else
                return null;
        }

        /// <summary>
        /// Get the data table of names and values of a specified I: Variable.
        /// </summary>
        /// <param name="ivName">The I: Variable's name.</param>
        /// <returns>Those values that can be displayed to the user.</returns>
        public DataTable GetValueTable(string ivName)
        {
            string xpath = string.Format(
                "//item[@name=\"{0}\"]",
                ivName.ToLower());
            XmlNode node = dataFunction.GetNodeNullableByXPath(xpath);
            if(node != null && node.Attributes["type"] != null)
            {
                string type = node.Attributes["type"].Value.ToLower();
                // The Display column comes first and Value second, so each row is added as
                // {display, store}. A value node without both attributes throws.
                DataTable table = new DataTable();
                table.Columns.Add("Display");
                table.Columns.Add("Value");
                if(type.Equals("enum"))
                {
                    XmlNodeList valueNodeList = node.SelectNodes("value");
                    foreach(XmlNode valueNode in valueNodeList)
                    {
                        string store, display;
                        store = valueNode.Attributes["store"].Value;
                        display = valueNode.Attributes["display"].Value;
                        table.Rows.Add(
                            new string[2]{display, store});
                    }
                    return table;
                }
                else if(type.Equals("yn"))
                {
                    // "yn" items always get this fixed Yes/Y and No/N pair.
                    table.Rows.Add(
                        new string[2]{"Yes", "Y"});
                    table.Rows.Add(
                        new string[2]{"No", "N"});
                    return table;
                }
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Get part of the filename of the specified I: Variable if it is a FolderPath type.
        /// </summary>
        /// <param name="ivName">The I: Variable's name.</param>
        /// <param name="extName">The specified extension name.</param>
        /// <param name="part">The specified FilePath part name.</param>
        public void GetFileNameAttribute(string ivName, out string extName, out string part)
        {
            // These defaults are returned when the item is missing or has no "type" attribute;
            // "ext" and "part" are read only when "type" is present.
            extName = "";
            part = "name";
            string xpath = string.Format(
                "//item[@name=\"{0}\"]",
                ivName.ToLower());
            XmlNode node = dataFunction.GetNodeNullableByXPath(xpath);
            if(node != null && node.Attributes["type"] != null)
            {
                if(node.Attributes["ext"] != null)
                {
                    extName = node.Attributes["ext"].Value;
                }
                if(node.Attributes["part"] != null)
                {
                    part = node.Attributes["part"].Value;
                }
            }
        }

        /// <summary>
        /// Get value indicating values to store of a specified I: Variable.
        /// </summary>
        /// <param name="ivName">The I: Variable's name.</param>
        /// <returns>Those values that need to be stored.</returns>
        public string[] GetStoreValues(string ivName)
        {
            if("FILECASE".Equals(ivName))
            {
                // The order must match GetDisplayValues, because callers pair the two arrays by
                // index.
                return new string[]{
                                       @"Y",
                                       @"N",
                                   };
            }
            else
                return null;
        }
    }
}
