using System.Windows.Forms;
using System.Text;
using System.Collections;
using System.Security;

namespace AudConfig
{
	/// <summary>
	/// Summary description for AudCfgXmlMaterialComboColumnPart.
	/// </summary>
	internal class AudCfgXmlMaterialComboColumnPart : AudCfgXmlMaterialColumnPart
	{
		private ArrayList comboValues = new ArrayList();

		public AudCfgXmlMaterialComboColumnPart()
		{			
		}

		public string[] Values
		{
			get
			{
				// Returns a new array on each call, so changing it does not change the stored
				// values.
				return (string[])comboValues.ToArray(typeof(string));
			}
		}

		public void Add(string val)
		{
			comboValues.Add(val);
		}

		public void Remove(string val)
		{
			// Removes only the first equal entry; duplicate values are allowed and kept in order.
			comboValues.Remove(val);
		}

		public void Clear()
		{
			comboValues.Clear();
		}

		public void LoadXml(string xml)
		{
			// Cleared first so loading replaces the earlier values instead of adding to them.
			comboValues.Clear();

			AudCfgDataFunction fn = new AudCfgDataFunction(xml);
			string[] values = fn.GetValueArrayByXPath("/column/values/value");
			comboValues.AddRange(values);
		}

		public string GetXml()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<values>");
			foreach(string val in comboValues)
			{
				// Values are written XML-escaped inside a values element; with no values the result
				// is just the empty pair of tags.
				sb.Append(string.Format("<value>{0}</value>", SecurityElement.Escape(val)));
			}
			sb.Append("</values>");

			return sb.ToString();
		}
	}
}
