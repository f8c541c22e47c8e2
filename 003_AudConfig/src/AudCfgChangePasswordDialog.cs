/*
 * The OK handler compares the two entries and closes with an OK result only when they match, after
 * which the caller reads Password.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// Asks twice for the new password of a security level; OK is accepted only when both entries
	/// match.
	/// </summary>
	internal class AudCfgChangePasswordDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelNew;
		internal System.Windows.Forms.TextBox newPasswordTextBox;
		private System.Windows.Forms.Label labelConfirm;
		internal System.Windows.Forms.TextBox confirmTextBox;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public AudCfgChangePasswordDialog(int level)
		{
			InitializeComponent();
			// The level is used only in this title.
			this.Text = string.Format("Change Password of Security Level {0}", level);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelNew = new System.Windows.Forms.Label();
			this.newPasswordTextBox = new System.Windows.Forms.TextBox();
			this.labelConfirm = new System.Windows.Forms.Label();
			this.confirmTextBox = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelNew
			// 
			this.labelNew.Location = new System.Drawing.Point(12, 16);
			this.labelNew.Name = "labelNew";
			this.labelNew.Size = new System.Drawing.Size(100, 16);
			this.labelNew.Text = "New password:";
			// 
			// newPasswordTextBox
			// 
			this.newPasswordTextBox.Location = new System.Drawing.Point(116, 12);
			this.newPasswordTextBox.Name = "newPasswordTextBox";
			this.newPasswordTextBox.PasswordChar = '*';
			this.newPasswordTextBox.Size = new System.Drawing.Size(160, 20);
			this.newPasswordTextBox.TabIndex = 0;
			// 
			// labelConfirm
			// 
			this.labelConfirm.Location = new System.Drawing.Point(12, 48);
			this.labelConfirm.Name = "labelConfirm";
			this.labelConfirm.Size = new System.Drawing.Size(100, 16);
			this.labelConfirm.Text = "Confirm password:";
			// 
			// confirmTextBox
			// 
			this.confirmTextBox.Location = new System.Drawing.Point(116, 44);
			this.confirmTextBox.Name = "confirmTextBox";
			this.confirmTextBox.PasswordChar = '*';
			this.confirmTextBox.Size = new System.Drawing.Size(160, 20);
			this.confirmTextBox.TabIndex = 1;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(116, 80);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(201, 80);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			// 
			// AudCfgChangePasswordDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(292, 116);
			this.Controls.Add(this.labelNew);
			this.Controls.Add(this.newPasswordTextBox);
			this.Controls.Add(this.labelConfirm);
			this.Controls.Add(this.confirmTextBox);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AudCfgChangePasswordDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		public string Password
		{
			get {return newPasswordTextBox.Text;}
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// The comparison is exact and case-sensitive, so two empty entries match and an empty
			// password is accepted.
			if (!newPasswordTextBox.Text.Equals(confirmTextBox.Text))
			{
				MessageBox.Show("The two passwords do not match.", "Change Password");
				confirmTextBox.Text = "";
				confirmTextBox.Focus();
				return;
			}
			// Unlike Cancel, the OK button has no designer DialogResult, so the OK result is set
			// only here, after a match.
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
