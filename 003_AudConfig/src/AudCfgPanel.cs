using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// Interface of tree node hosted panel.
	/// </summary>
	interface AudCfgPanel
	{
		/// <summary>
		/// Common init.
		/// </summary>
		void Init();

		/// <summary>
		/// Prepare to display.
		/// </summary>
		bool PrepareToDisplay();

		/// <summary>
		/// Save.
		/// </summary>
		void Save();

		/// <summary>
		/// Host control.
		/// </summary>
		Control HostControl
		{
			// Read-only; the panel supplies the control shown when its tree node is selected.
			get;
		}
	}
}
