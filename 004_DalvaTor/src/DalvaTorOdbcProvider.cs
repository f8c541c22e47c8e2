/*
 * Creates and updates three tables, SHEET, STATUSNOTES and EV_WORK_ORDER, over one shared ODBC
 * connection. The EV_WORK_ORDER columns come from a field definition XML document. UpdateDatabase
 * begins a transaction stored in odbcTrans, and every command built here joins it while it is set;
 * it is committed or rolled back and then cleared before UpdateDatabase returns. Missing or
 * surplus columns are settled by asking the user through message boxes, and failures are rethrown
 * as AudCfgException.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;

namespace DalvaTor 
{
	/// <summary>
	/// Summary description for DalvaTorOdbcProvider.
	/// </summary>
	public class DalvaTorOdbcProvider : AudConfig.AudCfgOdbcWrapper
	{
		#region constructor
		/// <summary>
		/// Private, so instances come only from GetOdbcProvider and always use the same DSN.
		/// </summary>
		private DalvaTorOdbcProvider():base("DSN=AUD System;")
		{
		}
		#endregion

		#region OdbcProvider
		private static DalvaTorOdbcProvider odbcProvider;
		/// <summary>
		/// Creates the one shared instance on the first call and calls Open on every call. Any
		/// failure, in construction or in Open, is rethrown wrapped as an open-database error.
		/// </summary>
		public static DalvaTorOdbcProvider GetOdbcProvider()
		{
			try
			{
				if(odbcProvider == null)
				{
					odbcProvider = new DalvaTorOdbcProvider();
				}
				odbcProvider.Open();
				return odbcProvider;
			}
			catch(Exception ex)
			{
				throw new AudConfig.AudCfgException("Open Database Error",ex);
			}
		}

		/// <summary>
		/// Closes the connection but keeps the instance, so a later GetOdbcProvider calls Open on
		/// the same object.
		/// </summary>
		public static void CloseOdbcProvider()
		{
			if(odbcProvider != null)
			{
				odbcProvider.Close();
			}
		}
		#endregion

		#region SheetTable

		private string createSheetSql()
		{
			return "Create Table SHEET \r\n"
				+ "(SHEETINDEX Int,\r\n"
				+ "CREATIONDATE VARCHAR(12),\r\n"
				+ "DESCRIPTION VARCHAR(255),\r\n"
				+ "PARENT Int,\r\n"
				+ "WOFID Int);";
		}

		private void createSheetTable()
		{
			try
			{
				OdbcCommand cmd = odbcConn.CreateCommand();
				// Enlists in the transaction begun by UpdateDatabase when one is active; the same
				// check comes before every command in this class.
				if(odbcTrans != null)
				{
					cmd.Transaction = odbcTrans;
				}
				cmd.CommandText = createSheetSql();
				cmd.ExecuteNonQuery();
			}
			catch(OdbcException ex)
			{
				throw new AudConfig.AudCfgException("Create SHEET Table Error",ex);
			}
		}
		#endregion

		#region StatusNotesTable
		private string createStatusNotesSql()
		{
			return "Create Table STATUSNOTES \r\n"
				+ "(NOTEINDEX Int,\r\n"
				+ "DESCRIPTION VARCHAR(50),\r\n"
				+ "CREATIONDATE Date,\r\n"
				+ "STATUSDATE Date,\r\n"
				+ "WOFID int);";
		}
		private void createStatusNotesTable()
		{
			try
			{
				OdbcCommand cmd = odbcConn.CreateCommand();
				if(odbcTrans != null)
				{
					cmd.Transaction = odbcTrans;
				}
				cmd.CommandText = createStatusNotesSql();
				cmd.ExecuteNonQuery();
			}
			catch(OdbcException ex)
			{
				throw new AudConfig.AudCfgException("Create STATUSNOTES Table Error",ex);
			}
		}

		#endregion

		#region EvWorkOrderTable
		/// <summary>
		/// Only SHEET and STATUSNOTES are recognised, case-insensitively; any other name creates
		/// nothing and raises no error.
		/// </summary>
		private void createTable(string tableName)
		{
			try
			{
				if(tableName.ToLower().Equals("sheet"))
				{
					createSheetTable();
				}
				else if(tableName.ToLower().Equals("statusnotes"))
				{
					createStatusNotesTable();
				}
			}
			catch(AudConfig.AudCfgException cfgex)
			{
				throw cfgex;
			}
		}

		/// <summary>
		/// Starts with the four fixed columns and appends one column per row of the first table in
		/// the field XML, read against the given schema. For example, rows (A, number) and (B,
		/// boolean) end the statement with ",\r\nA INT,\r\nB BIT);".
		/// </summary>
		private string createEvWorkOrderSql(string fieldsSchema,string fieldsXml)
		{
			string sql = "Create Table EV_WORK_ORDER \r\n"
				+ "(FEAT_NUM int Primary Key,\r\n"
				+ "SELECTEDSHEET int,\r\n"
				+ "ACTIVESHEET int,\r\n"
				+ "BASESHEET int";

			DataSet ds = new DataSet();
			System.IO.StringReader rdrSchema = new System.IO.StringReader(fieldsSchema);
			System.IO.StringReader rdrXml = new System.IO.StringReader(fieldsXml);
			ds.ReadXmlSchema(rdrSchema);
			ds.ReadXml(rdrXml,XmlReadMode.InferSchema);
			if(ds.Tables.Count > 0)
			{
				DataTable dtEWO = ds.Tables[0];
				
				foreach(DataRow row in dtEWO.Rows)
				{
					string fieldSyntax = getFieldSyntax(row);
					sql += ",\r\n" + fieldSyntax;
				}
			}
			sql += ");";
			return sql;
		}

		private void createEvWorkOrderTable(string fieldsSchema,string fieldsXml)
		{
			try
			{
				OdbcCommand cmd = odbcConn.CreateCommand();
				if(odbcTrans != null)
				{
					cmd.Transaction = odbcTrans;
				}
				cmd.CommandText = createEvWorkOrderSql(fieldsSchema,fieldsXml);
				cmd.ExecuteNonQuery();
			}
			catch(AudConfig.AudCfgException cfgex)
			{
				throw cfgex;
			}
			catch(Exception ex)
			{
				throw new AudConfig.AudCfgException("Create EV_WORK_ORDER Error",ex);
			}
		}

		#endregion

		#region database create/update

		/// <summary>
		/// Returns the three CREATE statements as one script separated by blank lines, without
		/// executing anything.
		/// </summary>
		public string CreateSql(string fieldsSchema,string fieldsXml)
		{
			string sql = createSheetSql();
			sql = sql + "\r\n\r\n" + createStatusNotesSql();
			sql = sql + "\r\n\r\n" + createEvWorkOrderSql(fieldsSchema,fieldsXml);
			return sql;
		}

		/// <summary>
		/// Builds a filter such as "1 = 2 OR ColumnName = 'A' OR ColumnName = 'B'" over the table's
		/// schema rows, and reports true only when the match count equals the number of names. An
		/// empty array gives zero matches and so true. A repeated name matches only once, so it
		/// gives false.
		/// </summary>
		private bool isRequiredFieldsExist(string tableName,string[] fields)
		{
			try
			{
				string filter = "1 = 2";
				foreach(string fld in fields)
				{
					filter = filter + " OR ColumnName = '" + fld + "'";
				}
				string schema = this.GetSchemaInfo(tableName);
				DataSet ds = new DataSet();
				System.IO.StringReader rdrSchema = new System.IO.StringReader(schema);
				ds.ReadXml(rdrSchema,XmlReadMode.InferSchema);

				DataTable dt = ds.Tables[0];
				DataView dv = new DataView(dt);
				dv.RowFilter = filter;
				if(dv.Count == fields.Length)
					return true;

				return false;
			}
			catch(AudConfig.AudCfgException cfgex)
			{
				throw cfgex;
			}
		}

		/// <summary>
		/// Compares the connection's DataSource, upper-cased, against ACCESS.
		/// </summary>
		private bool dataSourceIsAccess()
		{
			bool b = false;
			if(odbcConn.DataSource.ToUpper() == "ACCESS")
				b = true;
			return b;
		}

		/// <summary>
		/// Maps a field row to a column definition that starts with its id. Boolean becomes BIT,
		/// number becomes INT, text without a usable maxlen becomes TEXT, and any other type passes
		/// through upper-cased. For example, id NAME, text, maxlen 300 gives "NAME MEMO" on Access
		/// and "NAME VARCHAR(300)" elsewhere.
		/// </summary>
		private string getFieldSyntax(DataRow row)
		{
			string fieldSyntax = "";	// If the type is string, need the maximum length to specify the exact size.
			fieldSyntax = fieldSyntax + row["id"].ToString() + " ";

			string currFld = row["type"].ToString().ToUpper();
			if(currFld.Equals("BOOLEAN"))
			{
				fieldSyntax = fieldSyntax + "BIT";
			}
			else if(currFld.Equals("TEXT"))
			{
				if(!row.Table.Columns.Contains("maxlen") || !AudConfig.AudCfgStringHelper.IsValidString(row["maxlen"].ToString()))
				{
					fieldSyntax = fieldSyntax + "TEXT";
				}
				else
				{
					// MEMO is used only on Access and only above 255; other sources keep VARCHAR
					// at any length.
					if( this.dataSourceIsAccess() && Convert.ToInt32(row["maxlen"].ToString()) > 255 )
					{
						fieldSyntax = fieldSyntax + "MEMO";
					}
					else
					{
						fieldSyntax = fieldSyntax + "VARCHAR(" + row["maxlen"].ToString() + ")";
					}
				}	
			}
			else if(currFld.Equals("NUMBER"))
			{
				fieldSyntax = fieldSyntax + "INT";
			}
			else
			{
				fieldSyntax = fieldSyntax + currFld;
			}

			return fieldSyntax;
		}

		/// <summary>
		/// An existing table is checked for the named columns. If any are missing, the user chooses
		/// between dropping and recreating it, which loses its rows, or an error. A table that does
		/// not exist is simply created.
		/// </summary>
		public void PrepareTable(string tableName,string[] fields)
		{
			if(this.IsTableExist(tableName))
			{
				try
				{
					if(!this.isRequiredFieldsExist(tableName,fields))
					{
						DialogResult result = MessageBox.Show("Missing required filed in the '" + tableName + "' table.\nTable must be recreated and all the datas will lose.\nWould you like to recreate this table?","Update Database",MessageBoxButtons.YesNo,MessageBoxIcon.Question);
						if(result == DialogResult.Yes)
						{
							OdbcCommand cmd = odbcConn.CreateCommand();
							if(odbcTrans != null)
							{
								cmd.Transaction = odbcTrans;
							}
							cmd.CommandText = "Drop Table " + tableName;
							cmd.ExecuteNonQuery();
							createTable(tableName);
						}
						else
						{
							Exception ex = new Exception("Missing required filed in the '" + tableName + "' table.");
							throw new AudConfig.AudCfgException("Update Database",ex);
						}
					}
				}
				catch(AudConfig.AudCfgException cfgex)
				{
					throw cfgex;
				}
				catch(OdbcException ex)
				{
					throw new AudConfig.AudCfgException("Update Database",ex);
				}
			}
			else
			{
				try
				{
					createTable(tableName);
				}
				catch(AudConfig.AudCfgException ex)
				{
					throw ex;
				}
			}
		}

		/// <summary>
		/// Selects the schema rows whose ColumnName is not in neededColumns and lists them in the
		/// prompt as "&lt;A, B, C&gt;", breaking the line after every fifth name. Yes drops each
		/// listed column and No keeps them; both return true. Cancel returns false, so
		/// UpdateDatabase rolls back. With nothing extra, it returns true without asking.
		/// </summary>
		private bool removeAdditionalColumns(DataTable dtSchema,ArrayList neededColumns)
		{
			try
			{
				ArrayList deletedColumns = new ArrayList();
				string tip = "<";
				string filter = " NOT (1 = 2 ";
				foreach(string col in neededColumns)
				{
					filter = filter + " OR Columnname = '" + col + "'";
				}
				filter += ")";
				DataRow[] rows = dtSchema.Select(filter);
				if(rows.Length > 0)
				{
					for(int i=0; i<rows.Length; i++)
					{
						tip += rows[i]["ColumnName"].ToString();
						deletedColumns.Add(rows[i]["ColumnName"].ToString());
						if(i != rows.Length - 1)
						{
							tip += ", ";
							if(i%5 == 4)
							{
								tip += "\n";
							}
						}
						else
						{
							tip += ">";
						}
					}

					DialogResult result = MessageBox.Show("There are additional existing fields in your EV_WORK_ORDER table:\n" + tip + "\nWould you like to remove them from the table?","Removing Columns",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
					if(result == DialogResult.Yes)
					{
						OdbcCommand cmd = odbcConn.CreateCommand();
						if(odbcTrans != null)
						{
							cmd.Transaction = odbcTrans;
						}
						foreach(string colname in deletedColumns)
						{
							cmd.CommandText = "ALTER TABLE EV_WORK_ORDER DROP " + colname;
							cmd.ExecuteNonQuery();
						}
					}
					else if(result == DialogResult.No)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				return true;
			}
			catch(OdbcException ex)
			{
				throw new AudConfig.AudCfgException("Alter Table Error",ex);
			}
		}

		/// <summary>
		/// Brings an existing EV_WORK_ORDER in line with the field XML. It adds the fixed columns
		/// if absent, adds each new field, re-types each existing field with ALTER, and then offers
		/// to drop leftover columns. A missing table is created instead. The result is false only
		/// when the user cancels the column removal.
		/// </summary>
		public bool UpdateEvWorkOrderTable(string fieldsXmlSchema,string fieldsXml)
		{
			try
			{
				if(IsTableExist("EV_WORK_ORDER"))
				{
					OdbcCommand cmd = odbcConn.CreateCommand();
					if(odbcTrans != null)
					{
						cmd.Transaction = odbcTrans;
					}
					try
					{
						string schema = this.GetSchemaInfo("EV_WORK_ORDER");
						DataSet ds = new DataSet();
						System.IO.StringReader rdrSchema = new System.IO.StringReader(schema);
						ds.ReadXml(rdrSchema,XmlReadMode.InferSchema);

						// This schema snapshot is taken once, before any ALTER, and the one view
						// is re-filtered for each lookup. Columns added below are therefore not
						// seen by it.
						DataTable dt = ds.Tables[0];
						DataView dv = new DataView(dt);
						dv.RowFilter = "ColumnName = 'FEAT_NUM'";
						if(dv.Count == 0)
						{
							cmd.CommandText = "ALTER TABLE EV_WORK_ORDER " 
								+ " ADD FEAT_NUM INT Primary Key ";
							cmd.ExecuteNonQuery();
						}
						string[] fields = {"SELECTEDSHEET","ACTIVESHEET","BASESHEET"};
						foreach(string fld in fields)
						{
							dv.RowFilter = "ColumnName = '" + fld + "'";
							if(dv.Count == 0)
							{
								cmd.CommandText = "ALTER TABLE EV_WORK_ORDER " 
									+ " ADD " + fld + " Int";
								cmd.ExecuteNonQuery();
							}
						}

						ArrayList neededColumns = new ArrayList();	//all the needed field names.
						neededColumns.Add("FEAT_NUM");
						neededColumns.Add("SELECTEDSHEET");
						neededColumns.Add("ACTIVESHEET");
						neededColumns.Add("BASESHEET");

						DataSet dsFields = new DataSet();
						System.IO.StringReader rdrFieldsXml = new System.IO.StringReader(fieldsXml);
						dsFields.ReadXml(rdrFieldsXml,XmlReadMode.InferSchema);
						if(dsFields.Tables.Count > 0)
						{
							DataTable dtEWO = dsFields.Tables[0];
							foreach(DataRow row in dtEWO.Rows)
							{
								dv.RowFilter = "Columnname = '" + row["id"].ToString() + "'";
								if(dv.Count == 0)
								{
									string fieldSyntax = getFieldSyntax(row);
									cmd.CommandText = "ALTER TABLE EV_WORK_ORDER " 
										+ "Add " + fieldSyntax;
									cmd.ExecuteNonQuery();
								}
								else
								{
									string fieldSyntax = getFieldSyntax(row);
									cmd.CommandText = "ALTER TABLE EV_WORK_ORDER " 
										+ "ALTER " + fieldSyntax;
									cmd.ExecuteNonQuery();
								}
								neededColumns.Add(row["id"].ToString());
							}
						}

						return this.removeAdditionalColumns(dt,neededColumns);
					}
					catch(Exception ex)
					{
						string tip;
						if(ex.InnerException != null)
						{
							tip = ex.InnerException.Message;
						}
						else
						{
							tip = ex.Message;
						}
						DialogResult result = MessageBox.Show(tip + "\nAlter Table 'EV_WORK_ORDER' Failed.\nWould you like to recreate this table? It will lose all the datas in this table."
							,"Alter Table Error"
							,MessageBoxButtons.YesNo
							,MessageBoxIcon.Question);
						if(result == DialogResult.Yes)
						{
							cmd.CommandText = "Drop Table EV_WORK_ORDER";
							cmd.ExecuteNonQuery();
							this.createEvWorkOrderTable(fieldsXmlSchema,fieldsXml);
							return true;
						}
						else
						{
							Exception exAlter = new Exception("Alter Table 'EV_WORK_ORDER' Failed.");
							throw new AudConfig.AudCfgException("Alter Table Error",exAlter);
						}
					}
					
				}
				else
				{
					this.createEvWorkOrderTable(fieldsXmlSchema,fieldsXml);
					return true;
				}
			}
			catch(AudConfig.AudCfgException cfgex)
			{
				throw cfgex;
			}
			catch(OdbcException odbcEx)
			{
				throw new AudConfig.AudCfgException("Alter Table 'EV_WORK_ORDER' Failed.",odbcEx);
			}
		}

		/// <summary>
		/// Runs the three table updates in order inside one read-committed transaction kept in
		/// odbcTrans. It commits only when the EV_WORK_ORDER update returns true. A false result
		/// rolls back and returns false; an exception rolls back and is rethrown. odbcTrans is
		/// cleared in every path, so later commands run without a transaction.
		/// </summary>
		public bool UpdateDatabase(string fieldsXmlSchema,string fieldsXml)
		{
			odbcTrans = odbcConn.BeginTransaction(IsolationLevel.ReadCommitted);
			try
			{
				string[] fields;

				//SHEET Table
				fields = new string[]{"SHEETINDEX","CREATIONDATE","DESCRIPTION","PARENT","WOFID"};
				PrepareTable("SHEET",fields);

				//STATUSNOTES Table
				fields = new string[]{"NOTEINDEX","DESCRIPTION","CREATIONDATE","STATUSDATE","WOFID"};
				PrepareTable("STATUSNOTES",fields);

				//EV_WORK_ORDER Table
				if(UpdateEvWorkOrderTable(fieldsXmlSchema,fieldsXml))
				{
					odbcTrans.Commit();
					odbcTrans = null;
					return true;
				}
				else
				{
					odbcTrans.Rollback();
					odbcTrans = null;
					return false;
				}
			}
			catch
			{
				odbcTrans.Rollback();
				odbcTrans = null;
				throw;
			}
		}
		#endregion
	}
}
