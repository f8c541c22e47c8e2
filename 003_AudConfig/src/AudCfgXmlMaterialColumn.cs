namespace AudConfig
{
	using System;
	using System.Security;

	/// <summary>
	/// One column of the material format: its name, type, sub-grid placement, length, default
	/// and the part that holds the type's own settings. In the "Material" function a column is
	/// &lt;column&gt; with name, type (1 text, 2 combo, 3 number, 4 graphic), placement and default,
	/// followed by the part's XML.
	/// </summary>
	internal class AudCfgXmlMaterialColumn
	{
		public enum ColumnType {Text, Combo, Number, Graphic};

		private static int lastId = 0;

		private string id;
		private string name = "";
		private ColumnType type = ColumnType.Text;
		private bool isInSubGrid = true;
		private int length = 10;
		private string defaultValue = "";
		private AudCfgXmlMaterialColumnPart columnPart;

		public AudCfgXmlMaterialColumn()
		{
			lastId++;
			id = "column" + lastId;
			columnPart = AudCfgXmlMaterialColumnPartFactory.GlobalFactory.CreateColumnPart(type);
		}

		public string Id
		{
			get {return id;}
		}

		public string Name
		{
			get {return name;}
			set {name = value;}
		}

		/// <summary>
		/// A new type gets a new part of that type, since the sub-panels cast the part to it.
		/// </summary>
		public ColumnType Type
		{
			get {return type;}
			set
			{
				if (type != value)
				{
					type = value;
					columnPart = AudCfgXmlMaterialColumnPartFactory.GlobalFactory.CreateColumnPart(type);
				}
			}
		}

		public bool IsInSubGrid
		{
			get {return isInSubGrid;}
			set {isInSubGrid = value;}
		}

		public int Length
		{
			get {return length;}
			set {length = value;}
		}

		public string Default
		{
			get {return defaultValue;}
			set {defaultValue = value;}
		}

		public AudCfgXmlMaterialColumnPart ColumnPart
		{
			get {return columnPart;}
		}

		public void LoadXml(string xml)
		{
			AudCfgDataFunction fn = new AudCfgDataFunction(xml);
			Name = fn.GetValueByXPath("/column/name");
			string typeCode = fn.GetValueNullableByXPath("/column/type");
			int code = (typeCode == null || typeCode == "") ? 1 : Convert.ToInt32(typeCode);
			Type = (ColumnType)(code - 1);
			IsInSubGrid = !"No".Equals(fn.GetValueNullableByXPath("/column/placement"));
			string def = fn.GetValueNullableByXPath("/column/default");
			Default = (def == null) ? "" : def;
			columnPart.LoadXml(xml);
		}

		public string GetXml()
		{
			return string.Format("<column><name>{0}</name><type>{1}</type><placement>{2}</placement><default>{3}</default>{4}</column>",
				SecurityElement.Escape(name), (int)type + 1, isInSubGrid ? "Yes" : "No",
				SecurityElement.Escape(defaultValue), columnPart.GetXml());
		}
	}
}
