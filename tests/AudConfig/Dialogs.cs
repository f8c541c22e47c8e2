using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace Tests.AudConfig
{
    /// <summary>
    /// Answers the modal dialogs that open while a job runs, as a user would: each new modal form
    /// gets the next answer (posted to the message loop, so an answer may open further dialogs);
    /// without answers left, a dialog is cancelled. Seen lists "caption: text" of each dialog.
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        public readonly List<string> Seen = new List<string>();
        private readonly Queue<Action<Form>> answers;
        private readonly HashSet<Form> handled = new HashSet<Form>();
        private readonly Timer timer = new Timer();

        public Dialogs(params Action<Form>[] answers)
        {
            this.answers = new Queue<Action<Form>>(answers);
            timer.Interval = 50;
            timer.Tick += delegate { answerDialogs(); };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }

        private void answerDialogs()
        {
            foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
            {
                if (form.Modal && form.Visible && handled.Add(form))
                {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    Seen.Add(form.Text + ": " + (text == null ? "" : text.GetValue(form)));
                    Action<Form> answer = answers.Count > 0 ? answers.Dequeue() : Press(DialogResult.Cancel);
                    form.BeginInvoke(new MethodInvoker(delegate { answer(form); }));
                }
            }
        }

        public static Action<Form> Press(DialogResult result)
        {
            return delegate(Form form) { form.DialogResult = result; };
        }

        /// <summary>Fills the dialog's controls, then presses its accept button.</summary>
        public static Action<Form> Accept<T>(Action<T> fill) where T : Form
        {
            return delegate(Form form) { fill((T)form); ((Button)form.AcceptButton).PerformClick(); };
        }

        /// <summary>Types a path into a file dialog (the box beside "File name:") and presses Open or Save.</summary>
        public static Action<Form> File(string path)
        {
            return delegate(Form form)
            {
                Control label = Find(form, c => c.Text == "File name:" ? c : null);
                Control name = null;
                foreach (Control c in label.Parent.Controls)
                {
                    if (c.GetType() == typeof(ComboBox) && (name == null || System.Math.Abs(c.Top - label.Top) < System.Math.Abs(name.Top - label.Top)))
                    {
                        name = c;
                    }
                }
                name.Text = path;
                ((Button)Find(form, c => c is Button && (c.Text == "Open" || c.Text == "Save") ? c : null)).PerformClick();
            };
        }

        public static Control Find(Control parent, Func<Control, Control> match)
        {
            foreach (Control child in parent.Controls)
            {
                Control found = match(child) ?? Find(child, match);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>A private field of the part's classes, as the form's own code reaches it.</summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>Calls a private handler or method of the part's classes.</summary>
        public static object Call(object owner, string name, params object[] args)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (method != null)
                {
                    return method.Invoke(owner, args);
                }
            }
            throw new MissingMethodException(owner.GetType().Name, name);
        }
    }

    static class FormCollectionExtensions
    {
        public static IEnumerable<Form> Cast(this FormCollection forms)
        {
            foreach (Form form in forms)
            {
                yield return form;
            }
        }
    }
}
