/*
 * Reads a configuration function named SapPropSchema once, through a single shared instance, and
 * answers XPath queries against it: the list of sapObject names, and the properties of a given
 * sapObject. Properties are found in two steps. First the sapObject's entries give the names of
 * its property sets, then each set name gives that set's sapProperty names, so a property listed
 * in two sets appears twice.
 */
using System;
using System.Collections;
using AudConfig;
using System.Xml;

namespace DalvaTor
{
	public class DalvaTorSapPropertyHelper
	{
		/// <summary>
		/// Created on first use of the class; because the constructor is private, this is the only
		/// instance.
		/// </summary>
		public static DalvaTorSapPropertyHelper Helper = new DalvaTorSapPropertyHelper();

		private AudCfgDataFunction sapPropertyFunc;

		private DalvaTorSapPropertyHelper()
		{
			sapPropertyFunc = AudCfgDataCenter.GlobalDataCenter.GetFunction("SapPropSchema");
		}

		public string[] GetSapObjectArray()
		{
			ArrayList tmpArray = new ArrayList();
			// "none" always comes first, ahead of the schema's names, so a schema with no
			// sapObject still yields a one-element array.
			tmpArray.Add("none");

			string xpath = "function/sapObject/@name";
			string[] sapObjectArray = sapPropertyFunc.GetValueArrayByXPath(xpath);
			tmpArray.AddRange(sapObjectArray);
			
			return (string[])tmpArray.ToArray(typeof(string));
		}

		public DalvaTorSapPropertyItem[] GetSapPropertyArray(string sapObject)
		{
			ArrayList tmpArray = new ArrayList();

			string xpath = string.Format("function/sapObject[@name=\"{0}\"]/sapProperties", sapObject);
			XmlNodeList sapPropsNodes = sapPropertyFunc.GetNodeListByXPath(xpath);
			foreach (XmlNode sapPropsNode in sapPropsNodes)
			{
				string propertySet = sapPropsNode.Attributes["propSet"].Value;
				// A set defaults to read-write; only an access attribute equal to "read" marks
				// every property from that set read-only.
				bool isReadWrite = true;
				if (sapPropsNode.Attributes["access"] != null &&
					sapPropsNode.Attributes["access"].Value.Equals("read"))
				{
					isReadWrite = false;
				}

				string xpath2 = string.Format("function/sapPropertySet[@name=\"{0}\"]/sapProperty/@name", propertySet);
				XmlNodeList sapPropertyNodes = sapPropertyFunc.GetNodeListByXPath(xpath2);
				foreach (XmlNode sapPropertyNode in sapPropertyNodes)
				{
					string property = sapPropertyNode.InnerText;
					tmpArray.Add(new DalvaTorSapPropertyItem(property, isReadWrite));
				}
			}

			return (DalvaTorSapPropertyItem[])tmpArray.ToArray(typeof(DalvaTorSapPropertyItem));
		}

		public string[] GetSapMatchPropertyArray(string sapObject)
		{
			ArrayList tmpArray = new ArrayList();

			string xpath = string.Format("function/sapObject[@name=\"{0}\"]/sapMatchProperties/@propSet", sapObject);
			XmlNodeList sapPropsNodes = sapPropertyFunc.GetNodeListByXPath(xpath);
			foreach (XmlNode sapPropsNode in sapPropsNodes)
			{
				string propertySet = sapPropsNode.InnerText;

				string xpath2 = string.Format("function/sapPropertySet[@name=\"{0}\"]/sapProperty/@name", propertySet);
				XmlNodeList sapPropertyNodes = sapPropertyFunc.GetNodeListByXPath(xpath2);
				foreach (XmlNode sapPropertyNode in sapPropertyNodes)
				{
					string property = sapPropertyNode.InnerText;
					tmpArray.Add(property);
				}
			}
			return (string[])tmpArray.ToArray(typeof(string));
		}
	}
}
