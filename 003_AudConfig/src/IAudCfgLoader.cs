using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AudConfig
{
    /// <summary>
    /// Dravoza configuration loader interface
    /// </summary>
    [Guid("3B9628A8-BD25-47e5-A16B-9536BF3F014B")]
    public interface IAudCfgLoader
    {
		/// <summary>
		/// Open configuration dialog.
		/// </summary>
		void OpenCfgDialog();

		/// <summary>
		/// Open configuration dialog with specifying job file.
		/// </summary>
		void OpenCfgDialogWithJobFile(string jobCfgFile);
    }
}
