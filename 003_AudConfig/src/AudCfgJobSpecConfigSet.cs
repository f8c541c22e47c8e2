/*
 * A configuration set for a single job. When the base class asks for category nodes, it builds a
 * job-specific IVariable table for jobName and returns the children of that table's category root.
 * The table exists only after getCategoryNodes has run, and CheckDataTable and
 * MainIVariableTable_Changed depend on it.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace AudConfig {
	/// <summary>
	/// Summary description for AudCfgJobSpecConfigSet.
	/// </summary>
	internal class AudCfgJobSpecConfigSet : AudCfgMainConfigSet {
		private AudCfgJobSpecIVariableTable ivTable;
		private string jobName;
		private bool openJob;

		public AudCfgJobSpecConfigSet(string jobName) : base() {
			this.jobName = jobName;
			openJob = true;
		}

		public AudCfgJobSpecConfigSet(string jobName, bool openJob) : base() {
			this.jobName = jobName;
			this.openJob = openJob;
		}

		protected override TreeNodeCollection getCategoryNodes() {
			ivTable = new AudCfgJobSpecIVariableTable(jobName, openJob);
			AudCfgJobSpecCategory jobSpecCategory = new AudCfgJobSpecCategory(ivTable);
			TreeNode category = jobSpecCategory.CreateRootNode();
			return category.Nodes;
		}

		protected override void CloseConfigSet() {
			audCfgMainForm.CloseConfigSet(this);
		}

		public bool CheckDataTable() {
			try {
				// Reading the property is the test. Any exception, including one from a table not
				// yet built, is reported and shown, and false is returned.
				DataTable dt = ivTable.IVariableTable;
			} catch (Exception caught) {
				string reportText = "The IVariable data table can not be loaded!";
				AudCfgStatusReporter.GlobalReporter.Report(reportText);
				
				string msg = caught.Message;
				MessageBox.Show(msg, reportText, MessageBoxButtons.OK);
				return false;
			}
			return true;
		}

		public void MainIVariableTable_Changed(object sender, EventArgs e) {
			if (ivTable!=null)
				ivTable.UpdateMainChange();
		}
	}
}
