/*
 * Base user control that shares a DalvaTorData object through ConfigData and offers four virtual
 * bool hooks for stepping in from, or out to, the prior or next panel. Each hook returns true
 * unless a subclass overrides it.
 */
using System.Drawing;
using System.Windows.Forms;
using AudConfig;
using System.Resources;


namespace DalvaTor
{
	public class DalvaTorStepPanel : System.Windows.Forms.UserControl
	{
		protected DalvaTorData   configData;
		public DalvaTorStepPanel()
		{
		}

		public DalvaTorData ConfigData
		{
			get { return configData; }
			set { configData = value; }
		}

		private void InitializeComponent()
		{
			this.Name = "DalvaTorStepPanel";
			this.Size = new System.Drawing.Size(416, 352);
		}

		public virtual bool SteppingInFromPrior()
		{
			return true;
		}

		public virtual bool SteppingInFromNext()
		{
			return true;
		}

		public virtual bool SteppingOutToNext()
		{
			return true;
		}

		public virtual bool SteppingOutToPrior()
		{
			return true;
		}
	}
}
