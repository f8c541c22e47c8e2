/*
 * Builds the dialogs shown around a copy. MessageDialog lays out a message label above a row of
 * buttons along the bottom edge. The three copy dialogs derive from it: each may add a check box
 * or a progress bar in the gap between the two, and fills the button row through AddButton. Every
 * text is looked up by key through LocalizedStrings, so a missing resource shows the key itself.
 * LogFileWindow stands apart as a plain read-only view of a log's text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OSGeo.Map.BulkCopyManager.Dialog
{
    /// <summary>
    /// A small fixed dialog: a message above a row of buttons.
    /// </summary>
    public class MessageDialog : Form
    {
        /// <summary>
        /// Protected so derived dialogs can change the text after construction, as the progress and
        /// result dialogs do.
        /// </summary>
        protected readonly Label message = new Label();
        protected readonly FlowLayoutPanel buttons = new FlowLayoutPanel();

        public MessageDialog(string title, string text)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(380, 130);
            message.Text = text;
            message.SetBounds(12, 12, 356, 56);
            // Right to left, so the first button added sits at the right edge and later ones line
            // up to its left.
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 36;
            Controls.Add(message);
            Controls.Add(buttons);
        }

        /// <summary>
        /// The text argument is a resource key, not the shown text. Any result other than None
        /// makes the button close a modally shown dialog with that result.
        /// </summary>
        protected Button AddButton(string text, DialogResult result)
        {
            Button button = new Button();
            button.Text = LocalizedStrings.GetString(text);
            button.DialogResult = result;
            buttons.Controls.Add(button);
            return button;
        }
    }

    /// <summary>
    /// Asks before a copy; OK goes on. The user can turn the question off for the dialog's session.
    /// </summary>
    public class BulkCopyStartWarningDialog : MessageDialog
    {
        private readonly CheckBox dontShowAgain = new CheckBox();

        public BulkCopyStartWarningDialog()
            : base(LocalizedStrings.GetString("MessageBox.WarningTitle"), LocalizedStrings.GetString("StartWarning.Message"))
        {
            dontShowAgain.Text = LocalizedStrings.GetString("StartWarning.DontShowAgain");
            dontShowAgain.SetBounds(12, 68, 356, 22);
            Controls.Add(dontShowAgain);
            // Cancel is added first, so it is rightmost and OK stands to its left; as
            // AcceptButton, OK is also chosen by Enter.
            AddButton("Dialog.Cancel", DialogResult.Cancel);
            AcceptButton = AddButton("Dialog.OK", DialogResult.OK);
        }

        /// <summary>
        /// True unless the box is checked; the dialog stores nothing itself and only reports the
        /// choice.
        /// </summary>
        public bool ShowAgain
        {
            get { return !dontShowAgain.Checked; }
        }
    }

    /// <summary>
    /// Shown while a copy runs; Cancel asks the copy to stop.
    /// </summary>
    public class BulkCopyProgressDialog : MessageDialog
    {
        private readonly ProgressBar progress = new ProgressBar();
        private readonly Button cancel;

        public event EventHandler CopyCancelled;

        public BulkCopyProgressDialog()
            : base(LocalizedStrings.GetString("Progress.Title"), LocalizedStrings.GetString("Progress.Preparing"))
        {
            // Removes the title-bar close box, which leaves Cancel as the user's way to ask for a
            // stop.
            ControlBox = false;
            progress.SetBounds(12, 68, 356, 20);
            Controls.Add(progress);
            // With None, a click leaves the dialog open; the handlers of CopyCancelled decide what
            // happens next.
            cancel = AddButton("Dialog.Cancel", DialogResult.None);
            cancel.Click += new EventHandler(cancel_Click);
        }

        /// <summary>
        /// The first feature is copied: the dialog says so and its bar moves.
        /// </summary>
        public void StartCopyData()
        {
            message.Text = LocalizedStrings.GetString("Progress.Copying");
            // Marquee only animates, so nothing here sets the bar's position.
            progress.Style = ProgressBarStyle.Marquee;
        }

        private void cancel_Click(object sender, EventArgs e)
        {
            // Disabled first, so repeated clicks raise CopyCancelled only once.
            cancel.Enabled = false;
            message.Text = LocalizedStrings.GetString("Progress.Cancelling");
            if (CopyCancelled != null)
            {
                CopyCancelled(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Tells how many features were copied.
    /// </summary>
    public class BulkCopyResultInfoDialog : MessageDialog
    {
        public BulkCopyResultInfoDialog()
            : base(LocalizedStrings.GetString("Result.Title"), "")
        {
            AcceptButton = AddButton("Dialog.OK", DialogResult.OK);
        }

        public int CopiedNum
        {
            // The count is the format's first argument; the message stays empty until this is set.
            set { message.Text = string.Format(LocalizedStrings.GetString("BulkCopyForm.CopyCompleteMessge"), value); }
        }
    }

    /// <summary>
    /// Shows the text of a copy's log.
    /// </summary>
    public class LogFileWindow : Form
    {
        private readonly TextBox text = new TextBox();

        public LogFileWindow()
        {
            Text = LocalizedStrings.GetString("Log.Title");
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 320);
            text.Multiline = true;
            // A read-only box still lets the user select and copy the log text.
            text.ReadOnly = true;
            text.ScrollBars = ScrollBars.Both;
            text.Dock = DockStyle.Fill;
            Controls.Add(text);
        }

        public string Log
        {
            set { text.Text = value; }
        }
    }
}
