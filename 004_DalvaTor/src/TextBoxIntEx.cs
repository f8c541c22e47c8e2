/*
 * Text box that accepts only decimal digits. It filters typed characters and paste messages in
 * WndProc before the base control sees them. Any other message passes through unchanged.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;

namespace DalvaTor
{
	/// <summary>
	/// Summary description for TextBoxIntEx.
	/// </summary>
	public class TextBoxIntEx : System.Windows.Forms.TextBox
	{
		/// <summary>
		/// Win32 message numbers for a typed character and a paste request.
		/// </summary>
		public const int WM_CHAR  =  0x102;
		public const int WM_PASTE = 0x0302;
	
		public TextBoxIntEx()
		{
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			switch(m.Msg)
			{
				case TextBoxIntEx.WM_CHAR:
				{
					Console.WriteLine(m.WParam);
					// WParam holds the character code. Digits, backspace and the listed control
					// keys reach the base control; any other character is dropped by not passing
					// the message on.
					bool bDigit = ((int)m.WParam >= '0' && (int)m.WParam <= '9');
					bool bBackSpace = ((int) m.WParam == (int)Keys.Back);
					// Ctrl+X, Ctrl+V, Ctrl+Z, Ctrl+C
					bool bCopy_Cut = ((int)m.WParam) == 24 ||
						((int)m.WParam) == 22 ||
						((int)m.WParam) == 26 ||
						((int)m.WParam) == 3;
					if (bDigit || bBackSpace || bCopy_Cut)
					{
						base.WndProc (ref m);
					}
					// Ctrl+A
					if(((int)m.WParam) == 1)
					{
						SelectAll();
						return;
					}
					break;
				}
				case TextBoxIntEx.WM_PASTE:
				{
					IDataObject clipboardData = Clipboard.GetDataObject();
					// Pasting goes ahead only when the clipboard text is all digits. Otherwise
					// Result is set to 0 and the message is swallowed, so nothing is inserted.
					if(clipboardData.GetDataPresent(DataFormats.Text))
					{
						string pasteValue = (String)clipboardData.GetData(DataFormats.Text);
						if(MatchNumber(pasteValue))
						{
							base.WndProc (ref m);
							break;
						}
					}
					m.Result = (IntPtr )0;
					break;
				}
				default:
					base.WndProc (ref m);
					break;
			}
		}

		/// <summary>
		/// Returns false at the first non-digit. An empty string has nothing to reject and returns
		/// true.
		/// </summary>
		private bool MatchNumber(string ClipboardText)
		{
			int ret = 0;
			string validCharStr = "0123456789";
			for(int i = 0; i < ClipboardText.Length; i++)
			{
				ret = validCharStr.IndexOf(ClipboardText[i]);
				if(ret < 0)
					return false;
			}
			return true;
		}
	}
}
