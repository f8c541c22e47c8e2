using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// Shows messages in the main form's status bar; without a status bar the messages are
	/// dropped.
	/// </summary>
	internal class AudCfgStatusReporter
	{
		public static AudCfgStatusReporter GlobalReporter = new AudCfgStatusReporter();

		private StatusBar statusBar;

		public AudCfgStatusReporter()
		{
		}

		public void SetStatusBar(StatusBar statusBar)
		{
			this.statusBar = statusBar;
		}

		public void Report(string message)
		{
			if (statusBar != null && !statusBar.IsDisposed)
			{
				statusBar.Text = message;
				statusBar.Update();
			}
		}
	}
}
