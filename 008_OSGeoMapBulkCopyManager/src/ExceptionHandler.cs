using System;
using System.Windows.Forms;

namespace ExceptionHandler
{
    /// <summary>
    /// Tells the user of messages, warnings and errors in message boxes, and writes each to standard output.
    /// </summary>
    public static class Handler
    {
        private const string Caption = "Bulk Copy";

        public static void LogMessage(string message)
        {
            Console.WriteLine(message);
            MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void Push(Exception exception)
        {
            Console.WriteLine("Error: " + exception.Message);
            MessageBox.Show(exception.Message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// True when the user answers Yes.
        /// </summary>
        public static bool Warn(string message)
        {
            Console.WriteLine(message);
            return MessageBox.Show(message, Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
        }
    }
}
