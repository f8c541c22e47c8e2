/*
 * Runs underlay commands the way the host does. NewDrawing opens a new drawing and copies the
 * sample files into a fresh temporary folder. Run feeds a command its typed answers on standard
 * input and captures what it writes, while an idle handler gives the caller's answer each newly
 * shown form once. Db, Open, Entities and DefinitionKeys then read the active drawing's objects,
 * each in a read-only transaction of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Tests.Underlay
{
    /// <summary>
    /// Runs the underlay commands as the host does: a new drawing, the answers typed on standard input,
    /// and a modal dialog answered (as a user clicks) once it is shown.
    /// </summary>
    internal static class UnderlaySession
    {
        /// <summary>A new empty drawing and a fresh folder holding copies of 006's sample files.</summary>
        public static string NewDrawing()
        {
            Application.DocumentManager.New();
            string folder = Path.Combine(Path.GetTempPath(), "underlay-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the run folder until a parent holds 006's folder; if none does,
            // Path.GetDirectoryName finally returns null and Path.Combine throws.
            while (!Directory.Exists(Path.Combine(root, "006_AutodeskAutoCADUnderlay")))
                root = Path.GetDirectoryName(root);
            foreach (string sample in Directory.GetFiles(Path.Combine(root, "006_AutodeskAutoCADUnderlay", "sample")))
                File.Copy(sample, Path.Combine(folder, Path.GetFileName(sample)));
            return folder;
        }

        /// <summary>Runs the command with the typed lines; returns what it wrote.</summary>
        public static string Run(Action command, string lines, Action<Form> answerDialog = null)
        {
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            StringWriter written = new StringWriter();
            // Idle fires again and again while a dialog stays open, so the set keeps each form
            // from being answered twice.
            HashSet<Form> answered = new HashSet<Form>();
            EventHandler idle = (sender, e) =>
            {
                // The last visible open form is taken as the topmost one, the dialog most recently
                // shown.
                Form dialog = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (dialog != null && answerDialog != null && answered.Add(dialog))
                {
                    answerDialog(dialog);
                }
            };
            Console.SetIn(new StringReader(lines));
            Console.SetOut(written);
            System.Windows.Forms.Application.Idle += idle;
            try
            {
                command();
            }
            finally
            {
                // Unhooking idle and restoring both console streams in finally keeps later tests
                // on the real console even when the command throws.
                System.Windows.Forms.Application.Idle -= idle;
                Console.SetIn(input);
                Console.SetOut(output);
            }
            return written.ToString();
        }

        public static T Control<T>(Form dialog, string name) where T : Control
        {
            return (T)dialog.Controls.Find(name, true).Single();
        }

        public static void Click(Form dialog, string button)
        {
            Control<Button>(dialog, button).PerformClick();
        }

        public static Database Db
        {
            get { return Application.DocumentManager.MdiActiveDocument.Database; }
        }

        public static T Open<T>(ObjectId id) where T : DBObject
        {
            using (Transaction trans = Db.TransactionManager.StartTransaction())
            {
                return (T)trans.GetObject(id, OpenMode.ForRead);
            }
        }

        public static List<T> Entities<T>() where T : Entity
        {
            // Opens the current space record and each entity it lists, keeping those of type T.
            return Open<BlockTableRecord>(Db.CurrentSpaceId).Select(id => Open<Entity>(id)).OfType<T>().ToList();
        }

        /// <summary>The keys of the definitions of that type (none when its dictionary is missing).</summary>
        public static List<string> DefinitionKeys(Type definitionType)
        {
            DBDictionary nod = Open<DBDictionary>(Db.NamedObjectsDictionaryId);
            string key = UnderlayDefinition.GetDictionaryKey(definitionType);
            // A drawing with no definitions of this type has no such key, so an empty list is
            // returned before GetAt can fail.
            if (!nod.Contains(key))
                return new List<string>();
            return Open<DBDictionary>(nod.GetAt(key)).Select(e => e.Key).ToList();
        }
    }
}
