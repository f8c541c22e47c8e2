// Stand-in for the CAD host's application services (Autodesk.AutoCAD.ApplicationServices): one open
// drawing (its database, transactions and editor), and modal dialogs shown as plain modal forms.
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        private static readonly DocumentCollection documentManager = new DocumentCollection();

        public static DocumentCollection DocumentManager
        {
            get { return documentManager; }
        }

        /// <summary>Shows the form modally; the only overload of this name.</summary>
        public static DialogResult ShowModalDialog(Form formToShow)
        {
            return formToShow.ShowDialog();
        }

        /// <summary>The host opens its help viewer; the stand-in writes the request to standard output.</summary>
        public static void InvokeHelp(string helpFile, string topic)
        {
            Console.WriteLine("Help: " + helpFile + " " + topic);
        }
    }

    public sealed partial class DocumentCollection
    {
        private Document active = new Document();

        public Document MdiActiveDocument
        {
            get { return active; }
        }

        /// <summary>Commands of the stand-in always run in a document's context.</summary>
        public bool IsApplicationContext
        {
            get { return false; }
        }

        /// <summary>Replaces the open drawing with a new empty one (the host's "new drawing").</summary>
        public Document New()
        {
            active = new Document();
            return active;
        }
    }

    public sealed partial class Document
    {
        private readonly Editor editor;
        private readonly Database database = new Database();

        public Document()
        {
            editor = new Editor(this);
        }

        public Editor Editor
        {
            get { return editor; }
        }

        public Database Database
        {
            get { return database; }
        }

        /// <summary>The database's own transaction manager: both share one stack of transactions.</summary>
        public TransactionManager TransactionManager
        {
            get { return database.TransactionManager; }
        }
    }
}
