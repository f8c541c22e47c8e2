/*
 * Shows a SQL string in a read-only, multiline, non-wrapping text box with both scroll bars, and
 * closes when OK is clicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DalvaTor
{
	public class DalvaTorSqlForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox tbSql;
		private System.Windows.Forms.Button btnOk;
		private System.ComponentModel.Container components;

		public DalvaTorSqlForm(string sql)
		{
			InitializeComponent();
			
			// Must come after InitializeComponent, which creates the text box.
			this.tbSql.Text = sql;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DalvaTorSqlForm));
			this.tbSql = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// tbSql
			// 
			this.tbSql.Location = new System.Drawing.Point(8, 8);
			this.tbSql.Multiline = true;
			this.tbSql.Name = "tbSql";
			this.tbSql.ReadOnly = true;
			this.tbSql.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbSql.Size = new System.Drawing.Size(384, 280);
			this.tbSql.TabIndex = 0;
			this.tbSql.Text = "";
			this.tbSql.WordWrap = false;
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(312, 304);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// DalvaTorSqlForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(400, 333);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.tbSql);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DalvaTorSqlForm";
			this.Text = "DalvaTorSqlForm";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
