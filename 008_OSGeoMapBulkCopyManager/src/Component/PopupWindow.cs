using System;
using System.Drawing;
using System.Windows.Forms;

namespace OSGeo.Map.BulkCopyManager.Component
{
    /// <summary>
    /// A borderless list of names shown under a tree node; a click on a name chooses it.
    /// </summary>
    public class PopupWindow : Form
    {
        private readonly ListBox list = new ListBox();
        private string selectedValue = "";
        private bool activate;

        public event EventHandler SelectedValueChanged;

        public PopupWindow()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
            list.Dock = DockStyle.Fill;
            list.IntegralHeight = false;
            list.Click += new EventHandler(list_Click);
            Controls.Add(list);
        }

        /// <summary>
        /// The chosen name; "" when none is chosen.
        /// </summary>
        public string SelectedValue
        {
            get { return selectedValue; }
        }

        public string[] Values
        {
            get
            {
                string[] values = new string[list.Items.Count];
                list.Items.CopyTo(values, 0);
                return values;
            }
            set
            {
                selectedValue = "";
                list.Items.Clear();
                list.Items.AddRange(value);
                Size = new Size(160, Math.Min(value.Length, 10) * list.ItemHeight + 6);
            }
        }

        /// <summary>
        /// Shows the list; without activate the window keeps the focus where it is.
        /// </summary>
        public void Show(bool activate)
        {
            this.activate = activate;
            Show();
        }

        protected override bool ShowWithoutActivation
        {
            get { return !activate; }
        }

        private void list_Click(object sender, EventArgs e)
        {
            if (list.SelectedIndex >= 0)
            {
                selectedValue = list.SelectedItem.ToString();
                if (SelectedValueChanged != null)
                {
                    SelectedValueChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
