/*
 * A panel of ten password rows, each with a label, a masked disabled box and a "Change ..."
 * button, tied to the PASSW0 to PASSW9 rows of the shared IVariable table. PrepareToDisplay fills
 * and shows only the rows up to the security manager's current level. A button opens the change
 * dialog, writes the new value into the table and reloads the rows. Changes reach the file only
 * when Save calls the table's Save.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace AudConfig {
	/// <summary>
	/// Summary description for AudCfgPasswordPanel.
	/// </summary>
	internal class AudCfgPasswordPanel : UserControl, AudCfgPanel	{
		// Variables		
		private Label[] passwordLabels;
		private TextBox[] passwordBoxes;
		private Button[] modifyButtons;
		
		private System.ComponentModel.Container components = null;

		public AudCfgPasswordPanel() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			createControls();
		}
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			// 
			// AudCfgPasswordPanel
			// 
			this.Name = "AudCfgPasswordPanel";
			this.Size = new System.Drawing.Size(712, 536);
		}
		#endregion

		#region Interface AudCfgPanel 
		public void Init() {
			// A lot of additional initialization should be set here, but we will do that in PrepareToDisplay, in which
			// case we can refresh some table style style for the I-Variable table
		}

		public bool PrepareToDisplay() {
			// Load Data for display
			loadPasswords();
			
			return true;
		}

		public void Save() {			
			saveDataTable();
		}

		/* Host Control Property */
		public Control HostControl {
			get {return this;}
		}
		#endregion

		private void createControls() {
			// The count of ten is also written in loadPasswords and modifyButton_Click, and all
			// three must agree.
			int passwordNum = 10;
			passwordLabels = new Label[passwordNum];
			passwordBoxes = new TextBox[passwordNum];
			modifyButtons = new Button[passwordNum];

			// Locations
			Point lablePoint = new Point(10, 15);
			Point boxPoint = new Point(80, 15);
			Point buttonPoint = new Point(240, 15);
			
			// Sizes
			Size labelSize = new Size(70, 20);
			Size boxSize = new Size(150, 20);
			Size buttonSize = new Size(85, 20);

			// Each row sits 35 pixels below the one before, so row 3 starts at y = 15 + 3 × 35 =
			// 120 and row 9 at 330.
			int vOffset = 35;

			// Generate controls
			for (int i = 0; i<passwordNum; i++) {
				string labelText = string.Format("Password {0} :", i);

				passwordLabels[i] = new Label();
				passwordLabels[i].Location = lablePoint;
				passwordLabels[i].Size = labelSize;
				passwordLabels[i].Text = labelText;
				Controls.Add(passwordLabels[i]);

				passwordBoxes[i] = new TextBox();
				passwordBoxes[i].Location = boxPoint;
				passwordBoxes[i].Size = boxSize;
				passwordBoxes[i].PasswordChar = '*';
				// The boxes are disabled, so a value can only change through the dialog.
				passwordBoxes[i].Enabled = false;
				Controls.Add(passwordBoxes[i]);

				modifyButtons[i] = new Button();
				modifyButtons[i].Location = buttonPoint;
				modifyButtons[i].Size = buttonSize;
				modifyButtons[i].Text = "Change ...";
				// All buttons share one handler, which finds the row by comparing sender with each
				// button in turn.
				modifyButtons[i].Click += new EventHandler(modifyButton_Click);
				Controls.Add(modifyButtons[i]);

				// Shift to next row
				lablePoint.Offset(0, vOffset);
				boxPoint.Offset(0, vOffset);
				buttonPoint.Offset(0, vOffset);
			}
		}

		private void loadPasswords() {
			if (passwordBoxes != null) {
				int totalPasswordNum = 10;

				// Rows 0 through CurrentLevel are shown, so CurrentLevel must stay below ten to
				// index the arrays. With level 2, rows 0 to 2 are filled and rows 3 to 9 are
				// emptied and hidden.
				int currentLevel = AudCfgSecurityManager.GlobalManager.CurrentLevel;
				for (int i=0; i<=currentLevel; i++) {
					string pass = getMainCfgPassword(i);
					passwordBoxes[i].Text = pass;
					
					passwordLabels[i].Visible = true;
					passwordBoxes[i].Visible = true;
					modifyButtons[i].Visible = true;
				}
				for (int i=currentLevel+1; i<totalPasswordNum; i++) {
					// Hidden rows also lose their text, so no higher-level password stays in a
					// box.
					passwordBoxes[i].Text = "";
					
					passwordLabels[i].Visible = false;
					passwordBoxes[i].Visible = false;
					modifyButtons[i].Visible = false;
				}
			}
		}

		protected virtual void saveDataTable() {
			AudCfgIVariableTable.GlabalIVariableTable.Save();
		}

		#region MainConfig Access Method
		private string getMainCfgPassword(int level) {
			DataTable ivTable = AudCfgIVariableTable.GlabalIVariableTable.IVariableTable;
			string passwName = string.Format("PASSW{0}", level);
			// Selects the row whose name is PASSW plus the level, for example PASSW4. The first
			// match is used, so that row must exist.
			string passwSelectString = string.Format("name='{0}'", passwName);
			DataRow[] passwRows = ivTable.Select(passwSelectString);
			return (string)passwRows[0]["value"];
		}

		private void setMainCfgPasswords(int level, string password) {
			DataTable ivTable = AudCfgIVariableTable.GlabalIVariableTable.IVariableTable;
			string passwName = string.Format("PASSW{0}", level);
			string passwSelectString = string.Format("name='{0}'", passwName);
			DataRow[] passwRows = ivTable.Select(passwSelectString);
			// Only the in-memory table changes here; the file is written later by Save.
			passwRows[0]["value"] = password;
			AudCfgStatusReporter.GlobalReporter.Report("Passwords are modified, you can save it to aud.cfg by clicking the \"Save\" button.");
		}

		#endregion
		#region Modify AUD.CFG Password
		private void changePassword(int level) {
			AudCfgChangePasswordDialog chngPwdDlg = new AudCfgChangePasswordDialog(level);
			
			if (AudCfgDialogHelper.ShowDialog(chngPwdDlg) == DialogResult.OK) {
				string newPassword = chngPwdDlg.Password;
					
				setMainCfgPasswords(level, newPassword);
				// Reloading refreshes the box from the table that was just edited.
				loadPasswords();
			}
		}
		#endregion

		private void modifyButton_Click(object sender, System.EventArgs e) {
			int passwordNum = 10;
			for (int i = 0; i<passwordNum; i++) {
				if (sender == modifyButtons[i]) {
					changePassword(i);
					break;
				}
			}
		}

	}
}
