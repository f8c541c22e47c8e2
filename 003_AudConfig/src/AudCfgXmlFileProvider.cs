/*
 * Keeps configuration functions in memory as outer-XML strings, keyed by the name attribute of
 * each function element in the configuration XML file. Open reads every function element in the
 * file into the table. Get and Set accept only keys already present, so only the seven seeded
 * names and the names found by Open are usable. Save reloads the file, replaces each function node
 * by name or appends new ones, skips keys whose value is empty, and backs up the old file to a
 * .bak copy before writing.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;

namespace AudConfig
{
	/// <summary>
	/// AudCfgXmlFileProvider: this class provides the data exchange functionalty
	/// with the configuration xml file that stores configuration of AutoAudit.
	/// </summary>
	internal class AudCfgXmlFileProvider:AudCfgDataProvider
	{
		private string resourceName;
		private Hashtable funcTable = new Hashtable();
		public AudCfgXmlFileProvider(string resourceName)
		{
			this.resourceName = resourceName;
			this.funcTable.Clear();
			// Seeded with empty values so these names are accepted by GetValue and SetValue even
			// when the file has no matching function.
			funcTable.Add("Service", "");
			funcTable.Add("Material", "");
			funcTable.Add("JobReportXml", "");
			funcTable.Add("ProjectExplorer", "");
			funcTable.Add("GetValue", "");
			funcTable.Add("labeling", "");
			funcTable.Add("Scale", "");
		}

		#region AudCfgDataProvider implementation

		/// <summary>
		/// Copies the keys into an array in the Hashtable's enumeration order, which is not sorted.
		/// </summary>
		public string[] Keys{
			get {
				string[] keys = new string[funcTable.Count];
				int i = 0;
				foreach(string key in funcTable.Keys){
					keys[i++] = key;
				}
				return keys;
			}
		}

		public string GetValue(string key){
			checkFunctionName(key);
			return (string)funcTable[key];
		}

		public void SetValue(string key, string xml){
			checkFunctionName(key);
			funcTable[key]= xml;
		}

		public AudCfgDataFunction GetFunction(string key){
			string xmlStr = GetValue(key);
			// An empty value means a seeded key that the file never supplied, so no function is
			// returned.
			if(xmlStr != ""){
				return new AudCfgDataFunction(xmlStr);
			}else{
				return null;
			}
		}

		public void SetFunction(string key, AudCfgDataFunction dataFunction){
			SetValue(key, dataFunction.ToString());
		}

		public bool ContainsKey(string key){
			return funcTable.ContainsKey(key);
		}

		public void Open(){
			string fileName = AudCfgPathManager.GlobalPathManager.
				AudConfigurationXmlPath;

			XmlDocument xmlDoc = loadXmlDocument(fileName);
			try{
				XmlNodeList funcNodeList = 
					xmlDoc.SelectNodes("//function");
				foreach(XmlNode funcNode in funcNodeList){
					string funcName = funcNode.Attributes["name"].Value;
					string outerXml = funcNode.OuterXml;
					// When a name occurs more than once in the file, the last occurrence wins.
					if(ContainsKey(funcName)){
						funcTable[funcName] = outerXml;
					}else{
						funcTable.Add(funcName, outerXml);
					}
				}
				
			}catch(XmlException xmlException){
				string errStr = String.Format("the file: [{0}] " +
					"has no expected content", 
					AudCfgPathManager.
						GlobalPathManager.AudConfigurationXmlPath);
				throw new AudCfgException(errStr, xmlException);
			}
		}

		public void Close(){
		}

		public void Save(){
			string fileName = AudCfgPathManager.GlobalPathManager.
				AudConfigurationXmlPath;
			
			XmlDocument xmlDoc = loadXmlDocument(fileName);

			try{
				XmlNodeList funcNodeList = 
					xmlDoc.SelectNodes("//function");
				ArrayList keys = new ArrayList(funcTable.Keys);
				foreach(string key in keys){
					XmlDocument destDoc = new XmlDocument();
					
					//Get new function node from source
					if(((string)funcTable[key]) == ""){
						// A seeded function that was never loaded leaves the file unchanged for
						// that name.
						continue;
					}
					destDoc.LoadXml((string)funcTable[key]);
					XmlNode destNode = destDoc.SelectSingleNode("/function");
					destNode = xmlDoc.ImportNode(destNode, true);

					// If the file holds several functions with this name, only the first is
					// replaced.
					XmlNode oldFuncNode = xmlDoc.
						SelectSingleNode(String.
						Format("//function[@name=\"{0}\"]", key));
					if(oldFuncNode != null){
						//Get the parent
						XmlNode parentNode = oldFuncNode.ParentNode;
						//Replace the node with old node in xmlDoc
						parentNode.ReplaceChild(destNode, oldFuncNode);
					}else{
						// A new function goes under the root element, after any declaration or
						// comment before it.
						XmlNode root = xmlDoc.SelectSingleNode("/");
						if(root.ChildNodes.Count >= 1){
							XmlNode fConfNode = xmlDoc.DocumentElement;
 							fConfNode.AppendChild(destNode);
						}else{
							throw new AudCfgException("The " + 
								AudCfgPathManager.GlobalPathManager.AudConfigurationXmlFileName 
								+ " file is invalid configuration file.", null);
						}
					}
				}	
			}catch(AudCfgException cfgException){
				throw cfgException;
			}catch(XmlException xmlException){
				string errStr = String.Format("the file: [{0}] " +
					"has no expected content", 
					AudCfgPathManager.
						GlobalPathManager.AudConfigurationXmlPath);
				throw new AudCfgException(errStr, xmlException);
			}
			// With PreserveWhitespace false, XmlDocument.Save indents the written file.
			xmlDoc.PreserveWhitespace = false;
			saveXmlDocument(xmlDoc, fileName);
		}

		#endregion 

		#region Support Functions
		/// <summary>
		/// Unknown names throw AudCfgException, so SetValue can never add a key; only the
		/// constructor and Open do.
		/// </summary>
		private void checkFunctionName(string functionName){
			if(!ContainsKey(functionName)){

				string errStr = String.Format("function name: [{0}] " +
					"doesnot exist in [{1}]", 
					functionName, 
					AudCfgPathManager.GlobalPathManager.AudConfigurationXmlPath);
				throw new AudCfgException(errStr, null);
			}
		}
		#endregion
		#region AudConfigurationXmlFile Operation support functions
		private XmlDocument loadXmlDocument(string fileName){
			FileInfo fileInfo = new FileInfo(fileName);
			string errStr;
			// A missing file and malformed XML both become AudCfgException; for malformed XML the
			// XmlException is kept as the inner exception.
			if(!fileInfo.Exists){
				errStr = 
					String.Format("the file: [{0}] doesnot exist", fileName);
				throw new AudCfgException(errStr, null);
			}

			XmlDocument xmlDoc = new XmlDocument();
			
			try{
				xmlDoc.Load(fileName);
			}catch(XmlException xmlException){
				errStr = 
					String.Format("the file: [{0}] is not well-formed", 
					fileName);
				throw new AudCfgException(errStr, xmlException);
			}
			return xmlDoc;
		}

		private void saveXmlDocument(XmlDocument xmlDoc, string fileName){
			// The backup is taken first. If it fails, the exception stops the save before the
			// original file is touched.
			backupFile(fileName);
			try{
				makeFileWritable(fileName);
				xmlDoc.Save(fileName);
			}catch(Exception exception){
				string errStr = 
					String.Format("Cannot write to the file: [{0}].", fileName);
				throw new AudCfgException(errStr, exception);
			}
		}

		private void backupFile(string fileName){
			FileInfo fileInfo = new FileInfo(fileName);
			
			// The backup sits beside the file with ".bak" appended, e.g. config.xml becomes
			// config.xml.bak, and each save overwrites it.
			fileName += ".bak";
			try{
				// Clears read-only on an existing backup, because overwriting a read-only file
				// with CopyTo fails.
				makeFileWritable(fileName);
				//overwrite when copy
				fileInfo.CopyTo(fileName, true);
			}catch(Exception error){
				string errStr = 
					String.Format("Cannot write to the file: [{0}].", fileName);
				throw new AudCfgException(errStr, error);
			}
		}

		/// <summary>
		/// Clears only the ReadOnly bit and keeps the other attributes. It does nothing for a file
		/// that does not exist.
		/// </summary>
		private void makeFileWritable(string fileName){
			FileInfo fileInfo = new FileInfo(fileName);
			if(fileInfo.Exists){
				fileInfo.Attributes = fileInfo.Attributes & 
					(~FileAttributes.ReadOnly);
			}
		}

		#endregion AudConfigurationXmlFile Operation support functions

	}
}
