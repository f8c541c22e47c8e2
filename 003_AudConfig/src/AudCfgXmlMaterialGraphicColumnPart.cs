/*
 * Holds the three display labels of a graphic-type material column, keyed New, Existing and
 * Remove, and moves them to and from XML. LoadXml reads each label from the graphic element under
 * the column root whose id attribute matches, and GetXml writes the same three graphic elements
 * back in that fixed order.
 */
using System.Windows.Forms;
using System.Text;
using System.Security;

namespace AudConfig
{
	/// <summary>
	/// Summary description for AudCfgXmlMaterialGraphicColumnPart.
	/// </summary>
	internal class AudCfgXmlMaterialGraphicColumnPart : AudCfgXmlMaterialColumnPart
	{
		/// <summary>
		/// Labels start empty rather than null, so GetXml produces empty label elements if it is
		/// called before any LoadXml.
		/// </summary>
		private string newLabel = "";
		private string existingLabel = "";
		private string removeLabel = "";

		public AudCfgXmlMaterialGraphicColumnPart()
		{
		}

		public string NewLabel
		{
			get
			{
				return newLabel;
			}
			set
			{
				newLabel = value;
			}
		}

		public string ExistingLabel
		{
			get
			{
				return existingLabel;
			}
			set
			{
				existingLabel = value;
			}
		}

		public string RemoveLabel
		{
			get
			{
				return removeLabel;
			}
			set
			{
				removeLabel = value;
			}
		}

		/// <summary>
		/// The XML passed in must have column as its root element, because every path starts at
		/// /column; all three labels are replaced on each call.
		/// </summary>
		public void LoadXml(string xml)
		{
			AudCfgDataFunction dataFn = new AudCfgDataFunction(xml);
			this.NewLabel = dataFn.GetValueByXPath("/column/graphic[@id=\"New\"]/label");
			this.ExistingLabel = dataFn.GetValueByXPath("/column/graphic[@id=\"Existing\"]/label");
			this.RemoveLabel = dataFn.GetValueByXPath("/column/graphic[@id=\"Remove\"]/label");
		}

		public string GetXml()
		{
			StringBuilder sb = new StringBuilder();
			// Labels are XML-escaped; GetXml yields three sibling elements with no wrapping column
			// element.
			sb.Append(string.Format("<graphic id=\"{0}\"><label>{1}</label></graphic>", "New", SecurityElement.Escape(this.NewLabel)));
			sb.Append(string.Format("<graphic id=\"{0}\"><label>{1}</label></graphic>", "Existing", SecurityElement.Escape(this.ExistingLabel)));
			sb.Append(string.Format("<graphic id=\"{0}\"><label>{1}</label></graphic>", "Remove", SecurityElement.Escape(this.RemoveLabel)));

			return sb.ToString();
		}
	}
}
