/*
 * Dialog that lists security levels 0 to MaxLevel and passes the chosen level and the typed
 * password to the global security manager's Login. OK closes the form only when Login succeeds;
 * Cancel closes it with DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// Asks for the password of a security level; OK succeeds only after the security manager
	/// accepts the login, a wrong password keeps the form open.
	/// </summary>
	internal class AudCfgLoginForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelLevel;
		private System.Windows.Forms.ComboBox levelCombo;
		private System.Windows.Forms.Label labelPassword;
		internal System.Windows.Forms.TextBox passwordTextBox;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public AudCfgLoginForm(int level)
		{
			InitializeComponent();

			// Items are added in order as "0", "1" and so on, so each item's index equals its
			// level; Level relies on this by returning SelectedIndex.
			for (int i = 0; i <= AudCfgSecurityManager.MaxLevel; i++)
			{
				levelCombo.Items.Add(i.ToString());
			}
			levelCombo.SelectedItem = level.ToString();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelLevel = new System.Windows.Forms.Label();
			this.levelCombo = new System.Windows.Forms.ComboBox();
			this.labelPassword = new System.Windows.Forms.Label();
			this.passwordTextBox = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelLevel
			// 
			this.labelLevel.Location = new System.Drawing.Point(12, 16);
			this.labelLevel.Name = "labelLevel";
			this.labelLevel.Size = new System.Drawing.Size(88, 16);
			this.labelLevel.Text = "Security Level:";
			// 
			// levelCombo
			// 
			this.levelCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.levelCombo.Location = new System.Drawing.Point(104, 12);
			this.levelCombo.Name = "levelCombo";
			this.levelCombo.Size = new System.Drawing.Size(48, 21);
			this.levelCombo.TabIndex = 0;
			// 
			// labelPassword
			// 
			this.labelPassword.Location = new System.Drawing.Point(12, 48);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new System.Drawing.Size(88, 16);
			this.labelPassword.Text = "Password:";
			// 
			// passwordTextBox
			// 
			this.passwordTextBox.Location = new System.Drawing.Point(104, 44);
			this.passwordTextBox.Name = "passwordTextBox";
			this.passwordTextBox.PasswordChar = '*';
			this.passwordTextBox.Size = new System.Drawing.Size(160, 20);
			this.passwordTextBox.TabIndex = 1;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(104, 80);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(189, 80);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			// 
			// AudCfgLoginForm
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(280, 116);
			this.Controls.Add(this.labelLevel);
			this.Controls.Add(this.levelCombo);
			this.Controls.Add(this.labelPassword);
			this.Controls.Add(this.passwordTextBox);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AudCfgLoginForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "AUD Configuration Login";
			this.ResumeLayout(false);
		}
		#endregion

		internal int Level
		{
			get {return levelCombo.SelectedIndex;}
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			if (AudCfgSecurityManager.GlobalManager.Login(Level, passwordTextBox.Text))
			{
				AudCfgStatusReporter.GlobalReporter.Report(string.Format("Logged in with security level {0}.", Level));
				DialogResult = DialogResult.OK;
				Close();
			}
			else
			{
				MessageBox.Show("The password is wrong.", "Login Failed");
				// On failure DialogResult stays unset, so the form stays open, with the box
				// emptied and focused for another try.
				passwordTextBox.Text = "";
				passwordTextBox.Focus();
			}
		}
	}
}
