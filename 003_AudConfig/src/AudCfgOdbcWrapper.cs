/*
 * Wraps an ODBC connection for subclasses. Open connects, and when the driver reports SQLState
 * 42000 it asks for a user name and password and retries with them appended to the base connection
 * string. Commands made here join the current transaction when one is set. GetSchemaInfo turns a
 * table's column schema into a function XML fragment, mapping each column type to Boolean, Number,
 * Date or Text.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// AudCfgOdbcWrapper is used to wrap odbc connection and login support.
	/// </summary>
	public class AudCfgOdbcWrapper
	{
		protected OdbcConnection odbcConn;
		protected OdbcTransaction odbcTrans;

		private string connectionString;

		protected AudCfgOdbcWrapper(string connString)
		{
			odbcConn = new OdbcConnection();
			connectionString = connString;
			odbcConn.ConnectionString = connectionString;
			// An open attempt gives up after 20 seconds.
			odbcConn.ConnectionTimeout = 20;
		}

		/// <summary>
		/// Does nothing unless the connection is Closed. If the login dialog is cancelled, it
		/// returns with the connection still closed and throws nothing.
		/// </summary>
		protected void Open(){
			bool succ = false;
			try{
				if(odbcConn.State == ConnectionState.Closed){
					odbcConn.Open();
				}
			}catch(OdbcException odbcException){
				if(odbcException.Errors[0].SQLState.Equals("42000")){
					AudCfgLoginDialog loginDlg = new AudCfgLoginDialog();
					DialogResult result = loginDlg.ShowDialog();
					if(result == DialogResult.OK){
						// Built from the saved base string, so repeated prompts replace the
						// credentials rather than pile them up. The base must end in ";", as with
						// "DSN=x;" giving "DSN=x;UID=u;PWD=p".
						odbcConn.ConnectionString = String.Format("{0}" + 
							"UID={1};" + 
							"PWD={2}", connectionString, 
							loginDlg.usernameTextBox.Text, 
							loginDlg.passwordTextBox.Text);
						
						succ = true;
					}
					loginDlg.Dispose();
				}else{
					string errStr = String.Format("Open database error, "
						+ "please check whether the database \"{0}\" exists." 
						+ "\n{1}", odbcConn.ConnectionString,
						odbcException.Message);
					throw new AudCfgException(errStr, null);
				}
			}

			// The retry runs outside the catch block and goes through the same prompt again if the
			// new credentials are also refused.
			if(succ){
				Open();
			}
		}

		public void Close(){
			if(odbcConn != null){
				odbcConn.Close();
			}
		}

		/// <summary>
		/// A table counts as present unless running a SELECT on it throws OdbcException, so any
		/// failure of that query reads as a missing table.
		/// </summary>
		public bool IsTableExist(string tableName){
			bool isExist = true;
			
			OdbcCommand command = odbcConn.CreateCommand();
			if(odbcTrans != null){
				command.Transaction = odbcTrans;
			}

			command.CommandText = "SELECT * FROM " + tableName + ";";
			try{
				command.ExecuteNonQuery();
			}catch(OdbcException){
				isExist = false;
			}

			return isExist;
		}

		/// <summary>
		/// Matches the .NET type name without regard to case. For example, "System.Int32" gives
		/// "Number", while "System.Decimal" or "System.String" give "Text".
		/// </summary>
		private string getOdbcDbTypeName(string odbcDbType)
		{
			odbcDbType = odbcDbType.ToLower();
			if(odbcDbType.CompareTo("system.boolean") == 0)
			{
				return "Boolean";
			}
			else if(odbcDbType.CompareTo("system.int16") == 0 ||
				odbcDbType.CompareTo("system.int32") == 0 ||
				odbcDbType.CompareTo("system.int64") == 0)
			{
				return "Number";
			}
			else if(odbcDbType.CompareTo("system.datetime") == 0)
			{
				return "Date";
			}
			return "Text";
		}

		public string GetSchemaInfo(string tableName){
			try{
				OdbcCommand odbcCmd = odbcConn.CreateCommand();
				if(odbcTrans != null){
					odbcCmd.Transaction = odbcTrans;
				}
				odbcCmd.CommandText = "Select * From " + tableName;

				//Construct the function node
				OdbcDataReader odbcReader = odbcCmd.ExecuteReader();
				
				DataTable tableSchema = odbcReader.GetSchemaTable();

				// Sorts the schema rows by ColumnOrdinal so the fragment lists the columns in
				// table order.
				DataRow[] rows = tableSchema.Select("", "ColumnOrdinal ASC");

				XmlDocument document = new XmlDocument();

				XmlNode funcElement = document.CreateElement("function");
				XmlAttribute funcAttrName = document.CreateAttribute("name");
				funcAttrName.Value = tableName;

				document.AppendChild(funcElement);
				foreach(DataRow schemaRow in rows)
				{
					//Add rowchange element to function node
					funcElement.AppendChild(document.CreateTextNode("\r\n\t"));
					XmlNode tableElement = document.CreateElement("table");
					funcElement.AppendChild(tableElement);
						
					string[] names = new string[] {
							"ColumnName", "DataType", "Maxlen", "Editable"
													  };
					string[] tableValues = new string[]{
								schemaRow["ColumnName"].ToString(),
								getOdbcDbTypeName(schemaRow["DataType"].ToString()),
							"",
							""
													   };

					// Maxlen is NumericPrecision for Number, ColumnSize for Text, and empty for
					// Boolean and Date. Editable is the inverse of IsReadOnly.
					if(tableValues[1] == "Number")
					{
						tableValues[2] = schemaRow["NumericPrecision"].ToString();
					}
					else if(tableValues[1] == "Text")
					{
						tableValues[2] = schemaRow["ColumnSize"].ToString();
					}
					else
					{
						tableValues[2] = "";
					}
						
					if(schemaRow["IsReadOnly"].ToString().ToLower().Equals("true"))
					{
						tableValues[3] = "false";
					}
					else
					{
						tableValues[3] = "true";
					}

					//set table node			 
					for(int i=0 ; i<4 ; i++)
					{
						XmlNode nameNode = document.CreateElement(names[i]);
						XmlNode valueNode = 
							document.CreateTextNode(tableValues[i]);
						tableElement.AppendChild(nameNode);
						nameNode.AppendChild(valueNode);
					}
				}
				odbcReader.Close();
				return funcElement.OuterXml;
			}
			catch(OdbcException odbcException){
				throw new AudCfgException("Load Field Error", odbcException);
			}catch(Exception exception){
				throw new AudCfgException("Load Field Error", exception);
			}
		}
	}
}
