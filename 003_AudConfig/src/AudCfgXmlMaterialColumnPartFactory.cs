/*
 * Creates the column part for a material column type. Text, Combo, Number and Graphic each get
 * their own part class, and any other value falls back to the text part. GlobalFactory is a shared
 * instance.
 */
namespace AudConfig
{
	internal class AudCfgXmlMaterialColumnPartFactory
	{
		public AudCfgXmlMaterialColumnPartFactory()
		{
		}
		public AudCfgXmlMaterialColumnPart CreateColumnPart(AudCfgXmlMaterialColumn.ColumnType type){
			switch(type)
			{
				case AudCfgXmlMaterialColumn.ColumnType.Text :
					return new AudCfgXmlMaterialTextColumnPart();
	
				case AudCfgXmlMaterialColumn.ColumnType.Combo :
					return new AudCfgXmlMaterialComboColumnPart();

				case AudCfgXmlMaterialColumn.ColumnType.Number :
					return new AudCfgXmlMaterialNumberColumnPart();

				case AudCfgXmlMaterialColumn.ColumnType.Graphic:
					return new AudCfgXmlMaterialGraphicColumnPart();

				default:
				  return new AudCfgXmlMaterialTextColumnPart();
			}
		}

		static public AudCfgXmlMaterialColumnPartFactory GlobalFactory = 
			                new AudCfgXmlMaterialColumnPartFactory();
	}

}
