using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// Reports the steps of a long operation in the status bar, with the wait cursor shown from
	/// StartProgress to EndProgress.
	/// </summary>
	internal class AudCfgProgressReporter
	{
		public static AudCfgProgressReporter GlobalReporter = new AudCfgProgressReporter();

		public AudCfgProgressReporter()
		{
		}

		public void StartProgress(string message)
		{
			Cursor.Current = Cursors.WaitCursor;
			AudCfgStatusReporter.GlobalReporter.Report(message);
		}

		public void UpdateProgress(string message)
		{
			AudCfgStatusReporter.GlobalReporter.Report(message);
		}

		public void EndProgress(string message)
		{
			AudCfgStatusReporter.GlobalReporter.Report(message);
			Cursor.Current = Cursors.Default;
		}
	}
}
