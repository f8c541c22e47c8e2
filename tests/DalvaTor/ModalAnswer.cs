using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace DalvaTorTests
{
	/// <summary>
	/// Plays the user at the modal windows (message boxes, the SQL form) that a job opens over the
	/// wizard on the test thread: a timer running inside the modal loop records each window's
	/// caption and text, then clicks the next given button. With no answer left it closes the window.
	/// </summary>
	internal sealed class ModalAnswer : IDisposable
	{
		private readonly Timer timer = new Timer();
		private readonly Queue<string> answers;
		public readonly List<string> Captions = new List<string>();
		public readonly List<string> Texts = new List<string>();

		public ModalAnswer(params string[] buttons)
		{
			answers = new Queue<string>(buttons);
			timer.Interval = 100;
			timer.Tick += delegate { answer(); };
			timer.Start();
		}

		private void answer()
		{
			foreach (Form form in Application.OpenForms)
			{
				if (!form.Modal || !form.Visible || form is DalvaTor.DalvaTorForm)
					continue;
				Captions.Add(form.Text);
				FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
				string text = message != null ? (string)message.GetValue(form) : "";
				foreach (Control control in form.Controls)
					if (control is TextBox)
						text += control.Text;
				Texts.Add(text);
				string button = answers.Count > 0 ? answers.Dequeue() : null;
				foreach (Control control in form.Controls)
				{
					if (button != null && control is Button && control.Text.Replace("&", "") == button)
					{
						((Button)control).PerformClick();
						return;
					}
				}
				form.Close();
				return;
			}
		}

		public void Dispose()
		{
			timer.Dispose();
		}
	}
}
