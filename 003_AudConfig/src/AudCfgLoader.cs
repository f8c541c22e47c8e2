/*
 * Opens the configuration UI. It records whether a job file was passed and tries a default login.
 * The login dialog repeats until the level is non-negative or the user cancels. A job file not
 * ending in aud.cfg is opened in the main form before the form is shown. Any exception is shown in
 * a message box and returned through err.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AudConfig
{
	[Guid("58ABD989-A1D0-4542-B9E6-153E4EF13D2A")]
	[ClassInterface(ClassInterfaceType.None)]
	public class AudCfgLoader:IAudCfgLoader
	{
		public AudCfgLoader()
		{
		}

		public bool Load(out string err,string jobCfgFile)
		{
			err="";
			try
			{
				if(jobCfgFile!=null)
				{
					AudCfgDialogHelper.InAcad=true;
				}
				else
				{
					AudCfgDialogHelper.InAcad=false;
				}
				AudCfgSecurityManager.GlobalManager.DefaultLogin();
				while (AudCfgSecurityManager.GlobalManager.LoginLevel < 0)
				{
					AudCfgLoginForm loginForm=new AudCfgLoginForm(9);
					if(AudCfgDialogHelper.ShowDialog(loginForm)!=DialogResult.OK)
					{
						// Cancelling login returns true with an empty err, the same result as a
						// normal close.
						return true;
					}

				}

				AudCfgMainForm4 mainForm=new AudCfgMainForm4();

				if(jobCfgFile!=null&&jobCfgFile.Length>=1&&(!jobCfgFile.ToLower().EndsWith("aud.cfg")))
				{
					mainForm.OpenJobConfigFile(jobCfgFile);
				}
				AudCfgDialogHelper.ShowDialog(mainForm);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message,"AudConfig cannot continue!");
				err=ex.Message;
				return false;
			}
			return true;
		}

		public void OpenCfgDialog()
		{
			string err;
			Load(out err,null);
		}

		public void OpenCfgDialogWithJobFile(string jobCfgFile)
		{
			string err;
			Load(out err,jobCfgFile);
			
		}
	}
}
