using System.Text;

namespace AudConfig
{
	/// <summary>
	/// Part of a number column: the lower and upper bound of its values, kept as the column's
	/// lowerbound and upperbound elements.
	/// </summary>
	internal class AudCfgXmlMaterialNumberColumnPart : AudCfgXmlMaterialColumnPart
	{
		private int lowerBound = 0;
		private int upperBound = 65535;

		public AudCfgXmlMaterialNumberColumnPart()
		{
		}

		public int LowerBound
		{
			get {return lowerBound;}
			set {lowerBound = value;}
		}

		public int UpperBound
		{
			get {return upperBound;}
			set {upperBound = value;}
		}

		public void LoadXml(string xml)
		{
			AudCfgDataFunction fn = new AudCfgDataFunction(xml);
			string lower = fn.GetValueNullableByXPath("/column/lowerbound");
			string upper = fn.GetValueNullableByXPath("/column/upperbound");
			if (lower != null)
			{
				LowerBound = System.Convert.ToInt32(lower);
			}
			if (upper != null)
			{
				UpperBound = System.Convert.ToInt32(upper);
			}
		}

		public string GetXml()
		{
			return string.Format("<lowerbound>{0}</lowerbound><upperbound>{1}</upperbound>", lowerBound, upperBound);
		}
	}
}
