/*
 * Sub-panel for a combo column. LoadSubPanel copies the part's values into the list box, the Add
 * and Remove buttons change only the list, and SaveSubPanel replaces the part's values with the
 * list. Edits reach the part only through SaveSubPanel, after LoadSubPanel has set the part.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// AudCfgXmlMaterialComboSubPanel edits the list of values of a combo column.
	/// </summary>
	internal class AudCfgXmlMaterialComboSubPanel : System.Windows.Forms.UserControl, AudCfgXmlSubPanel
	{
		private System.Windows.Forms.Label label1;
		internal System.Windows.Forms.TextBox valueTextBox;
		internal System.Windows.Forms.Button buttonAdd;
		internal System.Windows.Forms.Button buttonRemove;
		internal System.Windows.Forms.ListBox valueListBox;

		private AudCfgXmlMaterialComboColumnPart part;

		public AudCfgXmlMaterialComboSubPanel()
		{
			InitializeComponent();
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.valueTextBox = new System.Windows.Forms.TextBox();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.valueListBox = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(160, 16);
			this.label1.Text = "Combo values:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// valueTextBox
			// 
			this.valueTextBox.Location = new System.Drawing.Point(8, 24);
			this.valueTextBox.Name = "valueTextBox";
			this.valueTextBox.Size = new System.Drawing.Size(160, 20);
			this.valueTextBox.TabIndex = 0;
			// 
			// buttonAdd
			// 
			this.buttonAdd.Location = new System.Drawing.Point(176, 23);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.TabIndex = 1;
			this.buttonAdd.Text = "Add";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// valueListBox
			// 
			this.valueListBox.Location = new System.Drawing.Point(8, 52);
			this.valueListBox.Name = "valueListBox";
			this.valueListBox.Size = new System.Drawing.Size(160, 108);
			this.valueListBox.TabIndex = 2;
			// 
			// buttonRemove
			// 
			this.buttonRemove.Location = new System.Drawing.Point(176, 52);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.TabIndex = 3;
			this.buttonRemove.Text = "Remove";
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// AudCfgXmlMaterialComboSubPanel
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this.valueTextBox);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.valueListBox);
			this.Controls.Add(this.buttonRemove);
			this.Name = "AudCfgXmlMaterialComboSubPanel";
			this.Size = new System.Drawing.Size(300, 200);
			this.ResumeLayout(false);
		}
		#endregion

		public void LoadSubPanel(AudCfgXmlMaterialColumnPart part)
		{
			// The cast throws if the part is not a combo part, so the column's type must be Combo.
			this.part = (AudCfgXmlMaterialComboColumnPart)part;
			valueListBox.Items.Clear();
			valueListBox.Items.AddRange(this.part.Values);
			valueTextBox.Text = "";
		}

		public void SaveSubPanel()
		{
			part.Clear();
			// Clearing and then re-adding in list order drops the removed values and keeps the
			// on-screen order.
			foreach (string val in valueListBox.Items)
			{
				part.Add(val);
			}
		}

		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			string val = valueTextBox.Text.Trim();
			// Blank and repeated values are not added.
			if (AudCfgStringHelper.IsValidString(val) && !valueListBox.Items.Contains(val))
			{
				valueListBox.Items.Add(val);
				valueTextBox.Text = "";
			}
		}

		private void buttonRemove_Click(object sender, System.EventArgs e)
		{
			if (valueListBox.SelectedIndex >= 0)
			{
				valueListBox.Items.RemoveAt(valueListBox.SelectedIndex);
			}
		}
	}
}
