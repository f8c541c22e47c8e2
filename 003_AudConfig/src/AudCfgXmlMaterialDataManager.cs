/*
 * Holds the material column definitions and the quantity column name read from the Material
 * function of the global data center, and rebuilds that function on Save. Load parses each column
 * node into an AudCfgXmlMaterialColumn, then sets each column's length from the length helper.
 * Save starts from a template, appends each column's XML and records its length in the helper,
 * then saves the helper. It then fills in the status and quantity column names and passes the new
 * function to the data center. The status column is the first graphic column in collection order,
 * or empty when there is none.
 */
namespace AudConfig
{
	using System;

	using System.Collections;

	internal class AudCfgXmlMaterialDataManager
	{
		private AudCfgDataFunction materialFunc=null;
		
		private string quantityColumnName;

		private AudCfgXmlMaterialColumnCollection columnCollection=new AudCfgXmlMaterialColumnCollection();
		private AudCfgXmlMaterialColumnLengthHelper lengthHelper=new AudCfgXmlMaterialColumnLengthHelper();
		public AudCfgXmlMaterialDataManager()
		{}

		
		public string QuantityColumnName
		{
			get
			{
				return quantityColumnName;
			}
			set
			{
				quantityColumnName=value;
			}
		}

		public AudCfgXmlMaterialColumnCollection Columns
		{
			get
			{
				return columnCollection;
			}
		}

		#region Data loading and saving

		public void Load()
		{
			// A non-null materialFunc makes later Load calls do nothing, even if the data center's
			// Material function has changed since.
			if(materialFunc==null)
			{
				materialFunc=AudCfgDataCenter.GlobalDataCenter.GetFunction("Material");
				loadColumnTable();
				loadQuantityColumn();
			}
		}

		public void Save()
		{
			AudCfgDataFunction function=createMaterialDataFunction();
            AudCfgDataCenter.GlobalDataCenter.SetFunction("Material",function); 
		}
		#endregion

		#region Help routes

		#region Main Table handling 

	

		private void loadQuantityColumn()
		{
			if(materialFunc!=null)
			{
				string xpath="/function/columns/quantitycolumnname";
				QuantityColumnName=materialFunc.GetValueByXPath(xpath);
			}
		}

		private void saveQuantityColumn()
		{
			if(materialFunc!=null)
			{
				string xpath="/function/columns/quantitycolumnname";
				materialFunc.SetValueByXPath(xpath,QuantityColumnName);
			}
		}
		
		private void saveStatusColumn()
		{
			if(materialFunc!=null)
			{
				string xpath="/function/columns/statuscolumnname";
				materialFunc.SetValueByXPath(xpath,getStatusColumnName());
			}
		}
		private string getStatusColumnName()
		{
			foreach(AudCfgXmlMaterialColumn clm in columnCollection)
			{
				if(clm.Type==AudCfgXmlMaterialColumn.ColumnType.Graphic)
				{
					return clm.Name;
				}
			}
			return "";
		}

		private void loadColumnTable()
		{
			if(materialFunc!=null)
			{
				string[] columns=materialFunc.GetXmlArrayByXPath("/function/columns/column");
				ArrayList colNames=new ArrayList();
				for(int i=0;i<columns.Length;i++)
				{
					string xml=columns[i];
					AudCfgXmlMaterialColumn column=new AudCfgXmlMaterialColumn();
					column.LoadXml(xml);
					columnCollection.Add(column);
					colNames.Add(column.Name);
				}
				// The helper receives all names before any length is read. Each column's length is
				// then overwritten with the helper's value for that name.
				lengthHelper.CheckColumnNames((string[])colNames.ToArray(typeof(string)));
				foreach(AudCfgXmlMaterialColumn column in columnCollection)
				{
					int length=lengthHelper.GetColumnLength(column.Name);
					column.Length=length;
				}
			}
		}
		#endregion

		#region Function for data saving 
		
		private AudCfgDataFunction createMaterialDataFunction()
		{
			// The column elements are appended as children of columns, after the statuscolumnname
			// and quantitycolumnname elements already in this template.
			AudCfgDataFunction dataFunction=
				new AudCfgDataFunction("<function name=\"Material\">\n\t<columns>\n\t\t<!-- Note use the following for the column types -->\n\t\t<!-- Text cell = 1 -->\n\t\t<!-- Combo box cell= 2 -->\n\t\t<!-- Numeric cell = 3 -->\n\t\t<!-- GraphicBar cell= 4 -->\n\t\t<statuscolumnname/>\n\t\t<quantitycolumnname/>\n\t</columns>\n</function>");
			
			lengthHelper.Clear();

			string columnXpath="/function/columns";
			foreach(AudCfgXmlMaterialColumn column in this.Columns)
			{
				string xml=column.GetXml();
				dataFunction.AppendXmlAsChildByXPath(columnXpath,xml);
				// The third argument tells the helper whether the column is numeric.
				lengthHelper.SetColumnLength(column.Name,column.Length,column.Type==AudCfgXmlMaterialColumn.ColumnType.Number);
			}
			lengthHelper.Save();
			
			string statusXpath="/function/columns/statuscolumnname";
			dataFunction.SetValueByXPath(statusXpath,this.getStatusColumnName());
			string quanXpath="/function/columns/quantitycolumnname";
			dataFunction.SetValueByXPath(quanXpath,this.QuantityColumnName);
		
			return dataFunction;
		}

		/// <summary>
		/// Unlike createMaterialDataFunction, this edits the loaded materialFunc in place after
		/// removing its existing column nodes, so it requires Load to have run first.
		/// </summary>
		private void saveColumnTable()
		{
			string columnNodesXpath="/function/columns/column";
			materialFunc.RemoveAllNodesByXPath(columnNodesXpath);
			lengthHelper.Clear();
			string columnXpath="/function/columns";

			foreach(AudCfgXmlMaterialColumn column in this.Columns)
			{
				string xml=column.GetXml();
				materialFunc.AppendXmlAsChildByXPath(columnXpath,xml);
				lengthHelper.SetColumnLength(column.Name,column.Length,column.Type==AudCfgXmlMaterialColumn.ColumnType.Number);
			}
			lengthHelper.Save();
		}
		#endregion
		#endregion

	}


}
