namespace DalvaTor
{
	/// <summary>
	/// One SAP property in the field panel's property list. Value is true when the property can be
	/// read and written, false when it is read-only.
	/// </summary>
	public class DalvaTorSapPropertyItem
	{
		private string text;
		private bool value;

		public DalvaTorSapPropertyItem(string text, bool value)
		{
			this.text = text;
			this.value = value;
		}

		public string Text
		{
			get { return text; }
		}

		public bool Value
		{
			get { return value; }
		}

		/// <summary>
		/// The combo box shows, finds and stores the item by this text.
		/// </summary>
		public override string ToString()
		{
			return text;
		}
	}
}
