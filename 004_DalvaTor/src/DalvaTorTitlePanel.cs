/*
 * Header strip for wizard steps, showing a bold main title, a subtitle and an image. SetTitle
 * replaces both texts, and the Paint handler draws a two-tone separator along the bottom edge. The
 * control is disabled, so it takes no input or focus.
 */
using System;
using System.Drawing;
using System.Data.OleDb;
using System.Windows.Forms;
using System.ComponentModel;

namespace DalvaTor
{
	/// <summary>
	/// Summary description for DalvaTorTitlePanel.
	/// </summary>
	public class DalvaTorTitlePanel : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label labelMainTitle;
		private System.Windows.Forms.Label labelSubTitle;
		private System.Windows.Forms.PictureBox pictureBox1;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;		

		public DalvaTorTitlePanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Fills its host. In the step panel the host is a panel docked to the top that is 64
			// pixels high.
			this.Dock = DockStyle.Fill;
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DalvaTorTitlePanel));
			this.labelMainTitle = new System.Windows.Forms.Label();
			this.labelSubTitle = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// labelMainTitle
			// 
			this.labelMainTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelMainTitle.Location = new System.Drawing.Point(16, 13);
			this.labelMainTitle.Name = "labelMainTitle";
			this.labelMainTitle.Size = new System.Drawing.Size(184, 14);
			this.labelMainTitle.TabIndex = 0;
			this.labelMainTitle.Text = "Setup Type";
			// 
			// labelSubTitle
			// 
			this.labelSubTitle.Location = new System.Drawing.Point(48, 32);
			this.labelSubTitle.Name = "labelSubTitle";
			this.labelSubTitle.Size = new System.Drawing.Size(502, 15);
			this.labelSubTitle.TabIndex = 1;
			this.labelSubTitle.Text = "How would you";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(566, 6);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(51, 49);
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			// 
			// DalvaTorTitlePanel
			// 
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.labelSubTitle);
			this.Controls.Add(this.labelMainTitle);
			this.Enabled = false;
			this.Name = "DalvaTorTitlePanel";
			this.Size = new System.Drawing.Size(640, 64);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.form_Paint);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Draws a dark line with a light line beneath it, inset 2 pixels from each side. At
		/// 640x64, the dark line runs at y=62 and the light line at y=63, both from x=2 to 638.
		/// </summary>
		private void form_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Pen line1 = new Pen(SystemColors.ControlDark, 1);
			g.DrawLine(line1, 2, ClientSize.Height - 2, ClientSize.Width - 2, ClientSize.Height - 2);
			Pen line2 = new Pen(SystemColors.ControlLight, 1);
			g.DrawLine(line2, 2, ClientSize.Height - 1, ClientSize.Width - 2, ClientSize.Height -1);
			// Pens are created on every paint, so both are released here.
			line1.Dispose();
			line2.Dispose();
		}

		/// <summary>
		/// Changes the text only; label sizes stay as set in InitializeComponent.
		/// </summary>
		public void SetTitle(String mainTitle, String subTitle)
		{
			labelMainTitle.Text = mainTitle;
			labelSubTitle.Text = subTitle;
		}
	}
}
