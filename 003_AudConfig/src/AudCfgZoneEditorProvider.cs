/*
 * Serves the zone editor tables of the main configuration file as XML strings kept in memory,
 * keyed by table name. Open reads each of the ten fixed table names through a wrapper created per
 * table and stores its XML. Gets and sets then work only on that in-memory table, and any name
 * outside it throws AudCfgException. Save writes every stored XML back through one wrapper, then
 * updates the file once. Close does nothing.
 */
namespace AudConfig
{
	using System.Collections;

	internal class AudCfgZoneEditorProvider:AudCfgDataProvider
	{
		private string audCfgPath;
		private Hashtable funcTable=new Hashtable();
		private string[] tableNames=new string[]{"UndergroundCable","OverheadWire","Conduit",
													"GasPipe","WaterPipe","Structure",
													"Transformer","OverheadPole","Crossarms",
													"Guys"};


		public AudCfgZoneEditorProvider()
		{
		}

		#region AudCfgDataProvider implement

		/// <summary>
		/// Open adds entries with Hashtable.Add, so calling it a second time on the same instance
		/// throws on the first duplicate name.
		/// </summary>
		public void Open()
		{
			audCfgPath=AudCfgPathManager.GlobalPathManager.MainCfgPath;
			loadAll();
		}
		
		public void Close()
		{
		}
		

		/// <summary>
		/// saveAll starts its own progress with a different message inside this one.
		/// </summary>
		public void Save()
		{
			AudCfgProgressReporter.GlobalReporter.StartProgress("Saving Zone editor tables to aud.cfg...");
				saveAll(); 
			AudCfgProgressReporter.GlobalReporter.EndProgress("Saving Zone editor tables to aud.cfg completed.");
		}

		/// <summary>
		/// Hashtable key order is not defined, so the returned names need not follow the order of
		/// tableNames.
		/// </summary>
		public string[] Keys
		{
			get
			{
				int n=funcTable.Keys.Count;
				string[] rt=new string[n];
				int i=0;
				foreach(string name in funcTable.Keys)
				{
					rt[i++]=name;
				}
				return rt;
			}
		}

		#endregion

		#region Tables operating

		public bool ContainsKey(string key)
		{
			return funcTable.ContainsKey(key);
		}

		

		public string GetValue(string key)
		{
			checkFunctionName(key);
			return (string)funcTable[key];
		}
		
		/// <summary>
		/// checkFunctionName lets SetValue replace only the ten loaded tables, never add a new one.
		/// </summary>
		public void SetValue(string key,string xml)
		{
			checkFunctionName(key);
			funcTable[key]=xml;
		}

		public AudCfgDataFunction GetFunction(string key)
		{
				
			string xml=GetValue(key);
			return new AudCfgDataFunction(xml);
		}

		public void SetFunction(string key,AudCfgDataFunction dataFunction)
		{
			SetValue(key,dataFunction.ToString());
		}
		#endregion

		#region Help routes

		private void checkFunctionName(string functionName)
		{
			if(!ContainsKey(functionName))
			{
				string err=string.Format("function name:[{0}] doesnot exist in Main Cfg",functionName);
				throw new AudCfgException(err,null);
			}
		}
		
		private void loadAll()
		{

			AudCfgProgressReporter.GlobalReporter.StartProgress("Loading zone editor tables from aud.cfg...");
				for(int i=0;i<tableNames.Length;i++) 
				{
					loadTable(tableNames[i]);

					string msg=string.Format("Loading zone editor tables from aud.cfg...{0}/{1}",
											 i+1,tableNames.Length);
					// EndProgress also reports each step, as 1/10, 2/10 and so on up to 10/10.
					AudCfgProgressReporter.GlobalReporter.EndProgress(msg);
				}
			
			AudCfgProgressReporter.GlobalReporter.EndProgress("Loading zone editor tables from aud.cfg completed.");
		}
		
		private void loadTable(string tableName)
		{
		
			AudCfgMainConfigFileWrapper wrapper=
				AudCfgMainConfigFileWrapper.CreateWrapper(audCfgPath,true);
			AudCfgZoneEditorWrapper zeWrapper=wrapper.CreateZoneEditorWrapper(tableName);
		
			string xml=zeWrapper.GetXml();
			funcTable.Add(tableName,xml);
		}
		
		private void saveAll()
		{
			AudCfgProgressReporter.GlobalReporter.StartProgress("Saving zone editor tables to aud.cfg...");
			
				AudCfgMainConfigFileWrapper wrapper=AudCfgMainConfigFileWrapper.CreateWrapper(audCfgPath,true);
				// If the wrapper is null, nothing is written. Tables whose wrapper comes back null
				// are skipped without a message.
				if(wrapper!=null) 
				{
					for(int i=0;i<tableNames.Length;i++) 
					{
						string tableName=tableNames[i];
						AudCfgZoneEditorWrapper zeWrapper=wrapper.CreateZoneEditorWrapper(tableName);
						if(zeWrapper!=null)
						{
							string msg=string.Format("Saving zone editor tables to aud.cfg...{0}/{1}",
												 i+1,tableNames.Length);
							AudCfgProgressReporter.GlobalReporter.UpdateProgress(msg);

							string xml=(string)funcTable[tableName];
							zeWrapper.SetXml(xml);
						}
					}
				
					AudCfgProgressReporter.GlobalReporter.EndProgress("Writing to file...");
					// All tables are set on the single wrapper first, then the file is written in
					// one call.
					wrapper.UpdateToFile();
				
					AudCfgProgressReporter.GlobalReporter.EndProgress("Saving zone editor tables to aud.cfg completed.");
				}
		}
	
		#endregion

	}
}
