namespace DalvaTor
{
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Base for editor panels. SetData loads values into the controls, UpdateData writes them back,
	/// and CheckData validates them. Here all three do nothing, and CheckData always reports
	/// eSuccess.
	/// </summary>
	public class DalvaTorEditPanel : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;
		protected System.Windows.Forms.TextBox tbName;
		private DalvaTorPanelController panelController;

		public DalvaTorEditPanel()
		{
			// This call is required by the Windows.Forms Designer.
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
			this.tbName = new System.Windows.Forms.TextBox();

			this.SuspendLayout();

			//
			// tbName
			//
			this.tbName.Location = new System.Drawing.Point(88, 88);
			this.tbName.Name = "tbName";
			this.tbName.TabIndex = 0;
			this.tbName.Text = "";
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.tbName});

			//
			// DalvaTorEditPanel
			//
			this.Name = "DalvaTorEditPanel";
			this.Size = new System.Drawing.Size(288, 288);

			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Derived panels read their XML node through this, so it must be set before SetData or
		/// UpdateData is called.
		/// </summary>
		public DalvaTorPanelController PanelController
		{
			get {return panelController;}
			set {panelController = value;}
		}

		public virtual void SetData()
		{
		}
		public virtual void UpdateData()
		{
		}

		public virtual DataError CheckData()
		{
			return(DataError.eSuccess);
		}
	}
}
