using System.Collections;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// Node of the material category tree. A UDSMAT category (a FIELD_3 value of the material
	/// table) is fixed; the other nodes are categories of the user that group them.
	/// </summary>
	internal class AudCfgMaterialCategoryTreeNode : TreeNode
	{
		private bool udsMatCategory;

		public AudCfgMaterialCategoryTreeNode(string text, bool udsMatCategory) : base(text)
		{
			this.udsMatCategory = udsMatCategory;
		}

		public bool UdsMatCategory
		{
			get {return udsMatCategory;}
			set {udsMatCategory = value;}
		}

		/// <summary>
		/// True when this node or one below it is a category of the list.
		/// </summary>
		public bool ContainUdsmatCategoryNode(ArrayList udsMatCategories)
		{
			if (udsMatCategories.Contains(Text))
			{
				return true;
			}
			foreach (AudCfgMaterialCategoryTreeNode child in Nodes)
			{
				if (child.ContainUdsmatCategoryNode(udsMatCategories))
				{
					return true;
				}
			}
			return false;
		}
	}
}
