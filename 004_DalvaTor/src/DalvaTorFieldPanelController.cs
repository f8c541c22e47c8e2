/*
 * Every instance shares one field panel held in a static field; only the first construction
 * creates it, docks it to fill its parent and hides it. Init hands the panel this controller and
 * then has it load its data.
 */
using System.Windows.Forms;


namespace DalvaTor 
{
	/// <summary>
	/// Summary description for DalvaTorFieldPanelController.
	/// </summary>
	public class DalvaTorFieldPanelController:DalvaTorPanelController
	{
		#region attribute
		private static DalvaTorEditPanel panel;
		private string fieldId;
		private DalvaTorData configData;
		#endregion

		#region constructor
		public DalvaTorFieldPanelController():base()
		{
			// Setting Panel on any instance replaces the static panel for all of them, so later
			// constructions skip this block.
			if(panel == null)
			{
				panel = new DalvaTorFieldPanel();
				panel.Dock = DockStyle.Fill;
				panel.Hide();
			}
		}
		#endregion

		#region accessor
		public string FieldId
		{
			get{return fieldId;}
			set{fieldId = value;}
		}

		public DalvaTorData ConfigData
		{
			get{return configData;}
			set{configData = value;}
		}

		public override DalvaTorEditPanel Panel
		{set{panel = value;} get{return panel;}}

		#endregion

		public override void Init()
		{
			panel.PanelController = this;
			panel.SetData();
		}
	}
}
