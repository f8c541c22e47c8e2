/*
 * Both buttons carry a DialogResult, so ShowDialog returns OK or Cancel with no handler code.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// Database login: asks for the user name and password that AudCfgOdbcWrapper adds to the
	/// connection string when the data source refuses its stored login.
	/// </summary>
	public class AudCfgLoginDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelUser;
		/// <summary>
		/// The public text boxes let the caller read the entered user name and password after the
		/// dialog closes.
		/// </summary>
		public System.Windows.Forms.TextBox usernameTextBox;
		private System.Windows.Forms.Label labelPassword;
		public System.Windows.Forms.TextBox passwordTextBox;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public AudCfgLoginDialog()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelUser = new System.Windows.Forms.Label();
			this.usernameTextBox = new System.Windows.Forms.TextBox();
			this.labelPassword = new System.Windows.Forms.Label();
			this.passwordTextBox = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelUser
			// 
			this.labelUser.Location = new System.Drawing.Point(12, 16);
			this.labelUser.Name = "labelUser";
			this.labelUser.Size = new System.Drawing.Size(72, 16);
			this.labelUser.Text = "User name:";
			// 
			// usernameTextBox
			// 
			this.usernameTextBox.Location = new System.Drawing.Point(88, 12);
			this.usernameTextBox.Name = "usernameTextBox";
			this.usernameTextBox.Size = new System.Drawing.Size(160, 20);
			this.usernameTextBox.TabIndex = 0;
			// 
			// labelPassword
			// 
			this.labelPassword.Location = new System.Drawing.Point(12, 48);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new System.Drawing.Size(72, 16);
			this.labelPassword.Text = "Password:";
			// 
			// passwordTextBox
			// 
			this.passwordTextBox.Location = new System.Drawing.Point(88, 44);
			this.passwordTextBox.Name = "passwordTextBox";
			this.passwordTextBox.PasswordChar = '*';
			this.passwordTextBox.Size = new System.Drawing.Size(160, 20);
			this.passwordTextBox.TabIndex = 1;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(88, 80);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(173, 80);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			// 
			// AudCfgLoginDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(264, 116);
			this.Controls.Add(this.labelUser);
			this.Controls.Add(this.usernameTextBox);
			this.Controls.Add(this.labelPassword);
			this.Controls.Add(this.passwordTextBox);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AudCfgLoginDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Database Login";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
