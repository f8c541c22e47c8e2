/*
 * Base for controllers that drive an edit panel. Show brings the panel forward, Hide hides it,
 * UpdateData forwards to the panel, and Init does nothing unless overridden. Every member reaches
 * the panel through the virtual Panel property, so subclasses can supply their own storage.
 */
using System.Windows.Forms;

namespace DalvaTor 
{
	/// <summary>
	/// Summary description for DalvaTorPanelController.
	/// </summary>
	public class DalvaTorPanelController 
	{
		private DalvaTorEditPanel panel;
		private DalvaTorTreeNode localTreeNode;

		#region show/hide
		public virtual void Show()
		{
			this.Panel.Show();
			this.Panel.BringToFront();
		}

		public virtual void Hide()
		{
			this.Panel.Hide();
		}
		#endregion

		public virtual void Init()
		{
		}

		#region update data
		public virtual void UpdateData()
		{
			this.Panel.UpdateData();
		}
		#endregion

		#region accessor
		public virtual DalvaTorEditPanel Panel
		{set{panel = value;} get{return panel;}}
		public virtual DalvaTorTreeNode LocalTreeNode
		{set{localTreeNode = value;} get{return localTreeNode;}}
		/// <summary>
		/// True when no node is set or the node has no parent.
		/// </summary>
		public virtual bool isLocalTreeNodeMoved
		{get{
				 if(localTreeNode == null || localTreeNode.Parent == null)
					 return true;
				 else
					 return false;
			 }}
		#endregion
	}
}
