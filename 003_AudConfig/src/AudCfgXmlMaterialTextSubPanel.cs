using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// Summary description for AudCfgXmlMaterialTextSubPanel.
	/// </summary>
	class AudCfgXmlMaterialTextSubPanel : System.Windows.Forms.UserControl, AudCfgXmlSubPanel
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The designer never fills components, so Dispose has nothing of its own to release.
		/// </summary>
		public AudCfgXmlMaterialTextSubPanel()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "AudCfgXmlMaterialTextSubPanel";
			this.Size = new System.Drawing.Size(300, 200);

		}
		#endregion

		#region AudCfgXmlSubPanel Members

		/// <summary>
		/// Neither member reads or keeps the part, so loading and saving leave no state in this
		/// panel.
		/// </summary>
		public void LoadSubPanel(AudCfgXmlMaterialColumnPart part)
		{
		}

		public void SaveSubPanel()
		{
		}

		#endregion
	}
}
