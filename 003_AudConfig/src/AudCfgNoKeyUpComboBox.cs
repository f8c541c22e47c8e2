namespace AudConfig
{
	using System.Windows.Forms;

    /// <summary>
    /// To solve the problem in the AudCfgComboBoxColumn, base on Microsoft's bug report
    /// http://support.microsoft.com/support/kb/articles/Q292/2/90.ASP
    /// </summary>
	public class AudCfgNoKeyUpComboBox:System.Windows.Forms.ComboBox
	{
		private const int WM_KEYUP=0x101;

		public AudCfgNoKeyUpComboBox()
		{
			// Drop-down list style allows picking only listed values, not free text.
			this.DropDownStyle=ComboBoxStyle.DropDownList;
		}

		protected override void WndProc(ref System.Windows.Forms.Message message)
		{

			// Key-up messages are swallowed so the grid's combo column does not misbehave on them.
			if(message.Msg==WM_KEYUP)
			{
				return;
			}
			base.WndProc(ref message);
		}

	}
}
