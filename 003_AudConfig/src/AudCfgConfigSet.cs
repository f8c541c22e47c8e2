using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// General interface of configurate set.
	/// </summary>
	interface AudCfgConfigSet
	{
		/// <summary>
		/// Init.
		/// </summary>
		void Init();

		/// <summary>
		/// Save.
		/// </summary>
		void Save();

		/// <summary>
		/// Update security level.
		/// </summary>
		void UpdateSecurityLevel();

		/// <summary>
		/// Control hosted in the dialog for this set; only a getter, so implementers own its
		/// creation.
		/// </summary>
		Control HostControl
		{
			get;
		}
    }
}
