/*
 * Loads an XML resource embedded in the assembly and splits it into named function fragments, kept
 * as XML strings. Open must run before any lookup: it reads every function element in the resource
 * and stores its outer XML under its name attribute. GetValue and SetValue work only on names
 * already loaded and throw AudCfgException otherwise, so SetValue can replace a function but never
 * add one. GetFunction and SetFunction convert between the stored XML text and AudCfgDataFunction
 * objects.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Reflection;

namespace AudConfig
{
	/// <summary>
	/// EmbeddedXmlProvider is composed of a list of XmlDataFunction objects; it provides
	/// manipulation and access to XmlDataFunctions.
	/// </summary>
	internal class AudCfgEmbeddedXmlProvider : AudCfgDataProvider
	{
		private string resourceName;
		/// <summary>
		/// Maps each function name to the outer XML of its function element; only Open fills it.
		/// </summary>
		private Hashtable funcTable = new Hashtable();

		public AudCfgEmbeddedXmlProvider(string resourceName)
		{
			this.resourceName = resourceName;
		}

		/// <summary>
		/// Copies the keys into an array in hashtable order, not in their order in the resource.
		/// </summary>
		public string[] Keys
		{
			get
			{
				string[] strArray = new string[funcTable.Count];
				int i=0;
				foreach(string key in funcTable.Keys)
				{
					strArray[i++] = key;
				}
				return strArray;
			}
		}

		public string GetValue(string key)
		{
			checkFunctionName(key);
			return (string)funcTable[key];
		}

		public void SetValue(string key, string xml)
		{
			checkFunctionName(key);
			funcTable[key] = xml;
		}

		public AudCfgDataFunction GetFunction(string key)
		{
			string functionXml = GetValue(key);
            // GetValue throws for an unknown key, so the constructor always receives stored XML.
            return new AudCfgDataFunction(functionXml);
 		}

		public void SetFunction(string key, AudCfgDataFunction dataFunction)
		{
			SetValue(key, dataFunction.ToString());
		}

		public bool ContainsKey(string key)
		{
			return funcTable.ContainsKey(key);
		}

		public void Open()
		{
			XmlDocument doc = loadXmlDocument();
			XmlNodeList funcNodeList;
			try
			{
				// The double slash matches function elements at any depth, not only directly under
				// the root.
				funcNodeList = doc.SelectNodes("//function");
				foreach (XmlNode funcNode in funcNodeList)
				{
					string funcName = funcNode.Attributes["name"].Value;
					string funcXml = funcNode.OuterXml;
					// Add throws ArgumentException on a repeated name, and the XmlException
					// handler below does not catch it.
					funcTable.Add(funcName, funcXml);
				}
			}
			catch (XmlException e)
			{
				string message =
					String.Format("the embedded file: [{0}] has no expected content.", resourceName);
				throw new AudCfgException(message, e);
			}
		}

		public void Close()
		{
			;
		}

		public void Save()
		{
		}

		private void checkFunctionName(string functionName)
		{
			if (!this.ContainsKey(functionName))
			{
				string message = String.Format("function name: [{0}] doesnot exist in [{1}].", functionName, resourceName);
				throw new AudCfgException(message, null);
			}
		}

		private XmlDocument loadXmlDocument()
		{
			Assembly assem = Assembly.GetExecutingAssembly();

			// For a resourceName of "Functions", the manifest name looked up is
			// "AudConfig.Functions.xml".
			string filename = String.Format("AudConfig.{0}.xml", this.resourceName);

			Stream stream = assem.GetManifestResourceStream(filename);
			if (stream == null)
			{
				string message = String.Format("The embedded xml file cannot be loaded: {0}!",
					filename);
				throw new AudCfgException(message, null);
			}
				
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(stream);
			}
			catch(XmlException e)
			{
				string message = String.Format("The embedded xml file: [{0}] is not well-formed", filename);
				throw new AudCfgException(message, e);
			}
			finally
			{
				// Closing in finally releases the stream whether or not Load succeeded.
				stream.Close();
			}
			return doc;
		}
	}
}
