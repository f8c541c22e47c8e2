using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests.BulkCopy
{
    /// <summary>
    /// Plays the user on modal forms: each step waits until a form it matches is shown, then acts on it,
    /// in order. A failing step, or a step still waiting after half a minute, closes every form and fails the test.
    /// </summary>
    internal sealed class FormDriver
    {
        private readonly Queue<KeyValuePair<Func<Form, bool>, Action<Form>>> steps = new Queue<KeyValuePair<Func<Form, bool>, Action<Form>>>();
        private readonly List<Timer> timers = new List<Timer>();
        private Exception failure;
        private DateTime deadline;

        /// <summary>
        /// Starts a new timer for the next step: a timer does not tick again while its tick runs, and a
        /// step may wait in a modal form of its own.
        /// </summary>
        private void Arm()
        {
            Timer timer = new Timer { Interval = 50 };
            timers.Add(timer);
            timer.Tick += delegate
            {
                if (steps.Count == 0)
                {
                    return;
                }
                List<Form> forms = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
                if (failure != null || DateTime.Now > deadline)
                {
                    failure = failure ?? new TimeoutException("No form for the next step; open: " + string.Join(", ", forms.Select(f => f.GetType().Name + "[" + string.Join("|", All(f).OfType<Button>().Select(b => b.Text + b.Visible)) + "]")));
                    steps.Clear();
                    forms.Reverse();
                    forms.ForEach(f => f.Close());
                    return;
                }
                // Only the topmost form is the user's: a form under a dialog that is still open waits.
                Form form = forms.LastOrDefault();
                if (form != null && steps.Peek().Key(form))
                {
                    timer.Stop();
                    Arm();
                    try
                    {
                        steps.Dequeue().Value(form);
                    }
                    catch (Exception e)
                    {
                        failure = failure ?? e;
                        steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => false, null));
                    }
                }
            };
            timer.Start();
        }

        public FormDriver When<T>(Func<T, bool> ready, Action<T> act) where T : Form
        {
            steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is T && ready((T)f), f => act((T)f)));
            return this;
        }

        public FormDriver On<T>(Action<T> act) where T : Form
        {
            return When<T>(f => true, act);
        }

        /// <summary>Clicks a button of the message box that is shown.</summary>
        public FormDriver Answer(string button)
        {
            steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f.GetType().Name == "MessageBoxForm" && All(f).OfType<Button>().Any(b => b.Text == button && b.Visible), f => Click(f, button)));
            return this;
        }

        /// <summary>Types the file name into the file dialog that is shown and clicks its button.</summary>
        public FormDriver File(string path, string button)
        {
            steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f.GetType().Name == "DialogForm", f =>
            {
                All(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                Click(f, button);
            }));
            return this;
        }

        public static void Click(Control form, string text)
        {
            All(form).OfType<Button>().First(b => b.Text == text && b.Visible).PerformClick();
        }

        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls.Cast<Control>().ToList())
            {
                yield return child;
                foreach (Control grandChild in All(child))
                {
                    yield return grandChild;
                }
            }
        }

        public static T Get<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>Runs start (which shows a modal form) while the steps play.</summary>
        public void Run(Action start)
        {
            deadline = DateTime.Now.AddSeconds(30);
            Arm();
            try
            {
                start();
            }
            finally
            {
                timers.ForEach(t => t.Stop());
            }
            if (failure != null)
            {
                throw new Exception("A step failed: " + failure.Message, failure);
            }
            Assert.True(steps.Count == 0, steps.Count + " steps were not played");
        }
    }
}
