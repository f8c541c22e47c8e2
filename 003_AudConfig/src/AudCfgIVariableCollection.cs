/*
 * Holds IVariable tuples in two places: a hashtable keyed by upper-cased name for lookup, and a
 * list that keeps insertion order for enumeration. InitSchema fills both from the global data
 * center's "IVariableSchema" function. Add, Remove and Clear keep the two collections in step.
 */
using System;
using System.Xml;

using System.Collections;


namespace AudConfig {
	/// <summary>
	/// Summary description for AudCfgIVariableCollection.
	/// </summary>
	internal class AudCfgIVariableCollection : IEnumerable{
		#region Private Variables
		Hashtable ivTable = new Hashtable();
		ArrayList ivOrderList = new ArrayList(100);
		#endregion

		public AudCfgIVariableCollection() {
		}

		internal void InitSchema() {
			Clear();
			AudCfgDataFunction curFunction = AudCfgDataCenter.GlobalDataCenter.GetFunction("IVariableSchema");

			XmlNodeList iNodes = curFunction.GetNodeListByXPath("//item | //wide");
			foreach (XmlNode elem in iNodes) {
				string groupName = elem.Name;
				string variableName = elem.Attributes["name"].Value.ToUpper();
				string variableDesc = "";
				XmlAttribute dAttr = elem.Attributes["desc"];
				if (dAttr != null) {
					variableDesc = dAttr.Value;
				}

				AudCfgIVariableTuple variable = new AudCfgIVariableTuple(variableName, variableDesc);
				
				// Add to IV Hashtable
				// Attention: some old AUD cfg file has illegal repeated IVariable, so use "if" instead "Add()"
				string key = variableName.ToUpper();
				// Entries from a "wide" element get a fixed placeholder value instead of data.
				if (groupName=="wide") {
					variable.Value = "*** Wide edited data ***";
				}
				// When a name repeats, the first tuple stays in the hashtable, but every
				// occurrence is still appended to the list. Count and enumeration can therefore
				// include duplicates.
				if (!ivTable.ContainsKey(key)) {
					ivTable.Add(key, variable);
				}
				ivOrderList.Add(variable);
			}
		}

		#region IEnumerable Implement
		public IEnumerator GetEnumerator() {
			return ivOrderList.GetEnumerator();
		}
		#endregion

		#region Method
		internal void Clear() {
            this.ivTable.Clear();
			this.ivOrderList.Clear();
		}
		internal int Count {
			get {return ivOrderList.Count;}
		}

		internal AudCfgIVariableTuple this[string name] {
			get {return (AudCfgIVariableTuple)ivTable[name.ToUpper()];}
		}
		internal bool Contains(string name) {
			return ivTable.ContainsKey(name.ToUpper());
		}
		internal void Add(AudCfgIVariableTuple iv) {
			string name = iv.Name.ToUpper();
			// An existing name keeps its stored tuple and its list position; only Value and Level
			// are copied from iv.
			if (ivTable.ContainsKey(name)) {
				// Update old variable value
				this[name].Value = iv.Value;
				this[name].Level = iv.Level;
			} else {
				// Add a new one
				ivTable.Add(name, iv);
				ivOrderList.Add(iv);
			}
		}
		internal void Remove(string name) {
			string key = name.ToUpper();
			// A name not in the table leaves both collections unchanged. For a repeated schema
			// name, only the tuple held in the hashtable leaves the list; later duplicates stay.
			ivOrderList.Remove(ivTable[key]);
			if (ivTable.ContainsKey(key))
				ivTable.Remove(key);
		}
		#endregion
	}
}
