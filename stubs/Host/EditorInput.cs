// Stand-in for the CAD host's command-line editor (Autodesk.AutoCAD.EditorInput): each prompt writes its
// message to standard output and reads its answer as one line of standard input. An empty line takes the
// default; a line "*cancel*" or the end of input cancels.
using System;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        None = 5000,
        Modeless = 5027,
        Other = -5999,
        OK = 5100,
        Keyword = -5005,
        Cancel = -5002,
        Error = -5001
    }

    public partial class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; private set; }
        public string StringResult { get; private set; }
    }

    public sealed partial class Editor
    {
        public const string CancelAnswer = "*cancel*";

        /// <summary>Writes the prompt and reads one answer; null when the user cancels.</summary>
        internal static string ReadAnswer(string message)
        {
            Console.Write(message);
            string line = Console.In.ReadLine();
            if (line == null || line.Trim() == CancelAnswer)
            {
                Console.WriteLine(CancelAnswer);
                return null;
            }
            Console.WriteLine(line);
            return line.Trim();
        }

        public PromptResult GetString(string message)
        {
            string answer = ReadAnswer(message);
            if (answer == null)
                return new PromptResult(PromptStatus.Cancel, null);
            return new PromptResult(PromptStatus.OK, answer);
        }

        public void WriteMessage(string message)
        {
            Console.Write(message);
        }

        public void WriteMessage(string message, params object[] parameter)
        {
            Console.Write(message, parameter);
        }
    }
}
