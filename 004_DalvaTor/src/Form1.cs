using System;
using System.Drawing;
using System.Data.OleDb;
using System.Windows.Forms;
using System.ComponentModel;

namespace DalvaTor
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnDalvaTorTest; 
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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
            this.btnDalvaTorTest = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnDalvaTorTest
            // 
            this.btnDalvaTorTest.Location = new System.Drawing.Point(80, 112);
            this.btnDalvaTorTest.Name = "btnDalvaTorTest";
            this.btnDalvaTorTest.Size = new System.Drawing.Size(152, 23);
            this.btnDalvaTorTest.TabIndex = 0;
            this.btnDalvaTorTest.Text = "DalvaTorTest";
            this.btnDalvaTorTest.Click += new System.EventHandler(this.btnDalvaTorTest_Click);
            // 
            // Form1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.btnDalvaTorTest});
            this.Name = "Form1";
            this.Text = "Form1";
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// The application starts on DalvaTorForm directly, so Form1 and its test button are not
			// shown at startup.
			Application.Run(new DalvaTorForm());
		}

		private void btnDalvaTorTest_Click(object sender, System.EventArgs e)
		{
			// Opens a second DalvaTorForm modally; ShowDialog blocks this form until that one
			// closes.
			DalvaTorForm form = new DalvaTorForm();
			form.ShowDialog();
		}
    }
}
