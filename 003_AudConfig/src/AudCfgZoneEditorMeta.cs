/*
 * Reads column metadata for a zone-editor table from the data function named ZoneEditorTableSchema
 * in the global data center: attribute names and, in a separate lookup, their widths. Both lists
 * come from the attr elements under the /function/table element whose name matches, in document
 * order.
 */
namespace AudConfig
{

	/// <summary>
	/// Summary description for AudCfgZoneEditorMeta.
	/// </summary>
	class AudCfgZoneEditorMeta
	{
		#region public
		public static AudCfgZoneEditorMeta Meta = new AudCfgZoneEditorMeta();

		public string[] GetAttrNames(string tableName)
		{
			AudCfgDataFunction func = getDataFunction();
			string xpath = string.Format("/function/table[@name='{0}']/attr/@name", tableName);
			return func.GetValueArrayByXPath(xpath);
		}

		public int[] GetAttrWidths(string tableName)
		{
			AudCfgDataFunction func = getDataFunction();
			string xpath = string.Format("/function/table[@name='{0}']/attr/@width", tableName);
			string[] widths = func.GetValueArrayByXPath(xpath);
			int[] result = new int[widths.Length];
			for (int i =0; i < widths.Length; i++)
			{
				// Convert.ToInt32 throws on a non-numeric width; the names and widths arrays line
				// up only if every attr element carries both attributes.
				result[i] = System.Convert.ToInt32(widths[i]);
			}
			return result;
		}


		#endregion

		#region private
		private string funcName = "ZoneEditorTableSchema";

		private AudCfgDataFunction getDataFunction()
		{
			return AudCfgDataCenter.GlobalDataCenter.GetFunction(funcName);
		}

		#endregion
	}
}
