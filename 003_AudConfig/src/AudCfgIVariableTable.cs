/*
 * Keeps the I:Variable settings as a DataTable built from the XML of a data function, loading it
 * on first access and writing the whole DataSet back as a new function on Save. Edits to the
 * "value" column mark the table modified and notify listeners. The protected virtual hooks let a
 * subclass change where the function is read and saved, customize the table, and change how an
 * edit is propagated.
 */
using System;
using System.Data;
using System.IO;
using System.Xml.XPath;
using System.Text;
using System.Windows.Forms;

namespace AudConfig
{
	internal class AudCfgIVariableTable
	{
		private string ivFuncName = "IVariable";
		private string dataTableName = "variable";

		public event EventHandler IVariableChanged;

		protected DataTable dataTable;
		private DataSet dataSet;

		/// <summary>
		/// Starts true, so the first Save after a Load writes the data back even when nothing was
		/// edited.
		/// </summary>
		private bool isModifided = true;

		static public AudCfgIVariableTable GlabalIVariableTable = 
			                    new AudCfgIVariableTable();

		public AudCfgIVariableTable()
		{
		}

		public DataTable IVariableTable{
			get {
				if(dataTable == null){
					Load();
				}
				return dataTable;
			}
		}

		/// <summary>
		/// Only the table is dropped and the DataSet stays, so a Save still writes the old data,
		/// while the next IVariableTable access reloads it.
		/// </summary>
		public void ClearDataTable()
		{
			dataTable = null;
		}

		public void Load(){
			if(dataTable == null){
				AudCfgProgressReporter.GlobalReporter.
					StartProgress("Loading I:Variables...");

				AudCfgDataFunction func = getDataFunction();

				string xmlStr = func.GetXml();

				AudCfgProgressReporter.GlobalReporter.
					UpdateProgress("Generating I:Variable table...");
				StringReader sReader = new StringReader(xmlStr);

				dataSet = new DataSet();

				dataSet.ReadXml(sReader, XmlReadMode.InferSchema);
				// The XML must contain elements named by dataTableName, since the schema is
				// inferred and this lookup picks the table of those elements.
				dataTable = dataSet.Tables[dataTableName];

				dataTable.Columns.Add("ForLastColumnWiden");

				// Runs before the ColumnChanged handler is attached, so values a subclass writes
				// here do not mark the table modified.
				customizeDataTable(dataTable);
				dataTable.ColumnChanged += new 
					DataColumnChangeEventHandler(dataTable_ColumnChanged);

				AudCfgProgressReporter.GlobalReporter.
					EndProgress("I:Variables load complete.");
			}
		}

		public void Save(){
			if(isModifided && (dataSet != null)){
				StringBuilder strBuilder = new StringBuilder();
				StringWriter sWriter = new StringWriter(strBuilder);
				dataSet.WriteXml(sWriter);

				string xmlStr = strBuilder.ToString();
				AudCfgDataFunction newFunc = new AudCfgDataFunction(xmlStr);
				setDataFunction(newFunc);

				isModifided = false;
			}
		}

		public void SetModified(bool isModified){
			isModifided = isModified;
		}

		protected virtual AudCfgDataFunction getDataFunction(){
			return AudCfgDataCenter.GlobalDataCenter.
				GetFunction(ivFuncName);
		}

		protected virtual void setDataFunction(AudCfgDataFunction func){
			AudCfgDataCenter.GlobalDataCenter.
				SetFunction(ivFuncName, func);
		}

		protected virtual void propagateIVariableChange(){
			if(IVariableChanged != null){
				IVariableChanged.Invoke(this, new EventArgs());
			}
		}

		protected virtual void customizeDataTable(DataTable dataTable){
		}

		private void dataTable_ColumnChanged(object sender, DataColumnChangeEventArgs e){
			if("value".Equals(e.Column.ColumnName)){
				SetModified(true);
				propagateIVariableChange();
			}
		}
	}
}
