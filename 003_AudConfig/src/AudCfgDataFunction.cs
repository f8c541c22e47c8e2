/*
 * Holds one XML text and answers XPath queries against it, parsing the text into an XmlDocument
 * lazily and reusing that document until SetXml replaces the text. The single-node getters throw
 * AudCfgException when nothing matches, while the Nullable variants return null and the list
 * getters return empty results. Values are read and written only on elements (inner text) or
 * attributes (value), and any other node kind raises AudCfgException. Edits made through the set,
 * remove, append and replace methods change the cached document, and GetXml then serializes that
 * document instead of the stored string.
 */
namespace AudConfig
{
	using System;
	using System.Collections;
	using System.Xml;

	/// <summary>
	/// Summary description for AudCfgDataFunction.
	/// </summary>
	public class AudCfgDataFunction
	{
		/// <summary>
		/// True while xml has not been parsed into doc; loadDocument clears it only after a
		/// successful parse.
		/// </summary>
		private bool isDocumentDirty;

		private string xml;
		private XmlDocument	doc;


		public AudCfgDataFunction(string xml)
		{
			this.xml = xml;
			this.isDocumentDirty = true;
		}

		/// <summary>
		/// Once the text has been parsed, the cached document is serialized so in-place edits show
		/// up; before that the raw string is returned unparsed and unchecked.
		/// </summary>
		public string GetXml()
		{
			if(null != this.doc)
				return this.doc.OuterXml;
			return xml;
		}

		public void SetXml(string xml)
		{
			this.xml = xml;
			this.isDocumentDirty = true;
			// Dropping the cached document makes GetXml return the new text at once, before any
			// reparse.
			this.doc = null;
		}

		public string GetXmlByXPath(string xpath)
		{
			XmlNode node = this.GetNodeByXPath(xpath);
			return node.OuterXml;
		}

		/// <summary>
		/// Returns an empty array when nothing matches, unlike GetXmlByXPath, which throws.
		/// </summary>
		public string[] GetXmlArrayByXPath(string xpath)
		{
			XmlNodeList s = GetNodeListByXPath(xpath);
			string [] objects = new string [s.Count];
			int index=0;
			foreach (XmlNode cur in s)
				objects [index++] = cur.OuterXml;
			return objects;
		}

		public void SetXmlByXPath(string xpath, string fragment)
		{
			throw new AudCfgException("not yet implemented",null);
		}

		public string GetValueByXPath(string xpath)
		{
			XmlNode node = this.GetNodeByXPath(xpath);
			return getXmlValue(node);
		}

		public XmlNode GetNodeByXPath(string xpath)
		{
			XmlDocument doc = loadDocument();
			XmlNode node = doc.SelectSingleNode(xpath);
			if(null == node)
			{
				string msg = "the xpath: [";
				msg += xpath;
				msg += "] has no match";
				throw new AudCfgException(msg, null);
			}
			return node;
		}

		public XmlNodeList GetNodeListByXPath(string xpath)
		{
			XmlDocument doc = loadDocument();
			return doc.SelectNodes(xpath);
		}

		public XmlNode[] GetNodeArrayByXPath(string xpath)
		{
			XmlNodeList s = GetNodeListByXPath(xpath);
			XmlNode[] nodes = new XmlNode[s.Count];
			int index = 0;
			foreach (XmlNode cur in s) 
				nodes [index++] = cur;
			return nodes;
		}

		/// <summary>
		/// Values come back in document order; a match that is neither element nor attribute, such
		/// as a text() node, aborts the whole call with an exception.
		/// </summary>
		public string[] GetValueArrayByXPath(string xpath)
		{
			XmlNodeList s = GetNodeListByXPath(xpath);
			ArrayList values = new ArrayList();
			foreach (XmlNode cur in s) 
			{
				values.Add(getXmlValue(cur));
			}
			return (string[])values.ToArray(typeof(string));
		}

		public string GetValueNullableByXPath(string xpath)
		{
			XmlDocument doc = this.loadDocument();
			XmlNode node = doc.SelectSingleNode(xpath);
			if(null == node)
			{
				//Didn't find any matching xpath but we allow blank. return null
				return null;
			}
			return getXmlValue(node);
		}

		public XmlNode GetNodeNullableByXPath(string xpath)
		{
			XmlDocument doc = this.loadDocument();
			return doc.SelectSingleNode(xpath);
		}

		public void SetValueByXPath(string xpath, string stringValue)
		{
			XmlDocument doc = this.loadDocument();
			XmlNode node = doc.SelectSingleNode(xpath);
			if(null == node)
			{
				string msg = "the xpath: [";
				msg += xpath;
				msg += "] has no match";
				throw new AudCfgException(msg, null);
			}
			switch(node.NodeType)
			{
				case XmlNodeType.Element:
				{
					((XmlElement)node).InnerText = stringValue;	break;
				}
				case XmlNodeType.Attribute:
				{
					((XmlAttribute)node).Value = stringValue; break;
				}
				default:
				{
					string msg = "the xpath: [";
					msg += xpath;
					msg += "] matches to neither Element nor Attribute";
					throw new AudCfgException(msg, null);					
				}
			}
			// Both the string and the cached document now hold the edit, and the dirty flag stays
			// false, so later reads keep using this document.
			this.xml = doc.OuterXml;
			this.doc = doc;
		}

		public void RemoveNodeByXPath(string xpath)
		{
			XmlDocument doc = this.loadDocument();
			XmlNode node = doc.SelectSingleNode(xpath);
			// A missing match is silently ignored.
			if(null != node)
			{
				XmlNode parent = node.ParentNode;
				parent.RemoveChild(node);
			}
		}

		public void RemoveAllNodesByXPath(string xpath)
		{
			XmlDocument doc = this.loadDocument();
			XmlNodeList s = doc.SelectNodes(xpath);
			// Removes every match; an empty match list leaves the document unchanged.
			foreach(XmlNode node in s)
			{
				XmlNode parent = node.ParentNode;
				parent.RemoveChild(node);
			}
		}

		public void AppendXmlAsChildByXPath(string xpath, string fragment)
		{
			XmlNode parent = this.GetNodeByXPath(xpath);
			// GetNodeByXPath has just loaded this.doc, so the fragment is created by the same
			// document that owns parent; every top-level node of the parsed fragment becomes a
			// child.
			XmlDocumentFragment frag = this.doc.CreateDocumentFragment();
			frag.InnerXml = fragment;
			parent.AppendChild(frag);
		}

		public void ReplaceXmlAsChildByXPath(XmlNode oldChild, string xpath, string fragment)
		{
			XmlNode parent = this.GetNodeByXPath(xpath);
			XmlDocumentFragment frag = this.doc.CreateDocumentFragment();
			frag.InnerXml = fragment;
			// oldChild must currently be a child of the node the xpath selects.
			parent.ReplaceChild(frag,oldChild);
		}

		public override string ToString()
		{
			return this.GetXml();
		}

		/// <summary>
		/// Parses only when dirty; a null XmlResolver stops external entities and DTDs from being
		/// fetched. On malformed text doc is reset to null and the flag stays true, so the next
		/// call reparses the same text and fails again; the exception message embeds the whole
		/// text.
		/// </summary>
		private XmlDocument loadDocument()
		{
			if(this.isDocumentDirty)
			{
				this.doc = new XmlDocument();
				this.doc.XmlResolver = null;
				//NOTE: this may throw exception!
				//Caller must catch all exceptions!!!
				try
				{
					doc.LoadXml(xml);
					this.isDocumentDirty = false;
				}
				catch(XmlException xmlX)
				{
					this.doc = null;
					string msg = "This xml string:[";
					msg += xml;
					msg += "] is not well-formed.";
					throw new AudCfgException(msg,xmlX);
				}
			}
			return this.doc;
		}

		/// <summary>
		/// For an element this is the concatenated text of all its descendants; for an attribute it
		/// is the attribute value.
		/// </summary>
		private string getXmlValue(XmlNode node)
		{
			string result=null;
			switch(node.NodeType)
			{
				case XmlNodeType.Element:
				{
					result = ((XmlElement)node).InnerText;	break;
				}
				case XmlNodeType.Attribute:
				{
					result = ((XmlAttribute)node).Value; break;
				}
				default:
				{
					string msg = "the node: [";
					msg += node.ToString();
					msg += "] is neither Element nor Attribute";
					throw new AudCfgException(msg, null);
				}
			}
			return result;
		}
	}
}
