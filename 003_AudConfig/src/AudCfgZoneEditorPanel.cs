/*
 * Hosts a tab control with one AudCfgZoneEditorView per view name, all sharing one
 * AudCfgZoneDataTable. PrepareToDisplay loads the table once by reading the XML of the data
 * function named tableName into a DataSet, wrapping its "table" DataTable, or an empty one built
 * from the schema's columns, and then builds the tabs once from the ZoneEditorView function. A
 * column width change in one view is pushed to every view through UpdateColumnWidthOnAllViews.
 * Save first commits pending grid edits, then writes the whole DataSet back as a new data function
 * under the same name, but only when the table is marked modified.
 */
namespace AudConfig
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data;
	using System.Text;
	using System.IO;
	using System.Xml;

	/// <summary>
	/// Summary description for AudCfgZoneEditorPanel.
	/// </summary>
	class AudCfgZoneEditorPanel : System.Windows.Forms.UserControl, AudCfgPanel
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TabControl tabControl1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private DataSet dataSet;
		private string tableName;
		private AudCfgZoneDataTable zoneDataTable;

		public DataTable ZEDataTable
		{
			get
			{
				// Valid only after PrepareToDisplay has loaded dataSet; before that dataSet is
				// null.
				return this.dataSet.Tables["table"];
			}
		}

		public string ZEDataTableName
		{
			get
			{
				return this.tableName;
			}
		}

		public void UpdateColumnWidthOnAllViews(string colName, int width)
		{
			foreach (TabPage page in this.tabControl1.TabPages)
			{
				foreach (Control control in page.Controls)
				{
					if (control is AudCfgZoneEditorView)
						((AudCfgZoneEditorView)control).UpdateColumnWidth(colName, width);
				}
			}
		}

		#region AudCfgPanel Members

		public void Init()
		{

		}

		public bool PrepareToDisplay()
		{
			loadZETable();
			createView();
			return true;
		}

		public bool checkZETable()
		{
			// Returns true, meaning nothing to check, when there is no table, no modification or
			// no data set; otherwise the result comes from checkLabelLine.
			if(null == this.zoneDataTable)
				return true;
			if(!this.zoneDataTable.TableModified)
				return true;
			if(null == dataSet)
				return true;
			return this.zoneDataTable.checkLabelLine();


		}
		private void finishViewsEditing()
		{
			foreach (TabPage page in this.tabControl1.TabPages)
			{
				foreach (Control control in page.Controls)
				{
					if (control is AudCfgZoneEditorView)
						((AudCfgZoneEditorView)control).FinishDataGridEditing();
				}
			}
		}

		public void Save()
		{
			// Committing the cell being edited first puts the typed value into the DataSet before
			// it is serialized.
			this.finishViewsEditing();
			this.saveToDataCenter();
		}

		public Control HostControl
		{
			get
			{
				return this;
			}
		}
		#endregion

		public AudCfgZoneEditorPanel(string tableName)
		{
			this.tableName = tableName;
			InitializeComponent();
		}


		#region private
		private void loadZETable()
		{
			// Loads only once; later calls keep the existing DataSet and its unsaved edits.
			if(null == dataSet)
			{
				AudCfgDataFunction func = loadDataFunction();
				if(null != func)
				{
					string xmlString = func.GetXml();
					dataSet = new DataSet();
					StringReader reader = new StringReader(xmlString);
					XmlTextReader xmlReader = new XmlTextReader(reader);
					// A null resolver stops external resources from being fetched while the XML is
					// read.
					xmlReader.XmlResolver = null;
					dataSet.ReadXml(xmlReader,XmlReadMode.InferSchema);
					if (dataSet.Tables.Contains("table"))
					{
						this.zoneDataTable = new AudCfgZoneDataTable(dataSet.Tables["table"],tableName);
					}
					else
					{
						//Create a new new DataTable if there is no specific XML file from the ZoneEditorView.func 
						DataTable table = new DataTable("table");
						// Column names come from the schema's attr names, so a function with no
						// "table" rows still gets the schema's columns.
						string [] columns=AudCfgZoneEditorMeta.Meta.GetAttrNames(tableName);
						foreach(string column in columns) 
						{
							table.Columns.Add(column);
						}
						dataSet.Tables.Add(table);
						this.zoneDataTable = new AudCfgZoneDataTable(table,tableName);
					}
				}
			}
		}

		private AudCfgDataFunction loadDataFunction()
		{
			AudCfgDataFunction func = null;
			// Retries until GetFunction succeeds or the user answers No, in which case null is
			// returned and loadZETable leaves dataSet null. Picking a file sets MainCfgPath before
			// the retry; cancelling the dialog retries with the unchanged path.
			do
			{
				try
				{
					func =  AudCfgDataCenter.GlobalDataCenter.GetFunction(this.tableName);
				}
				catch(Exception e)
				{
					string caption = "The Zone Editor data table can not be loaded!";
					AudCfgStatusReporter.GlobalReporter.Report(caption);
					string messageText = string.Format("{0} \n Do you want to open another file?",e.Message);
					if(MessageBox.Show(messageText, caption, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
						break;
					OpenFileDialog dialog = new OpenFileDialog();
					if(dialog.ShowDialog() == DialogResult.OK)
					{
						string newPath = dialog.FileName;
						AudCfgPathManager.GlobalPathManager.MainCfgPath = newPath;
					}                    
				}
			}while(null == func);
			return func;
		}

		private void saveToDataCenter()
		{
			if(null != this.zoneDataTable)
			{
				if(this.zoneDataTable.TableModified)
				{
					if(null != dataSet)
					{
						StringBuilder xmlString = new StringBuilder();
						StringWriter writer = new StringWriter(xmlString);
						// The serialized DataSet becomes a new AudCfgDataFunction stored under the
						// same name as the one it was loaded from.
						dataSet.WriteXml(writer);
						string str = xmlString.ToString();
						AudCfgDataFunction func = new AudCfgDataFunction(str);
						AudCfgDataCenter.GlobalDataCenter.SetFunction(this.tableName, func);

						zoneDataTable.SaveLabel();

						// Cleared only after the store and the label save have returned, so if
						// either throws the table stays marked modified.
						zoneDataTable.TableModified = false;
					}
				}
			}
		}

		private void createView()
		{
			if(null != dataSet)
			{
				// Tabs are built only on the first display; later calls reuse them.
				if (this.tabControl1.TabPages.Count == 0)
				{
					AudCfgProgressReporter.GlobalReporter.StartProgress("Creating zone editor table view...");
					string xpath = string.Format(
						"/function/table[@name=\"{0}\"]/view/@name",this.tableName);
					AudCfgDataFunction func = 
						AudCfgDataCenter.GlobalDataCenter.GetFunction("ZoneEditorView");
					string[] viewNames = func.GetValueArrayByXPath(xpath);
					foreach(string name in viewNames)
					{
						AudCfgZoneEditorView view = new AudCfgZoneEditorView(this, this.zoneDataTable, name);
						TabPage newPage = new TabPage(name);
						newPage.Controls.Add(view);
						view.Dock = DockStyle.Fill;
						this.tabControl1.TabPages.Add(newPage);
					}
					AudCfgProgressReporter.GlobalReporter.EndProgress("Creating zone editor table view completed.");
				}
			}
		}
		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}		
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.tabControl1});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(600, 500);
			this.panel1.TabIndex = 3;
			// 
			// tabControl1
			// 
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(600, 500);
			this.tabControl1.TabIndex = 0;
			// 
			// AudCfgZoneEditorPanel
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panel1});
			this.Name = "AudCfgZoneEditorPanel";
			this.Size = new System.Drawing.Size(600, 500);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public void Export()
		{
			// Pending cell edits are committed before exporting; Import does not do this.
			this.finishViewsEditing();
			zoneDataTable.Export();
		}

		public void Import()
		{
			zoneDataTable.Import();
		}

		public void SetDataReadStatus(bool readOnly)
		{
			foreach (TabPage page in this.tabControl1.TabPages)
			{
				foreach(Control control in page.Controls)
				{
					if (control is AudCfgZoneEditorView)
						((AudCfgZoneEditorView)control).SetDataGridReadStatus(readOnly);
				}
			}
		}
	}
}
