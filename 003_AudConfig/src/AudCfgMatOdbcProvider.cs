/*
 * Reads and writes the material tables behind the "AUD Material" ODBC data source through one
 * shared instance. GetOdbcProvider creates that instance on first use and opens it on every call,
 * and CloseOdbcProvider closes it. The read methods return material categories, a category tree
 * and catalog tables. The save methods run inside one transaction held in odbcTrans: every command
 * built meanwhile joins it, and it is reset to null when the save ends. Catalog saves go through
 * updateTable, which builds adapter commands from the table's schema.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Collections;
using System.Windows.Forms;

namespace AudConfig
{
	internal class AudCfgMatOdbcProvider: AudCfgOdbcWrapper
	{
		/// <summary>
		/// The protected constructor leaves creation of this one shared instance to
		/// GetOdbcProvider.
		/// </summary>
		private static AudCfgMatOdbcProvider odbcProvider;

		protected AudCfgMatOdbcProvider():base("DSN=AUD Material;")
		{
		}
		public static AudCfgMatOdbcProvider GetOdbcProvider()
		{
			try
			{
				if (odbcProvider==null)
				{
					odbcProvider = new AudCfgMatOdbcProvider();
				}

				odbcProvider.Open();
				
                return odbcProvider;
			}
			catch(Exception e)
			{
				// Only the message is kept; the original exception is not passed on as the inner
				// exception.
				throw new AudCfgException(e.Message, null);
			}
		}

		public static void CloseOdbcProvider()
		{
			if(odbcProvider!=null)
			{
				odbcProvider.Close();
			}
		}

		public string[] GetUdsMatCategories()
		{
			OdbcCommand command = odbcConn.CreateCommand();
			// ADO.NET rejects a command on a connection with a pending transaction unless the
			// command joins it, which is why each method repeats this check.
			if (odbcTrans!=null)
			{
				command.Transaction = odbcTrans;
			}
			// GROUP BY yields each distinct FIELD_3 value once, and the NULL group is skipped
			// below.
			command.CommandText = "SELECT FIELD_3 FROM UDSMAT GROUP BY FIELD_3;";
			OdbcDataReader reader = command.ExecuteReader();

			ArrayList categoryList = new ArrayList();
			while (reader.Read())
			{
				if (!reader.IsDBNull(0))
				{
					categoryList.Add(reader.GetString(0));
				}
			}
			reader.Close();

			return (string[])categoryList.ToArray(typeof(string));
		}

		public TreeNode GetMatCategoryTree()
		{
			TreeNode rootNode = new AudCfgMaterialCategoryTreeNode("Material", false);

			// When the category table does not exist yet, the tree is just the "Material" root.
			if (!IsTableExist("AUDMaterialCategory"))
			{
				return rootNode;
			}


			OdbcCommand command = odbcConn.CreateCommand();
			if (odbcTrans!=null)
			{
				command.Transaction = odbcTrans;
			}

			// Top-level categories are parents that never appear as a child. With rows (Metal,
			// Steel) and (Steel, Sheet), only Metal is returned.
			command.CommandText = "Select Parent From AudMaterialCategory Where Parent Not In (Select Child From AudMaterialCategory)";
			OdbcDataReader reader = command.ExecuteReader();
			ArrayList parentList = new ArrayList();
			string parent;
			while (reader.Read())
			{
				parent = reader.GetString(0);
				// A parent with several children comes back once per row, so repeats are dropped
				// here.
				if (!parentList.Contains(parent))
				{
					parentList.Add(parent);
				}
			}
			reader.Close();

			foreach (string p in parentList)
			{
				if (AudCfgStringHelper.IsValidString(p))
				{
					TreeNode node = new AudCfgMaterialCategoryTreeNode(p, false);
					rootNode.Nodes.Add(node);
				}
			}

			command.CommandText = "Select * From AudMaterialCategory";
			OdbcDataAdapter adapter = new OdbcDataAdapter(command);
			DataSet ds = new DataSet();
			adapter.Fill(ds);
			DataTable catTable = ds.Tables[0];
			// The columns are renamed by position, so the first must hold the parent and the
			// second the child, as createAUDMaterialCategoryTable defines them; the short names
			// are used by the filters in createChildNodes.
			catTable.Columns[0].ColumnName = "P";
			catTable.Columns[1].ColumnName = "C";
			
			foreach (TreeNode node in rootNode.Nodes)
			{
				createChildNodes(node, catTable);
			}
			
			return rootNode;
		}

		/// <summary>
		/// Attaches every row whose P equals the node's text as a child, then recurses into the new
		/// children. In the example above, Metal gets Steel, and then Steel gets Sheet.
		/// </summary>
		private void createChildNodes(TreeNode parentNode, DataTable matTable)
		{
			string parent = parentNode.Text;
			string filterString = "P='"+AudCfgStringHelper.GetEscapedFilterString(parent)+"'";
			// Select returns an array, so removing rows from the table inside the loop does not
			// disturb the iteration.
			DataRow[] rows = matTable.Select(filterString);
			foreach (DataRow row in rows)
			{
				TreeNode node = new AudCfgMaterialCategoryTreeNode(row["C"].ToString(), false);
				// A row with an empty child is still consumed, but no node is added for it.
				if (node.Text!="")
				{
					parentNode.Nodes.Add(node);
				}
				// Because used rows are removed, each row attaches at most once across all
				// branches.
				matTable.Rows.Remove(row);
			}

			foreach (TreeNode node in parentNode.Nodes)
			{
				createChildNodes(node, matTable);
			}
		}

		#region Save Material Category
		private void createAUDMaterialCategoryTable()
		{
			OdbcCommand command = odbcConn.CreateCommand();
			if (odbcTrans!=null)
			{
				command.Transaction = odbcTrans;
			}
			command.CommandText = "Create Table AUDMaterialCategory \r\n" +
				"(Parent VARCHAR(50),\r\nChild VARCHAR(50))";
			command.ExecuteNonQuery();
		}

		/// <summary>
		/// Writes one (parent, child) row for each child of node whose ContainUdsmatCategoryNode
		/// returns true for the list, then recurses into that child. Children that fail the test
		/// are skipped together with their whole subtree. Every child must be an
		/// AudCfgMaterialCategoryTreeNode, or the cast throws.
		/// </summary>
		private void insertMaterialCategoryNode(TreeNode node, ArrayList matCategotyList)
		{
			OdbcCommand command = odbcConn.CreateCommand();
			if (odbcTrans!=null)
			{
				command.Transaction = odbcTrans;
			}

			// ODBC binds the ? placeholders by position, so Parent must be added before Child; the
			// size of 50 matches the VARCHAR(50) columns.
			command.CommandText = "Insert Into AUDMaterialCategory Values(?, ?)";
			command.Parameters.Add("@Parent", OdbcType.VarChar, 50);
			command.Parameters.Add("@Child", OdbcType.VarChar, 50);
			foreach (TreeNode child in node.Nodes)
			{
				if(((AudCfgMaterialCategoryTreeNode)child).ContainUdsmatCategoryNode(matCategotyList))
				{
					command.Parameters["@Parent"].Value = node.Text;
					command.Parameters["@Child"].Value = child.Text;
					command.ExecuteNonQuery();

					insertMaterialCategoryNode(child, matCategotyList);
				}
			}
		}

		/// <summary>
		/// Replaces the whole stored tree. The root's own text is never written, so a top-level
		/// node is stored only as the Parent of the children written under it.
		/// </summary>
		public void SaveAUDMaterialCategoryTable(TreeNode rootNode, ArrayList matCategotyList)
		{
			odbcTrans = odbcConn.BeginTransaction();

			try
			{
				if (!IsTableExist("AUDMaterialCategory"))
				{
					createAUDMaterialCategoryTable();
				}
				else
				{
					OdbcCommand command = odbcConn.CreateCommand();
					if (odbcTrans!=null)
					{
						command.Transaction = odbcTrans;
					}

					// The rows are deleted rather than the table dropped, inside the same
					// transaction, so a failed insert rolls back to the previous tree.
					command.CommandText = "Delete From AUDMaterialCategory";
					command.ExecuteNonQuery();
				}
				
				foreach (TreeNode child in rootNode.Nodes)
				{
					insertMaterialCategoryNode(child, matCategotyList);
				}

				// Any exception rolls the transaction back.
				odbcTrans.Commit();
				odbcTrans = null;
			}
			catch (Exception e)
			{
				odbcTrans.Rollback();
				odbcTrans = null;
				throw new AudCfgException("Save Material Category Failed", e);
			}
			finally
			{
				// Clearing the field in finally means later reads build commands without attaching
				// a finished transaction.
				odbcTrans = null;
			}
		}
		#endregion Save Material Category

		#region Material Catalog

		public DataTable GetMatCatalogTable()
		{
			DataSet ds = new DataSet();

			OdbcCommand command = odbcConn.CreateCommand();
			if (odbcTrans!=null)
			{
				command.Transaction = odbcTrans;
			}

            string matCol =  "FIELD_1";

			// The outer join gives Type the assembly name when FIELD_1 matches an entry in
			// UDSAssemblies, and NULL otherwise.
			command.CommandText = "select UDSMAT.*, UDSAssemblies.Assembly as Type From UDSMAT left outer join UDSAssemblies On UDSMAT."+matCol+" = UDSAssemblies.Assembly";
            
			OdbcDataAdapter adapter = new OdbcDataAdapter(command);
			
			adapter.Fill(ds, "MatCatalog");
			DataTable dt = ds.Tables["MatCatalog"];
			// Detaching the table from this local DataSet lets the caller add it to another one,
			// since a table can belong to only one DataSet.
			ds.Tables.Remove("MatCatalog");

			foreach (DataRow row in dt.Rows)
			{
				// A row matched in UDSAssemblies becomes "Assembly"; a NULL from the outer join
				// becomes "Part".
				if (row["Type"].ToString()!="")
				{
					row["Type"] = "Assembly";
				}
				else
				{
					row["Type"] = "Part";
				}

			}
			// Accepting changes marks the rewritten rows unchanged, so a later save does not treat
			// the Type rewrite as an edit.
			dt.AcceptChanges();

			return dt;
		}

		public DataTable GetUdsAssemblyRelationTable()
		{
			DataSet ds = new DataSet();

			OdbcCommand command = odbcConn.CreateCommand();
			if (odbcTrans!=null)
			{
				command.Transaction = odbcTrans;
			}

			// Parent is aliased to P here, and updateUdsAssemblyRelationTable renames it back
			// before saving.
			command.CommandText = "Select Parent as P, Child, Quantity From UDSAssemblyRelation";

			OdbcDataAdapter adapter = new OdbcDataAdapter(command);

			adapter.Fill(ds, "AssemblyRelation");
			DataTable dt = ds.Tables["AssemblyRelation"];
			ds.Tables.Remove("AssemblyRelation");

			return dt;
		}

		/// <summary>
		/// Saves only the tables present in ds, all in one transaction, so any failure rolls back
		/// every table. MatCatalog is expected in the shape GetMatCatalogTable returns, and
		/// AssemblyRelation in the shape GetUdsAssemblyRelationTable returns.
		/// </summary>
		public void UpdateCatalogData(DataSet ds)
		{
			odbcTrans = odbcConn.BeginTransaction();

			try
			{
				if (ds.Tables.Contains("MatCatalog"))
				{
					DataTable dt = ds.Tables["MatCatalog"];
					updateUdsMatTable(dt);
					// Runs after the UDSMAT update in the same transaction and uses the Type
					// column to decide which catalog rows are assemblies.
					this.updateUdsAssembliesTable(dt);
				}
				if (ds.Tables.Contains("AssemblyRelation"))
				{
					this.updateUdsAssemblyRelationTable(ds.Tables["AssemblyRelation"]);
				}	
				odbcTrans.Commit();
			}
			catch (Exception e)
			{
				odbcTrans.Rollback();
				odbcTrans = null;
				throw new AudCfgException("Save Catalog Data Failed", e);
			}
			finally
			{
				odbcTrans = null;
			}

		}
	
		private void updateUdsMatTable(DataTable dtMatCatalog)
		{
            this.updateTable(dtMatCatalog, "UDSMAT");
        }

		private void updateUdsAssemblyRelationTable(DataTable dtAssemblyRelation)
		{
			// The adapter maps parameters to columns by name, so P has to be called Parent during
			// the update; the old name is restored afterwards for the caller.
			dtAssemblyRelation.Columns["P"].ColumnName = "Parent";
			this.updateTable(dtAssemblyRelation, "UDSAssemblyRelation");
			dtAssemblyRelation.Columns["Parent"].ColumnName = "P";
		}

		/// <summary>
		/// Makes UDSAssemblies hold exactly the FIELD_1 values of catalog rows typed "Assembly".
		/// Stored entries outside that set are marked deleted, missing ones are added, and then the
		/// differences are written.
		/// </summary>
		private void updateUdsAssembliesTable(DataTable dtMatCatalog)
		{
			OdbcCommand command = odbcConn.CreateCommand();
			if (odbcTrans!=null)
			{
				command.Transaction = odbcTrans;
			}
			command.CommandText = "Select * from UDSAssemblies";
			DataTable dtUdsAssemblies = new DataTable("UDSAssemblies");
			OdbcDataAdapter adapter = new OdbcDataAdapter();
			adapter.SelectCommand = command;
			adapter.Fill(dtUdsAssemblies);

			// Select skips rows already marked deleted, so deleted catalog rows do not count as
			// assemblies.
			DataRow[] assemblyRows = dtMatCatalog.Select("Type='Assembly'");

			DataTable assemblyTable = new DataTable("Temp");
			assemblyTable.Columns.Add("Assembly");
			DataRow newRow;
			foreach (DataRow assemblyRow in assemblyRows)
			{
				newRow = assemblyTable.NewRow();
				newRow["Assembly"] = assemblyRow["FIELD_1"].ToString();
				assemblyTable.Rows.Add(newRow);
			}
            
			foreach (DataRow row in dtUdsAssemblies.Rows)
			{
				string assembly = row["Assembly"].ToString();
				if (assemblyTable.Select("Assembly='"+AudCfgStringHelper.GetEscapedFilterString(assembly)+"'").Length==0)
				{
					// Delete only marks the row, so the iteration over Rows continues and the
					// adapter issues the DELETE later.
					row.Delete();
				}
			}
			foreach (DataRow row in assemblyTable.Rows)
			{
				string assembly = row["Assembly"].ToString();
				if (dtUdsAssemblies.Select("Assembly='"+AudCfgStringHelper.GetEscapedFilterString(assembly)+"'").Length==0)
				{				
					DataRow assemblyRow = dtUdsAssemblies.NewRow();
					assemblyRow["Assembly"] = row["Assembly"];
					dtUdsAssemblies.Rows.Add(assemblyRow);
				}
			}

			dtUdsAssemblies.GetChanges();
			this.updateTable(dtUdsAssemblies, "UDSAssemblies");
		}

		/// <summary>
		/// Builds update, insert and delete commands from the table's schema and lets an
		/// OdbcDataAdapter apply every pending change in dt. The column names in dt must match
		/// those of the database table.
		/// </summary>
		private void updateTable(DataTable dt, string tableName)
		{
            OdbcCommand tmpCommand = odbcConn.CreateCommand();
			if (odbcTrans!=null)
			{
				tmpCommand.Transaction = odbcTrans;
			}
			tmpCommand.CommandText = "Select * from "+tableName;

			OdbcParameter[] selectColParameters = this.getTableParameters(tableName);
			
			int whereParamCount = selectColParameters.Length;

			OdbcCommand UpdateCmd = odbcConn.CreateCommand();
			if (odbcTrans!=null)
			{
				UpdateCmd.Transaction = odbcTrans;
			}
			UpdateCmd.CommandText = "Update " + tableName + " Set " + AudCfgStringHelper.GetColumnSetString(dt.Columns, whereParamCount) + " Where " + AudCfgStringHelper.GetColumnConditionString(dt.Columns, whereParamCount);
			
			// Update parameters are added in two passes: first the current value of each schema
			// column, then its original value as @OLD_. ODBC binds by position, so this order has
			// to match the Set clause followed by the Where clause.
			for (int i=0; i<selectColParameters.Length; i++)
			{
				OdbcParameter param = selectColParameters[i];
				UpdateCmd.Parameters.Add(param.ParameterName, param.OdbcType, param.Size, param.SourceColumn);
			}

			for (int i=0; i<selectColParameters.Length; i++)
			{
				OdbcParameter param = selectColParameters[i];
				param = UpdateCmd.Parameters.Add("@OLD_"+param.SourceColumn, param.OdbcType, param.Size, param.SourceColumn);
				param.SourceVersion = DataRowVersion.Original;
			}


			OdbcCommand InsertCmd = odbcConn.CreateCommand();
			if (odbcTrans!=null)
			{
				InsertCmd.Transaction = odbcTrans;
			}
            // The insert names no columns, so values go in the table's own column order, which the
            // schema order must follow.
            InsertCmd.CommandText = "Insert Into " + tableName + " Values (" + AudCfgStringHelper.GetColumnValueString(whereParamCount) + ")";

			for (int i=0; i<selectColParameters.Length; i++)
			{
				OdbcParameter param = selectColParameters[i];
				InsertCmd.Parameters.Add(param.ParameterName, param.OdbcType, param.Size, param.SourceColumn);
			}


			OdbcCommand DeleteCmd = odbcConn.CreateCommand();
			if (odbcTrans!=null)
			{
				DeleteCmd.Transaction = odbcTrans;
			}
			DeleteCmd.CommandText = "Delete From " + tableName + " Where " + AudCfgStringHelper.GetColumnConditionString(dt.Columns, whereParamCount);

			for (int i=0; i<selectColParameters.Length; i++)
			{
				OdbcParameter param = selectColParameters[i];
				param = DeleteCmd.Parameters.Add("@OLD_"+param.SourceColumn, param.OdbcType, param.Size, param.SourceColumn);
				param.SourceVersion = DataRowVersion.Original;
			}

			OdbcDataAdapter dataAdapter = new OdbcDataAdapter();
			dataAdapter.SelectCommand = tmpCommand;
			dataAdapter.UpdateCommand = UpdateCmd;
			dataAdapter.InsertCommand = InsertCmd;
			dataAdapter.DeleteCommand = DeleteCmd;
			try
			{
				// Update sends each added, modified or deleted row through the matching command.
				// Because the Where clause checks original values, a row changed elsewhere since
				// it was read affects no row.
				dataAdapter.Update(dt);
			}
			catch (DBConcurrencyException e)
			{
				// A row that no longer matches its original values fails the whole save.
				throw new AudCfgException(tableName + ": " + e.Message, e);
			}
		}
        
		private OdbcParameter[] getTableParameters(string tableName)
		{
			ArrayList paramList = new ArrayList();

			DataSet ds = new DataSet();
			string data = this.GetSchemaInfo(tableName);
			StringReader sr = new StringReader(data);

			ds.ReadXml(sr, XmlReadMode.InferSchema);
			DataTable dt = ds.Tables[0];

			foreach (DataRow row in dt.Rows)
			{
				string colName = row["ColumnName"].ToString();
				OdbcType odbcType = getOdbcType(row["DataType"].ToString());
				string maxLength = row["Maxlen"].ToString();
				int length;
				if (maxLength=="")
				{
					// An empty Maxlen falls back to a size of 4.
					length = 4;
				}
				else
				{
					length = Convert.ToInt32(maxLength);
				}

				paramList.Add(new OdbcParameter("@"+colName, odbcType, length, colName));
			}

			return (OdbcParameter[])paramList.ToArray(typeof(OdbcParameter));
		}

		/// <summary>
		/// "Number" maps to Double and "Date" to Date; "Text" and any other name map to Text.
		/// </summary>
		private OdbcType getOdbcType(string strType)
		{
			if (strType.Equals("Text"))
			{
				return OdbcType.Text;
			}
			else if (strType.Equals("Date"))
			{
				return OdbcType.Date;
			}
			else if (strType.Equals("Number"))
			{
				return OdbcType.Double;
			}
			else
			{
				return OdbcType.Text;
			}
		}
        #endregion //Material Catalog

		
	}
}
