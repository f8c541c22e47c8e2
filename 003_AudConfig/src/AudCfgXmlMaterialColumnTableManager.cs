/*
 * Keeps a DataTable of material column settings in step with the column collection of an
 * AudCfgXmlMaterialDataManager. Load fills one row per column with the row-change handler
 * detached. After that, adding, editing or deleting a row runs dataTable_RowChanged or
 * dataTable_RowDeleted, which validate the row, correct it and copy it into the matching column
 * object. Whenever the code writes a correction back into a row, it detaches RowChanged around the
 * write so the correction does not re-enter the handler. Rules kept include case-insensitive
 * unique names, a text first column, a number type for the quantity column, one graphic column and
 * a numeric length.
 */
namespace AudConfig
{
	using System;
	using System.Data;
	using System.Collections;


	internal class AudCfgXmlMaterialColumnTableManager
	{
		private AudCfgXmlMaterialDataManager dataMan;
		private DataTable dataTable;
		private AudCfgXmlMaterialPanel materialPanel=null;

		/// <summary>
		/// Handlers are attached here, so rows added through Table even before Load go through
		/// addColumnTableRow.
		/// </summary>
		public AudCfgXmlMaterialColumnTableManager(AudCfgXmlMaterialDataManager dataManager)
		{
			dataMan=dataManager;
			dataTable=createColumnTable();
			dataTable.RowChanged+=new DataRowChangeEventHandler(dataTable_RowChanged);
			dataTable.RowDeleted+=new DataRowChangeEventHandler(dataTable_RowDeleted);
		}

	
		public AudCfgXmlMaterialPanel MaterialPanel
		{
			set
			{
				materialPanel=value;
			}
		}

		public DataTable Table
		{
			get
			{
				return dataTable;
			}
		}

		#region Data loading and saving

		public void Load()
		{
			if(dataMan!=null)
			{
				// Detaching stops the rebuilt rows from reaching addColumnTableRow, which would
				// add each column to the collection a second time.
				dataTable.RowChanged-=new DataRowChangeEventHandler(dataTable_RowChanged);
				dataTable.Rows.Clear();
				foreach(AudCfgXmlMaterialColumn column in dataMan.Columns)
				{
					DataRow row=createDataRow(column);
					dataTable.Rows.Add(row);
				}
				// AcceptChanges makes the loaded values the Original version. changeColumnTableRow
				// reverts to that version when it rejects a duplicate name or a bad length.
				dataTable.AcceptChanges();
				dataTable.RowChanged+=new DataRowChangeEventHandler(dataTable_RowChanged);
			}
		}

		#endregion

		#region Help routes

		/// <summary>
		/// Names are compared lower-cased, so "Qty" and "qty" clash. excludeRow is the row under
		/// validation, so it never matches itself.
		/// </summary>
		private bool existSameColumnName(string name,DataRow excludeRow)
		{
			name=name.ToLower();
			foreach(DataRow row in dataTable.Rows)
			{
				if(!object.ReferenceEquals(row,excludeRow))
				{
					if(row["name"].ToString().ToLower().Equals(name))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Reports the message, then writes the type's display string while RowChanged is detached.
		/// </summary>
		private void changeRowType(DataRow row,AudCfgXmlMaterialColumn.ColumnType type,string message)
		{
		
			AudCfgStatusReporter.GlobalReporter.Report(message);
			dataTable.RowChanged-=new DataRowChangeEventHandler(dataTable_RowChanged);
			row["type"]=getDisplayType(type);
			dataTable.RowChanged+=new DataRowChangeEventHandler(dataTable_RowChanged);
		}
	

		/// <summary>
		/// Runs for each edit of an existing row. The row's values are checked against the rules in
		/// turn, and the final name, type, placement, length and default are copied into the column
		/// with the same id.
		/// </summary>
		public void changeColumnTableRow(DataRow newRow)
		{
			
			string id=(string)newRow["id"];
			string name=(string)newRow["name"];
			if(this.existSameColumnName(name,newRow))
			{
				AudCfgStatusReporter.GlobalReporter.Report("There is a same column name exists.");
				name=newRow["name",DataRowVersion.Original].ToString();
				dataTable.RowChanged-=new DataRowChangeEventHandler(dataTable_RowChanged);

				newRow["name"]=name;
				dataTable.RowChanged+=new DataRowChangeEventHandler(dataTable_RowChanged);
			}

			string displayType=(string)newRow["type"];
			AudCfgXmlMaterialColumn.ColumnType type=GetColumnType(displayType);
			// The first-row rule is checked before the quantity rule. A first row that is also the
			// quantity column is therefore forced to text, not number. The quantity column is
			// matched by its name before the edit, so renaming it still triggers the rule.
			if(dataTable.Rows.Count>0&&object.ReferenceEquals(dataTable.Rows[0],newRow)&&(type!=AudCfgXmlMaterialColumn.ColumnType.Text))
			{
				type=AudCfgXmlMaterialColumn.ColumnType.Text;
				this.changeRowType(newRow,type,"The first column type should be text!");
			}
			else
			{
				string originName=newRow["name",DataRowVersion.Original].ToString();
				if(originName.Equals(dataMan.QuantityColumnName)&&type!=AudCfgXmlMaterialColumn.ColumnType.Number)
				{
					type=AudCfgXmlMaterialColumn.ColumnType.Number;
					this.changeRowType(newRow,type,"Quantity column type should be number!");
				}
			}
			// The count includes the edited row itself, so more than one means another row is
			// already graphic.
			if((type==AudCfgXmlMaterialColumn.ColumnType.Graphic)&&this.getNumGraphicColumn()>1)
			{
				type=AudCfgXmlMaterialColumn.ColumnType.Text;
				this.changeRowType(newRow,type,"There can be only one graphic type column!");
			}
			
			string storePlacement=(string)newRow["placement"];
			bool isInSubGrid=GetIsInSubGrid(storePlacement);
			// A non-numeric length typed by the user reverts to the Original version, as a duplicate
			// name does.
			int length;
			if(!int.TryParse((string)newRow["length"],out length))
			{
				AudCfgStatusReporter.GlobalReporter.Report("The column length should be a number.");
				// The Original length is a string written from column.Length at load or add, so it
				// converts back to an integer.
				length=Convert.ToInt32(newRow["length",DataRowVersion.Original]);
				dataTable.RowChanged-=new DataRowChangeEventHandler(dataTable_RowChanged);
				newRow["length"]=Convert.ToString(length);
				dataTable.RowChanged+=new DataRowChangeEventHandler(dataTable_RowChanged);
			}
			// If no column has this id, the collection is left unchanged, but the panel sync below
			// still runs.
			AudCfgXmlMaterialColumn column=dataMan.Columns[id];
			if(column!=null)
			{
				column.Name=name;
				column.Type=type;
				column.IsInSubGrid=isInSubGrid;
				column.Length=length;
				column.Default=(string)newRow["default"];	
			}
			if(materialPanel!=null)
			{
				materialPanel.SyncQuantityColumn();
			}
		}

		/// <summary>
		/// Runs when a row is added. A clashing name gets a number appended to the typed name,
		/// counting up from 1. If Size and Size1 exist, typing Size tries Size1 (taken) and then
		/// Size2 (free), so the row becomes Size2.
		/// </summary>
		public void addColumnTableRow(DataRow newRow)
		{
			AudCfgXmlMaterialColumn column=new AudCfgXmlMaterialColumn();
			if(!(newRow["name"] is System.DBNull))
			{
				string name=(string)newRow["name"];
				
				int id=1;
				string prefix=name;
				while(this.existSameColumnName(name,newRow))
				{
					name=string.Format("{0}{1}",prefix,id);
					++id;
				}
				if(name!=prefix)
				{
					dataTable.RowChanged-=new DataRowChangeEventHandler(dataTable_RowChanged);
					newRow["name"]=name;
					dataTable.RowChanged+=new DataRowChangeEventHandler(dataTable_RowChanged);
				}
				
				column.Name=name;
			}
			if(!(newRow["type"] is System.DBNull))
			{
				string displayType=(string)newRow["type"];
				AudCfgXmlMaterialColumn.ColumnType type=GetColumnType(displayType);
				// The new row is already counted, so more than one means another graphic column
				// exists.
				if((type==AudCfgXmlMaterialColumn.ColumnType.Graphic)&&this.getNumGraphicColumn()>1)
				{
					AudCfgStatusReporter.GlobalReporter.Report("There can be only one graphic type column!");
					type=AudCfgXmlMaterialColumn.ColumnType.Text;
				}
				column.Type=type;
			}
			if(!(newRow["placement"] is System.DBNull))
			{
				string storePlacement=(string)newRow["placement"];
				bool isInSubGrid=GetIsInSubGrid(storePlacement);
				column.IsInSubGrid=isInSubGrid;
			}
			if(!(newRow["length"] is System.DBNull))
			{
				// A non-numeric length keeps the column's own, which is written back below.
				int length;
				if(int.TryParse((string)newRow["length"],out length))
					column.Length=length;
			}
			column.Default=(string)newRow["default"];
			
		
			// The column is added first so its id exists. Every cell is then rewritten from the
			// column object, so the row shows normalised values, such as the column's own length
			// when the typed length was not a number.
			dataMan.Columns.Add(column);

			dataTable.RowChanged-=new DataRowChangeEventHandler(dataTable_RowChanged);
			newRow["id"]=column.Id;
			newRow["name"]=column.Name;
			newRow["type"]=getDisplayType(column.Type);
			newRow["placement"]=getDisplayPlacement(column.IsInSubGrid);
			newRow["length"]=Convert.ToString(column.Length);
			newRow["default"]=column.Default;
			dataTable.RowChanged+=new DataRowChangeEventHandler(dataTable_RowChanged);

			if(materialPanel!=null)
			{
				materialPanel.SyncQuantityColumn();
			}
		}

		/// <summary>
		/// Runs after a delete. Ids of columns with no matching row are gathered first and removed
		/// afterwards, so the collection is not changed while it is being enumerated. The first-row
		/// text rule is then applied again, to row 0 and to Columns[0] together.
		/// </summary>
		private void syncMaterialColumns()
		{
			ArrayList removedList=new ArrayList();
			foreach(AudCfgXmlMaterialColumn dataColumn in dataMan.Columns)
			{
				string id=dataColumn.Id;
				// The id is placed inside single quotes in a DataTable.Select filter expression.
				DataRow[] rows=dataTable.Select(string.Format("id='{0}'",id));
				if(rows.Length==0)
				{
					removedList.Add(id);
				}
			}
			foreach(string id in removedList)
			{
				dataMan.Columns.RemoveById(id);
			}
			if(dataTable.Rows.Count>0&&dataMan.Columns.Count>0)
			{
				DataRow row=dataTable.Rows[0];
				AudCfgXmlMaterialColumn.ColumnType type=GetColumnType(row["type"].ToString());
				
				if(type!=AudCfgXmlMaterialColumn.ColumnType.Text)
				{
					type=AudCfgXmlMaterialColumn.ColumnType.Text;
					this.changeRowType(row,type,"The first column type should be text!");
					dataMan.Columns[0].Type=type;
				}
			}
			if(materialPanel!=null)
			{
				materialPanel.SyncQuantityColumn();
			}
		}

		/// <summary>
		/// Counts the rows whose type is graphic; rows with a DBNull type are skipped.
		/// </summary>
		private int getNumGraphicColumn()
		{
			int rt=0;
			foreach(DataRow row in Table.Rows)
			{
				if(!(row["type"] is System.DBNull))
				{
					AudCfgXmlMaterialColumn.ColumnType type=
						GetColumnType((string)row["type"]);
					if(type==AudCfgXmlMaterialColumn.ColumnType.Graphic)
					{
						++rt;
					}
				}
			}
			return rt;
		}
		#endregion

		#region Help routes

		#region Main Table handling 
		
		/// <summary>
		/// Every column is non-null with a default, so a new grid row starts as type text,
		/// placement Yes, length 10 and an empty name and default.
		/// </summary>
		private DataTable createColumnTable()
		{
			DataTable table=new DataTable("Material_Column");
			
			DataColumn column=new DataColumn("id");
			column.AllowDBNull=false;
			column.DefaultValue="";
			table.Columns.Add(column);

			column=new DataColumn("name");
			column.AllowDBNull=false;
			column.DefaultValue="";
			table.Columns.Add(column);

			column=new DataColumn("type");
			column.AllowDBNull=false;
			column.DefaultValue="text";
			table.Columns.Add(column);

			column=new DataColumn("placement");
			column.AllowDBNull=false;
			column.DefaultValue="Yes";
			table.Columns.Add(column);

			column=new DataColumn("length");
			column.AllowDBNull=false;
			column.DefaultValue=10;
			table.Columns.Add(column);

			column=new DataColumn("default");
			column.AllowDBNull=false;
			column.DefaultValue="";
			table.Columns.Add(column);

            //add one more column in case the layout of DataGrid looks odd
            //when maximize the aud config UI, if there is only one column in the DataGrid the column is not wide enough to show.
            column=new DataColumn("ForLastColumnWiden");
            column.AllowDBNull=false;
            column.DefaultValue="";
            table.Columns.Add(column);

			return table;
		}

		private DataRow createDataRow(AudCfgXmlMaterialColumn column)
		{
			DataRow row=dataTable.NewRow();
			row["id"]=column.Id;
			row["name"]=column.Name;
			row["type"]=getDisplayType(column.Type);
			row["placement"]=getDisplayPlacement(column.IsInSubGrid);
			row["length"]=Convert.ToString(column.Length);
			row["default"]=column.Default;
			return row;
		}

		/// <summary>
		/// A type not listed here gives an empty string, which GetColumnType maps back to Text.
		/// </summary>
		private string getDisplayType(AudCfgXmlMaterialColumn.ColumnType type)
		{
			switch(type)
			{
				case AudCfgXmlMaterialColumn.ColumnType.Text:
				{
					return "text";
				}
				case AudCfgXmlMaterialColumn.ColumnType.Combo:
				{
					return "combo";
				}
				case AudCfgXmlMaterialColumn.ColumnType.Number:
				{
					return "number";
				}
				case AudCfgXmlMaterialColumn.ColumnType.Graphic:
				{
					return "graphic";
				}
			}
			return "";
		}

		private string getDisplayPlacement(bool isInSubGrid)
		{
			if(isInSubGrid)
			{
				return "Yes";
			}
			return "No";
		}

		

		/// <summary>
		/// Matching is case-sensitive, and any unrecognised string, such as "Text", maps to Text.
		/// </summary>
		public AudCfgXmlMaterialColumn.ColumnType GetColumnType(string displayType)
		{
			if("text".Equals(displayType))
			{
				return AudCfgXmlMaterialColumn.ColumnType.Text;
			}
			if("combo".Equals(displayType))
			{
				return AudCfgXmlMaterialColumn.ColumnType.Combo;
			}
			if("number".Equals(displayType))
			{
				return AudCfgXmlMaterialColumn.ColumnType.Number;
			}
			if("graphic".Equals(displayType))
			{
				return AudCfgXmlMaterialColumn.ColumnType.Graphic;
			}
			return AudCfgXmlMaterialColumn.ColumnType.Text;
		}
		/// <summary>
		/// Only the exact string "Yes" counts as in the sub-grid; anything else, including "yes",
		/// is false.
		/// </summary>
		public bool GetIsInSubGrid(string storePlacement)
		{
			if("Yes".Equals(storePlacement))
			{
				return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// After handling, AcceptChanges makes the current values the new Original, so the next
		/// rejected edit reverts to this state. AcceptChanges raises RowChanged with a Commit
		/// action, which neither case matches, so the handler does not recurse.
		/// </summary>
		private void dataTable_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
		{
			switch(e.Action)
			{
				case DataRowAction.Change:
				{
					this.changeColumnTableRow(e.Row);
					e.Row.AcceptChanges();
					break;
				}
				case DataRowAction.Add:
				{
					this.addColumnTableRow(e.Row);
					e.Row.AcceptChanges();
					break;
				}
			}
		}

		/// <summary>
		/// Accepting the delete removes the row from Rows, so syncMaterialColumns finds no row for
		/// that id and drops its column.
		/// </summary>
		private void dataTable_RowDeleted(object sender, System.Data.DataRowChangeEventArgs e)
		{
			e.Row.AcceptChanges();
			syncMaterialColumns();
		}
		#endregion

	}


}
