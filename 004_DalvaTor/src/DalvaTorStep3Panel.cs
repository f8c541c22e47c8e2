/*
 * Wizard step that lets the user edit the list of tracked database fields stored in configData's
 * "Field" table. The list box shows field ids; selecting one loads its type into the combo box,
 * and changing the combo writes the type back for the selected field. Add and Remove change
 * configData first and then the list. A hidden text box is laid over the selected item for
 * in-place renaming, committed on Enter or on losing focus and cancelled on Escape. Show SQL
 * builds table-creation SQL from the field XML through the ODBC provider and shows it in a modal
 * dialog.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.ComponentModel;

namespace DalvaTor
{
	/// <summary>
	/// Summary description for Step3Panel.
	/// </summary>
	public class DalvaTorStep3Panel : DalvaTorStepPanel
	{
		private System.Windows.Forms.ComboBox cmbType;
		private System.Windows.Forms.ListBox listField;
		private System.Windows.Forms.Button btnAddField;
		private System.Windows.Forms.Button btnRemoveField;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panelTitle;
		private DalvaTorTitlePanel dalvaTorTitlePanel;
		/// <summary>
		/// Hidden in-place editor for the selected field id; editSelectedItem shows it and
		/// FocusOver or EditOver hide it.
		/// </summary>
		private System.Windows.Forms.TextBox tbField;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label labelCondition1;
		private System.Windows.Forms.Label labelCondition2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btnShowSQL;		

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DalvaTorStep3Panel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			dalvaTorTitlePanel.SetTitle("Database Fields", "What data items would you like to track with Project Explorer?");
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listField = new System.Windows.Forms.ListBox();
			this.tbField = new System.Windows.Forms.TextBox();
			this.cmbType = new System.Windows.Forms.ComboBox();
			this.btnAddField = new System.Windows.Forms.Button();
			this.btnRemoveField = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.dalvaTorTitlePanel = new DalvaTor.DalvaTorTitlePanel();
			this.panelTitle = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.labelCondition1 = new System.Windows.Forms.Label();
			this.labelCondition2 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.btnShowSQL = new System.Windows.Forms.Button();
			this.panelTitle.SuspendLayout();
			this.SuspendLayout();
			// 
			// listField
			// 
			this.listField.AllowDrop = true;
			this.listField.Location = new System.Drawing.Point(8, 72);
			this.listField.Name = "listField";
			this.listField.Size = new System.Drawing.Size(192, 303);
			this.listField.TabIndex = 0;
			this.listField.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.listField_KeyPress);
			this.listField.DoubleClick += new System.EventHandler(this.listField_DoubleClick);
			this.listField.SelectedIndexChanged += new System.EventHandler(this.listField_SelectedIndexChanged);
			// 
			// tbField
			// 
			this.tbField.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbField.Location = new System.Drawing.Point(240, 384);
			this.tbField.Name = "tbField";
			this.tbField.Size = new System.Drawing.Size(224, 20);
			this.tbField.TabIndex = 6;
			this.tbField.Text = "";
			this.tbField.Visible = false;
			this.tbField.LostFocus += new System.EventHandler(this.FocusOver);
			this.tbField.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.EditOver);
			// 
			// cmbType
			// 
			this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbType.Items.AddRange(new object[] {
															"Text",
															"Date",
															"Number",
															"Boolean"});
			this.cmbType.Location = new System.Drawing.Point(224, 88);
			this.cmbType.Name = "cmbType";
			this.cmbType.Size = new System.Drawing.Size(121, 21);
			this.cmbType.TabIndex = 1;
			this.cmbType.SelectedIndexChanged += new System.EventHandler(this.cmbType_SelectedIndexChanged);
			// 
			// btnAddField
			// 
			this.btnAddField.Location = new System.Drawing.Point(8, 392);
			this.btnAddField.Name = "btnAddField";
			this.btnAddField.Size = new System.Drawing.Size(80, 23);
			this.btnAddField.TabIndex = 2;
			this.btnAddField.Text = "Add Field";
			this.btnAddField.Click += new System.EventHandler(this.btnAddField_Click);
			// 
			// btnRemoveField
			// 
			this.btnRemoveField.Location = new System.Drawing.Point(112, 392);
			this.btnRemoveField.Name = "btnRemoveField";
			this.btnRemoveField.Size = new System.Drawing.Size(88, 23);
			this.btnRemoveField.TabIndex = 3;
			this.btnRemoveField.Text = "Remove Field";
			this.btnRemoveField.Click += new System.EventHandler(this.btnRemoveField_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(224, 72);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "Field Type";
			// 
			// dalvaTorTitlePanel
			// 
			this.dalvaTorTitlePanel.AutoScroll = true;
			this.dalvaTorTitlePanel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.dalvaTorTitlePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dalvaTorTitlePanel.Enabled = false;
			this.dalvaTorTitlePanel.Location = new System.Drawing.Point(0, 0);
			this.dalvaTorTitlePanel.Name = "dalvaTorTitlePanel";
			this.dalvaTorTitlePanel.Size = new System.Drawing.Size(640, 64);
			this.dalvaTorTitlePanel.TabIndex = 0;
			// 
			// panelTitle
			// 
			this.panelTitle.Controls.Add(this.dalvaTorTitlePanel);
			this.panelTitle.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTitle.Location = new System.Drawing.Point(0, 0);
			this.panelTitle.Name = "panelTitle";
			this.panelTitle.Size = new System.Drawing.Size(640, 64);
			this.panelTitle.TabIndex = 7;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(208, 136);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(376, 32);
			this.label2.TabIndex = 8;
			this.label2.Text = "This list of fields specified here will determine the columns defined for the EV_W" +
				"ORK_TABLE table, which resides under the AUD System DSN.";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(208, 184);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(360, 16);
			this.label3.TabIndex = 9;
			this.label3.Text = "In order for the wizard to setup this table automatically:";
			// 
			// labelCondition1
			// 
			this.labelCondition1.Location = new System.Drawing.Point(224, 208);
			this.labelCondition1.Name = "labelCondition1";
			this.labelCondition1.Size = new System.Drawing.Size(344, 16);
			this.labelCondition1.TabIndex = 10;
			this.labelCondition1.Text = "You must have table creation permission to the AUD System DSN.";
			// 
			// labelCondition2
			// 
			this.labelCondition2.Location = new System.Drawing.Point(224, 224);
			this.labelCondition2.Name = "labelCondition2";
			this.labelCondition2.Size = new System.Drawing.Size(384, 32);
			this.labelCondition2.TabIndex = 11;
			this.labelCondition2.Text = "If an existing table is being updated and it currently contains data, that data m" +
				"ay need to be temporarily removed in order to change the table schema.";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(208, 272);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(400, 56);
			this.label4.TabIndex = 12;
			this.label4.Text = "If you have further problems creating this table, contact your database administr" +
				"ator for help. The \"Show SQL\" button below will display the required SQL syntax" +
				" needed to generate the required tables. Use this to help manually generate the" +
				" tables directly in your DBMS.";
			// 
			// btnShowSQL
			// 
			this.btnShowSQL.Location = new System.Drawing.Point(376, 344);
			this.btnShowSQL.Name = "btnShowSQL";
			this.btnShowSQL.Size = new System.Drawing.Size(88, 23);
			this.btnShowSQL.TabIndex = 13;
			this.btnShowSQL.Text = "Show SQL...";
			this.btnShowSQL.Click += new System.EventHandler(this.btnShowSQL_Click);
			// 
			// DalvaTorStep3Panel
			// 
			this.Controls.Add(this.btnShowSQL);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.labelCondition2);
			this.Controls.Add(this.labelCondition1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.panelTitle);
			this.Controls.Add(this.tbField);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnRemoveField);
			this.Controls.Add(this.btnAddField);
			this.Controls.Add(this.cmbType);
			this.Controls.Add(this.listField);
			this.Name = "DalvaTorStep3Panel";
			this.Size = new System.Drawing.Size(640, 432);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.form_Paint);
			this.panelTitle.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Draws a small black square as a bullet left of each condition label, centred half a
		/// label height left of and below its top-left corner. If PreferredHeight is 16,
		/// labelCondition1 at (224,208) gives (216,216), and the 3x3 square covers 215 to 217 on
		/// both axes.
		/// </summary>
		private void form_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Point[] points = new Point[2];
			SolidBrush brush = new SolidBrush(Color.Black);
			points[0] = labelCondition1.Location;
			points[0].Offset(-labelCondition1.PreferredHeight / 2, labelCondition1.PreferredHeight / 2);
			points[1] = labelCondition2.Location;
			points[1].Offset(-labelCondition2.PreferredHeight / 2, labelCondition2.PreferredHeight / 2);
			for(int i = 0; i < 2; i++)
				g.FillRectangle(brush, points[i].X - 1, points[i].Y - 1, 3, 3);
			// A new brush is created on every paint, so it is released here each time.
			brush.Dispose();
		}

		/// <summary>
		/// UpdateFieldList clears the list, which leaves nothing selected, so whenever fields exist
		/// the first one is selected and its type loaded. navigateToSelectedField runs while no
		/// list item is selected yet, so cmbType_SelectedIndexChanged skips writing back.
		/// </summary>
		public override bool SteppingInFromPrior() 
		{
			UpdateFieldList();

			if(listField.Items.Count > 0)
			{
                if(listField.SelectedItem == null)
				{
					navigateToSelectedField(listField.Items[0].ToString());
					listField.SelectedItem = listField.Items[0];
				}
			}
			else
				btnRemoveField.Enabled = false;

			return true;
		}

		/// <summary>
		/// Returns true without checking anything, so the wizard can always leave this step in
		/// either direction.
		/// </summary>
		public override bool SteppingOutToNext()
		{
			return true;
		}

		public override bool SteppingOutToPrior()
		{
			return true;
		}

		/// <summary>
		/// Adds one list entry per row of the "Field" table, taken from its id column, in row
		/// order.
		/// </summary>
		public void UpdateFieldList()
		{
			listField.Items.Clear();
			DataTable fieldTable = configData.FieldSet.Tables["Field"];
			foreach (DataRow row in fieldTable.Rows)
			{
				listField.Items.Add(row["id"].ToString());
			}	
		}

		private void listField_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(listField.SelectedItem != null)
			{
				navigateToSelectedField(listField.SelectedItem.ToString());
			}
		}

		/// <summary>
		/// FindString matches the start of an item and ignores case. A type matching no item gives
		/// -1, which clears the combo. Setting SelectedIndex raises cmbType_SelectedIndexChanged,
		/// which writes the type back for whichever field the list currently has selected.
		/// </summary>
		private void navigateToSelectedField(string id)
		{
			string type = configData.GetFieldType(id);

			int typeIndex = cmbType.FindString(type);
			cmbType.SelectedIndex = typeIndex;

			tbField.Text = id;
		}

		private void cmbType_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboBox cb = (ComboBox)sender;
			// Both selections are required, so clearing the combo or having no selected field
			// never changes configData.
			if(cb.SelectedIndex != -1 && listField.SelectedIndex != -1)
			{
				string typeValue = cb.SelectedItem.ToString();
				string fieldValue = listField.SelectedItem.ToString();
		
				configData.ModifyFieldType(fieldValue, typeValue);
			}
		}

		/// <summary>
		/// Removes the field from configData, then from the list, and selects the item that moved
		/// into the removed slot, wrapping to the first. With 3 items, removing index 1 keeps 1 % 2
		/// = 1, and removing index 2 gives 2 % 2 = 0.
		/// </summary>
		private void btnRemoveField_Click(object sender, System.EventArgs e)
		{
			int selIndex = listField.SelectedIndex;

			if(selIndex != -1)
			{
				configData.RemoveField(listField.SelectedItem.ToString());
				listField.Items.RemoveAt(selIndex);

				if(listField.Items.Count > 0)
				{
					selIndex %= listField.Items.Count;
					listField.SelectedIndex = selIndex;
				}
				else
				{
					// With the list empty, the cleared combo is ignored by the guard in
					// cmbType_SelectedIndexChanged.
					cmbType.SelectedIndex = -1;
					btnRemoveField.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Tries NEW_FIELD0, NEW_FIELD1 and so on until the id has no row and CheckFieldName
		/// accepts the header. The header is always the same as the id. If only NEW_FIELD0 exists,
		/// NEW_FIELD1 is used.
		/// </summary>
		private void btnAddField_Click(object sender, System.EventArgs e)
		{
			int count = 0;
			string newField;
			string newHeader;
			do
			{
				newField = string.Format("NEW_FIELD{0}", count);
				newHeader = newField;
				count++;
			}while(configData.GetFieldRowById(newField) != null || !configData.CheckFieldName(newHeader));

			configData.NewField(newField, newHeader);
			listField.Items.Add(newField);
			// Selecting the new entry also raises listField_SelectedIndexChanged, which loads its
			// type.
			listField.SelectedIndex = listField.FindStringExact(newField);
			btnRemoveField.Enabled = true;

			navigateToSelectedField(newField);
		}
		
		/// <summary>
		/// If focus moved to another control in the same window, the rename is attempted and the
		/// box stays open when it fails. If the whole window lost focus, the box closes without
		/// renaming.
		/// </summary>
		private void FocusOver(object sender, System.EventArgs e)
		{
			if(tbField.Visible)
			{
				if(this.TopLevelControl.ContainsFocus)
				{
					if(RenameFieldId())
						tbField.Hide();
				}
				else
				{
					tbField.Hide();
				}
			}
		}

		private void EditOver(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Enter key
			if(e.KeyChar == '\r')
			{
				// FocusOver is detached while committing, so focus changes from the error message
				// box or from hiding the box do not start a second rename. It is reattached
				// afterwards.
				tbField.LostFocus -= new EventHandler(FocusOver);
				if(RenameFieldId())
					tbField.Hide();
				tbField.LostFocus += new EventHandler(FocusOver);
			}
			// Esc key
			else if(e.KeyChar == (char)Keys.Escape)
			{
				// Escape closes the editor and keeps the old id, with FocusOver detached for the
				// same reason as Enter.
				tbField.LostFocus -= new EventHandler(FocusOver);
				tbField.Hide();
				tbField.LostFocus += new EventHandler(FocusOver);
			}
		}

		/// <summary>
		/// Item rectangles are relative to the list box, so the list's Left and Top are added to
		/// place the editor in this panel's coordinates. If items are 13 pixels high, item 0 puts
		/// the box at (16, 78) with width 188.
		/// </summary>
		private void editSelectedItem(object sender)
		{
			if(listField.SelectedIndex != -1)
			{
				ListBox lb = (ListBox)sender;
				Rectangle rec = lb.GetItemRectangle(listField.SelectedIndex);
				// The cast holds because every entry is added as a string.
				string item = (string)lb.Items[listField.SelectedIndex];
		
				tbField.Location = new Point(rec.X + lb.Left + 8, rec.Y + lb.Top + rec.Height / 2);
				tbField.Size = new Size(lb.Width - 4, rec.Height);
				tbField.Show();
				tbField.Text = item;
				tbField.Focus();
				tbField.SelectAll();
			}
		}

		private void listField_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter key
			if(e.KeyChar == '\r')
			{
				editSelectedItem(sender);
			}
		}

		private void listField_DoubleClick(object sender, System.EventArgs e)
		{
			editSelectedItem(sender);
		}

		/// <summary>
		/// Compares ids without regard to case and skips the selected item itself. Renaming A to
		/// "B" fails when "b" exists. On a clash it shows an error, reopens the editor and returns
		/// false. No selection or empty text returns true without renaming, so the editor just
		/// closes.
		/// </summary>
		private bool RenameFieldId()
		{
			bool isNameTaken = false;
			if(listField.SelectedIndex != -1 && tbField.Text != "")
			{
				for(int i = 0; i < listField.Items.Count; i++)
				{
					if(i != listField.SelectedIndex && listField.Items[i].ToString().ToLower() == tbField.Text.ToLower())
					{
						isNameTaken = true;
						break;
					}
				}
				if(isNameTaken)
				{
					string errMessage = string.Format("Cannot rename {0} to {1}. A field id with the name you specified already exists. \nPlease specify another name.", listField.SelectedItem.ToString(), tbField.Text);
				
					MessageBox.Show(errMessage, "Error Renaming Field Id", MessageBoxButtons.OK, MessageBoxIcon.Error);
					editSelectedItem(listField);
					return false;
				}
				else
				{
					// configData is renamed first, using the old id still shown in the list, and
					// then the list entry is replaced.
					configData.RenameField(listField.SelectedItem.ToString(), tbField.Text);
					listField.BeginUpdate();
					listField.Items[listField.SelectedIndex] = tbField.Text;
					listField.EndUpdate();
				}
			}
			return true;
		}

		/// <summary>
		/// Builds SQL from the field XML schema and data, then shows it modally. ShowDialog does
		/// not dispose the form on close, so it is disposed explicitly.
		/// </summary>
		private void btnShowSQL_Click(object sender, System.EventArgs e)
		{
			// generate the sql belong to current fields
			DalvaTorOdbcProvider provider = DalvaTorOdbcProvider.GetOdbcProvider();
			string xmlSchema = ConfigData.GetFieldXmlSchema();
			string fieldXml = ConfigData.GetFieldXml();
			string sql = provider.CreateSql(xmlSchema, fieldXml);
			DalvaTorSqlForm form = new DalvaTorSqlForm(sql);
			
			form.ShowDialog();
			form.Dispose();
		}
	}
}
