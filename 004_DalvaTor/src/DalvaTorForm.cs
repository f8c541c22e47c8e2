using System;
using System.Drawing;
using System.Windows.Forms;
using AudConfig;

namespace DalvaTor
{
	/// <summary>
	/// The wizard window. It shows the steps one at a time, "Database Fields" then "Visual
	/// Layout", and moves between them only when both steps agree. Finish writes the layout, sets
	/// up the database tables and saves the configuration; Cancel saves nothing.
	/// </summary>
	public class DalvaTorForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panelStep;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Button btnFinish;
		private System.Windows.Forms.Button btnCancel;
		private DalvaTorStep3Panel step3Panel;
		private DalvaTorStep4Panel step4Panel;
		private DalvaTorStepPanel[] steps;
		private int curStep = -1;
		private DalvaTorData configData;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DalvaTorForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			steps = new DalvaTorStepPanel[] {step3Panel, step4Panel};
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelStep = new System.Windows.Forms.Panel();
			this.step3Panel = new DalvaTor.DalvaTorStep3Panel();
			this.step4Panel = new DalvaTor.DalvaTorStep4Panel();
			this.btnBack = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.btnFinish = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.panelStep.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelStep
			// 
			this.panelStep.Controls.Add(this.step3Panel);
			this.panelStep.Controls.Add(this.step4Panel);
			this.panelStep.Location = new System.Drawing.Point(0, 0);
			this.panelStep.Name = "panelStep";
			this.panelStep.Size = new System.Drawing.Size(640, 432);
			this.panelStep.TabIndex = 0;
			// 
			// step3Panel
			// 
			this.step3Panel.Location = new System.Drawing.Point(0, 0);
			this.step3Panel.Name = "step3Panel";
			this.step3Panel.Size = new System.Drawing.Size(640, 432);
			this.step3Panel.TabIndex = 0;
			this.step3Panel.Visible = false;
			// 
			// step4Panel
			// 
			this.step4Panel.Location = new System.Drawing.Point(0, 0);
			this.step4Panel.Name = "step4Panel";
			this.step4Panel.Size = new System.Drawing.Size(640, 432);
			this.step4Panel.TabIndex = 1;
			this.step4Panel.Visible = false;
			// 
			// btnBack
			// 
			this.btnBack.Location = new System.Drawing.Point(304, 448);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(75, 23);
			this.btnBack.TabIndex = 1;
			this.btnBack.Text = "< Back";
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// btnNext
			// 
			this.btnNext.Location = new System.Drawing.Point(384, 448);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(75, 23);
			this.btnNext.TabIndex = 2;
			this.btnNext.Text = "Next >";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnFinish
			// 
			this.btnFinish.Location = new System.Drawing.Point(472, 448);
			this.btnFinish.Name = "btnFinish";
			this.btnFinish.Size = new System.Drawing.Size(75, 23);
			this.btnFinish.TabIndex = 3;
			this.btnFinish.Text = "Finish";
			this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(552, 448);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// DalvaTorForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnFinish);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.panelStep);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DalvaTorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Project Explorer Configuration Wizard";
			this.Load += new System.EventHandler(this.DalvaTorForm_Load);
			this.panelStep.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Loads the Project Explorer configuration, hands it to every step and enters the first
		/// one. A configuration that cannot be loaded is reported and the wizard closes.
		/// </summary>
		private void DalvaTorForm_Load(object sender, System.EventArgs e)
		{
			configData = new DalvaTorData();
			try
			{
				configData.LoadExistPeData();
			}
			catch(AudCfgException ex)
			{
				showError(ex, "Load Configuration Error");
				this.Close();
				return;
			}
			foreach(DalvaTorStepPanel step in steps)
			{
				step.ConfigData = configData;
			}
			if(steps[0].SteppingInFromPrior())
			{
				showStep(0);
			}
		}

		private void showStep(int index)
		{
			if(curStep >= 0)
			{
				steps[curStep].Hide();
			}
			curStep = index;
			steps[curStep].Show();
			steps[curStep].BringToFront();
			btnBack.Enabled = curStep > 0;
			btnNext.Enabled = curStep < steps.Length - 1;
			btnFinish.Enabled = curStep == steps.Length - 1;
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			if(curStep < steps.Length - 1 && steps[curStep].SteppingOutToNext() && steps[curStep + 1].SteppingInFromPrior())
			{
				showStep(curStep + 1);
			}
		}

		private void btnBack_Click(object sender, System.EventArgs e)
		{
			if(curStep > 0 && steps[curStep].SteppingOutToPrior() && steps[curStep - 1].SteppingInFromNext())
			{
				showStep(curStep - 1);
			}
		}

		/// <summary>
		/// The layout is written into the configuration, the tables of the AUD System database are
		/// created or updated, and then the configuration is saved. On an error, or when the
		/// update is cancelled, nothing is saved and the wizard stays open.
		/// </summary>
		private void btnFinish_Click(object sender, System.EventArgs e)
		{
			if(!step4Panel.SteppingOutToNext())
			{
				return;
			}
			configData.SaveToRootNode(step4Panel.RootTreeNode);
			try
			{
				if(!DalvaTorOdbcProvider.GetOdbcProvider().UpdateDatabase(configData.GetFieldXmlSchema(), configData.GetFieldXml()))
				{
					return;
				}
				configData.SavePeData();
			}
			catch(AudCfgException ex)
			{
				showError(ex, "Update Database Error");
				return;
			}
			finally
			{
				DalvaTorOdbcProvider.CloseOdbcProvider();
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			DalvaTorOdbcProvider.CloseOdbcProvider();
			this.Close();
		}

		private void showError(AudCfgException ex, string caption)
		{
			string message = ex.Message;
			if(ex.InnerException != null)
			{
				message += "\n" + ex.InnerException.Message;
			}
			MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
