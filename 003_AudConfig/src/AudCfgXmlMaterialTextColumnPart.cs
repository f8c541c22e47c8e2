using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// AudCfgXmlMaterialTextColumnPart contains an Xml part of aud.cfg
    /// and supports the DataGridView UI interface using the Xml part data
    /// as a cell's value. This is used to manipulate the Xml part 
    /// generically which can be extended.
    /// This part function is for a plain text column.
	/// </summary>
	internal class AudCfgXmlMaterialTextColumnPart : AudCfgXmlMaterialColumnPart
    {
        /// <summary>
        /// Construct an AudCfgXmlMaterialTextColumnPart with single column.
        /// </summary>
		public AudCfgXmlMaterialTextColumnPart()
		{
		}
       
        /// <summary>
        /// Load the citical data from the data table.
        /// </summary>
        public void LoadXml(string xml)
        {
            // A plain text column keeps no extra data in the XML part, so the input is ignored.
            return;
        }

        /// <summary>
        /// Create the custom data xml text.
        /// </summary>
        /// <returns>The custom xml data text.</returns>
        public string GetXml()
        {
            // An empty string means this column has no custom XML data to write.
            return "";
        }
    }
}
