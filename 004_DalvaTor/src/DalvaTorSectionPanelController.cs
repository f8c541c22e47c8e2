/*
 * Keeps one section panel in a static field shared by every instance; it is created hidden and
 * docked to fill on first construction, and Init points it at the current controller before
 * loading data.
 */
using System.Windows.Forms;
using AudConfig;

namespace DalvaTor
{
	public class DalvaTorSectionPanelController : DalvaTorPanelController
	{
		static DalvaTorEditPanel panel = null;

		public DalvaTorSectionPanelController()
		{
			if (panel == null)
			{
				panel = new DalvaTorSectionPanel();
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
