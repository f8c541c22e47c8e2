using System.Windows.Forms;

namespace DalvaTor
{
	public class DalvaTorProjectPanelController : DalvaTorPanelController
	{
		/// <summary>
		/// Every project controller shares this one panel. It is created once, docked to fill and
		/// kept hidden until a controller shows it.
		/// </summary>
		static DalvaTorEditPanel panel = null;

		public DalvaTorProjectPanelController()
		{
			if (panel == null)
			{
				panel = new DalvaTorProjectPanel();
				panel.Dock = DockStyle.Fill;
				panel.Hide();
			}
		}

		public override DalvaTorEditPanel Panel
		{
			get { return panel; }
			set { panel = value; }
		}

		public override void Init()
		{
			panel.PanelController = this;
			panel.SetData();
		}
	}
}
