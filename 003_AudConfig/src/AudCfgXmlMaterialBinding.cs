using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// Inteface of column part that handle xml material
	/// </summary>
	interface AudCfgXmlMaterialColumnPart
	{
		/// <summary>
		/// Load panel from xml material
		/// </summary>
		/// <param name="xml">Xml material</param>
		void LoadXml(string xml);

		/// <summary>
		/// Get panel value for xml
		/// </summary>
		/// <returns>Xml material of panel</returns>
		string GetXml();
	}

	/// <summary>
	/// Sub panel in column.
	/// </summary>
	interface AudCfgXmlSubPanel
	{
		/// <summary>
		/// Load sub part if exist for specifying column part.
		/// </summary>
		void LoadSubPanel(AudCfgXmlMaterialColumnPart part);

		/// <summary>
		/// Save sub panels.
		/// </summary>
		void SaveSubPanel();
	}
}
