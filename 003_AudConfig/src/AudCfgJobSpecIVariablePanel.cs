using System;
using System.Data;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// I:Variables of a job file: the main values overlaid with the job's; a value edited here
	/// overrides the main one for this job ("Override" is Yes).
	/// </summary>
	internal class AudCfgJobSpecIVariablePanel : AudCfgIVariablePanel
	{
		private AudCfgJobSpecIVariableTable ivTable;

		public AudCfgJobSpecIVariablePanel(AudCfgJobSpecIVariableTable ivTable, string name) : base(name)
		{
			this.ivTable = ivTable;
		}

		protected override void saveDataTable()
		{
			ivTable.Save();
		}

		protected override DataTable loadDataTable()
		{
			DataTable table = null;
			try
			{
				table = ivTable.IVariableTable;
			}
			catch (Exception e)
			{
				string caption = "The IVariable data table can not be loaded!";
				AudCfgStatusReporter.GlobalReporter.Report(caption);
				MessageBox.Show(e.Message, caption, MessageBoxButtons.OK);
			}
			return table;
		}
	}
}
