/*
 * Exposes the variables of an AudCfgMainConfigFileWrapper as a small XML document and writes
 * edited values back from one. GetXml emits one variable element per tuple under a function root,
 * with name, description, value and security level. SetXml reads back only the name and value of
 * each variable and passes them to updateIVs. If the host is the main configuration, only existing
 * values change. Otherwise, every host entry that shares a name with a main-file variable is
 * removed, then rebuilt from copies of the main file's definitions. UpdateToFile hands persistence
 * to the host.
 */
namespace AudConfig
{
	using System;
	using System.Xml;
	using System.Collections;

	internal class AudCfgIVariableWrapper
	{
		private AudCfgMainConfigFileWrapper host;
		internal AudCfgIVariableWrapper(AudCfgMainConfigFileWrapper host)
		{
			this.host=host;
		}

		#region Item return

		public int Count
		{
			get
			{
				return host.Variables.Count;
			}
		}

		/// <summary>
		/// A name the host lacks returns an empty string, so callers cannot tell a missing variable
		/// from an empty value.
		/// </summary>
		public string GetValue(string name)
		{
			if(host.Variables.Contains(name))
			{
				AudCfgIVariableTuple rt=host.Variables[name];
				return rt.Value;
			}
			else
			{
				return "";
			}
		}
		
		public string GetXml()
		{

			XmlDocument doc=new XmlDocument();
			

			XmlNode funcNode=doc.CreateElement("function");
			doc.AppendChild(funcNode);

			foreach(AudCfgIVariableTuple tuple in host.Variables)
			{
				string name=tuple.Name;
				string val=tuple.Value;
				string description=tuple.Description;
				string level=tuple.Level.ToString();
				
				// A newline-and-tab text node goes before each variable to indent the output; none
				// follows the last variable.
				funcNode.AppendChild(doc.CreateTextNode("\r\n\t"));

				XmlNode variableNode=doc.CreateElement("variable");
				funcNode.AppendChild(variableNode);
				XmlNode nameNode=doc.CreateElement("name");
				variableNode.AppendChild(nameNode);
				XmlNode nameLeafNode=doc.CreateTextNode(name);
				nameNode.AppendChild(nameLeafNode);
				XmlNode descriptionNode=doc.CreateElement("description");
				variableNode.AppendChild(descriptionNode);
				XmlNode descriptionLeafNode=doc.CreateTextNode(description);
				descriptionNode.AppendChild(descriptionLeafNode);
				XmlNode valueNode=doc.CreateElement("value");
				variableNode.AppendChild(valueNode);
				XmlNode valueLeafNode=doc.CreateTextNode(val);
				valueNode.AppendChild(valueLeafNode);
				XmlNode securitylevelNode=doc.CreateElement("securitylevel");
				variableNode.AppendChild(securitylevelNode);
				XmlNode securitylevelLeafNode=doc.CreateTextNode(level);
				securitylevelNode.AppendChild(securitylevelLeafNode);
			}

			return doc.OuterXml;
		}
		#endregion
	
		#region	Setting item 
		
		/// <summary>
		/// Description and securitylevel in the input are ignored. Each variable element is
		/// expected to carry name and value children, and the text must be well-formed XML for
		/// LoadXml.
		/// </summary>
		public bool SetXml(string xml)
		{

			XmlDocument doc=new XmlDocument();
			doc.LoadXml(xml);
			XmlNodeList variableNodes=doc.SelectNodes("/function/variable");
			ArrayList nameList=new ArrayList();
			ArrayList valueList=new ArrayList();

			foreach(XmlNode variableNode in variableNodes)
			{
				string name=variableNode.SelectSingleNode("name").InnerText;
				string val=variableNode.SelectSingleNode("value").InnerText;
				nameList.Add(name);
				valueList.Add(val);
			}
			return updateIVs(nameList,valueList);
		}
		#endregion
	
		#region Update
		public bool UpdateToFile()
		{
			return host.UpdateToFile();
		}
		#endregion

		#region Help routes
		/// <summary>
		/// nameList and valueList are parallel: index i of each belongs to the same variable. Every
		/// path shown returns true.
		/// </summary>
		private bool updateIVs(ArrayList nameList,ArrayList valueList)
		{
			if(host.IsMainCfg)
			{
				// On the main configuration, names the host does not already hold are skipped, so
				// no variable can be added this way.
				for(int i=0;i<nameList.Count;++i)
				{
					string name=(string)nameList[i];
					string val=(string)valueList[i];
					if(host.Variables.Contains(name))
					{
						AudCfgIVariableTuple tuple=host.Variables[name];
						tuple.Value=val;
					}
				}
			}
			else
			{
				AudCfgMainConfigFileWrapper mainWrapper=
					AudCfgMainConfigFileWrapper.CreateWrapper(AudCfgPathManager.GlobalPathManager.MainCfgPath,false);
				// Every main-file variable is removed from the host first, so only names present
				// in the input come back. For example, if the main file defines A and B and the
				// input holds only A=5, the host ends with a copy of A valued 5 and no B.
				foreach(AudCfgIVariableTuple tuple in mainWrapper.Variables)
				{
					this.host.Variables.Remove(tuple.Name);
				}
				for(int i=0;i<nameList.Count;++i)
				{
					string name=(string)nameList[i];
					string val=(string)valueList[i];
					// Names unknown to the main file give null and are skipped.
					AudCfgIVariableTuple newTuple=mainWrapper.Variables.Contains(name)?mainWrapper.Variables[name].CreateCopy():null;
					if(newTuple!=null)
					{
						newTuple.Value=val;
						host.Variables.Add(newTuple);

					}
				}
			}
			return true;
		}
		#endregion
	}
}
