namespace AudConfig
{
	using System;
    using System.Data;

	internal class AudCfgCatalogDataManager
	{
		private DataSet dataSet;
		public AudCfgCatalogDataManager()
		{
		}

		public DataSet CatalogDataSet
		{
			get
			{
				return dataSet;
			}
		}

		public void LoadCatalogData()
		{
			dataSet=new DataSet("Catalog");
			DataTable catDT=AudCfgMatOdbcProvider.GetOdbcProvider().GetMatCatalogTable();
            //add one more column in case the layout of DataGrid looks odd
            //when maximize the aud config UI, if there is only one column in the DataGrid the column is not wide enough to show.
           	catDT.Columns.Add("ForLastColumnWiden");
			dataSet.Tables.Add(catDT);
			DataTable relationDT=AudCfgMatOdbcProvider.GetOdbcProvider().GetUdsAssemblyRelationTable();
			dataSet.Tables.Add(relationDT);
		}

		/// <summary>
		/// Nothing is written unless the loaded set holds a table named "MatCatalog"; this throws
		/// if LoadCatalogData was never called.
		/// </summary>
		public void SaveCatalogData()
		{
			//Ensure table exists
			if(dataSet.Tables.Contains("MatCatalog"))
			{
				AudCfgMatOdbcProvider.GetOdbcProvider().UpdateCatalogData(dataSet);
			}
		}
		
	}
}
