/*
 * Maps a panel type string to a new panel instance, passing the name only to the IVariable and
 * ZoneEditorTable panels.
 */
using System;

namespace AudConfig
{
	internal class AudCfgPanelFactory
	{
		public AudCfgPanelFactory()
		{
		}
		public AudCfgPanel CreatePanel(string name, string type){
			if("IVariable".Equals(type)){
				return new AudCfgIVariablePanel(name);
			}
			else if("ZoneEditorTable".Equals(type)){
				return new AudCfgZoneEditorPanel(name);
			}
			else if("Password".Equals(type)){
				return new AudCfgPasswordPanel();
			}
			else if("XmlMaterialFormat".Equals(type)){
				return new AudCfgXmlMaterialPanel();
			}
			else if("XmlScaleMenu".Equals(type)){
				return new AudCfgXmlScaleMenuPanel();
			}
			else if("XmlAVariable".Equals(type)){
				return new AudCfgXmlAVariablePanel();
			}
			else if("MdbMaterialCategory".Equals(type)){
				return new AudCfgMaterialCategoryPanel();
			}
			else if("MdbMaterialCatalog".Equals(type)){
				return new AudCfgCatalogPanel();
			}
			else if("XmlService".Equals(type)){
				return new AudCfgXmlServicePanel();
			}

			// Matching is exact and case-sensitive. An unknown type yields null, so callers must
			// check the result before using the panel.
			return null;
		}

		/// <summary>
		/// A single shared factory, which keeps no state between calls.
		/// </summary>
		static public AudCfgPanelFactory GlobalPanelFactory = 
			              new AudCfgPanelFactory();
	}
}
