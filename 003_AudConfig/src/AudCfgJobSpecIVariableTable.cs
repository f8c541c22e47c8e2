/*
 * Builds a per-job view of the I:Variables. It loads the global list, overlays the job's own
 * values by name, and flags each row whose value differs from the global table as an override. On
 * save only overridden rows are kept in the job's function, so the other variables keep following
 * the global value. UpdateMainChange copies later global edits into rows that are not overridden.
 */
using System;
using System.Data;
using System.Xml;

namespace AudConfig
{
	internal class AudCfgJobSpecIVariableTable:AudCfgIVariableTable
	{
		private string jobName;
		private bool openJob;
		
		public AudCfgJobSpecIVariableTable(string jobName):base()
		{
			this.jobName = jobName;
			this.openJob = true;
		}

		public AudCfgJobSpecIVariableTable(string jobName, bool openJob):base()
		{
			this.jobName = jobName;
			this.openJob = openJob;
		}

		protected override AudCfgDataFunction getDataFunction(){
			AudCfgDataFunction jobFunc = AudCfgDataCenter.GlobalDataCenter.
				          GetJobSpecFunction(jobName, openJob);
			AudCfgDataFunction allJobFunc = base.getDataFunction();

			XmlNodeList nodeList = jobFunc.GetNodeListByXPath(
				"/function/variable");

			// Each job value replaces the value of the global variable with the same name. An
			// update that throws AudCfgException is skipped, and the global value stays.
			foreach(XmlNode variableNode in nodeList){
				string name = variableNode.SelectSingleNode("name").InnerText;
				string val = variableNode.SelectSingleNode("value").InnerText;
				try{
					allJobFunc.SetValueByXPath(
						"/function/variable[" + 
						"./name='" + name + "']/value", val);
				}catch(AudCfgException){
				}
			}
			
			return allJobFunc;
		}

		protected override void setDataFunction(AudCfgDataFunction func){
			//remove the node which will become common, and save the
			//others
			func.RemoveAllNodesByXPath("/function/variable[" +
				"./Override!='Yes'" + "]");
			AudCfgDataCenter.GlobalDataCenter.
				SetJobSpecFunction(jobName, func);
		}

		protected override void customizeDataTable(DataTable dataTable){
			AudCfgProgressReporter.GlobalReporter.
				UpdateProgress("Checking I: Variable Override...");
			addOverrideColumn(dataTable);
			UpdateOverride();
		}

		/// <summary>
		/// Replaces the base behaviour, so edits to a job table recompute the override flags
		/// instead of raising IVariableChanged.
		/// </summary>
		protected override void propagateIVariableChange(){
			UpdateOverride();
		}

		/// <summary>
		/// Reading IVariableTable loads the global table if needed. A row with no match, or with
		/// several matches, in the global table keeps its flags. "override" reaches the Override
		/// column through DataColumnCollection's case-insensitive name lookup.
		/// </summary>
		public void UpdateOverride(){
			DataTable mainTable = AudCfgIVariableTable.GlabalIVariableTable.IVariableTable;

			if(mainTable != null && dataTable != null){
				foreach(DataRow row in dataTable.Rows){
					string name = (string)row["name"];
					string val = (string)row["value"];

					DataRow[] mainRows = mainTable.Select(
						String.Format("name='{0}'", name));

					if(mainRows.Length == 1){
						string mainVal = (string)mainRows[0]["value"];

						if(!val.Equals(mainVal)){
							row["override"] = "Yes";
							row["mainValue"] = mainVal;
						}else{
							row["override"] = "";
						}
					}
				}
			}
		}

		public void UpdateMainChange(){
			DataTable mainTable = AudCfgIVariableTable.GlabalIVariableTable.IVariableTable;

			if(mainTable != null && dataTable != null){
				foreach(DataRow row in dataTable.Rows){
					string name = (string)row["name"];
					string val = (string)row["value"];
					string mainVal = (string)row["mainValue"];
					string ov = (string)row["override"];

					DataRow[] mainRows = mainTable.Select(
						String.Format("name='{0}'", name));

					if(mainRows.Length == 1){
						string newVal = (string)mainRows[0]["value"];

						//change main value
						if(!mainVal.Equals(newVal)){
							row["mainValue"] = newVal;
						}

						// Example: the job value is 5 and the main value is 5, with no override.
						// When main changes to 7, mainValue and value both become 7. That value
						// change fires ColumnChanged, which reruns UpdateOverride, finds the two
						// values equal and leaves the flag empty.
						if(val.Equals(newVal)){
							//remove override flag
							if(ov.Equals("Yes")){
								row["override"] = "";
							}
						}else{
							//Not override, change value to new main value
							if(!ov.Equals("Yes")){
								row["value"] = newVal;
							}
						}
					}

				}
			}
		}

		private void addOverrideColumn(DataTable dataTable){
			DataColumn column = new DataColumn("Override");
			column.DefaultValue = "";
			dataTable.Columns.Add(column);

			DataColumn column1 = new DataColumn("mainValue");
			column1.DefaultValue = "";
			dataTable.Columns.Add(column1);
		}
	}
}
