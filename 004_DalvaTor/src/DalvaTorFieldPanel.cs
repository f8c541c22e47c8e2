/*
 * Edits one field row of the configuration data in a Windows Forms panel. SetData copies the row
 * chosen by the controller's FieldId into the controls, UpdateData writes the controls back into
 * that row, and CheckData validates the input and can strip duplicate lines first. The SAP object
 * combo drives the property and match-property combos: choosing an object rebuilds both lists,
 * then syncSapPropertyValue reselects the entries remembered in strSapProperty and
 * strSapMatchProperty. The chosen SAP property also locks or unlocks the Editable checkbox.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using AudConfig;

namespace DalvaTor
{
	/// <summary>
	/// Panel for a single field node, built on the common edit panel that supplies tbName and
	/// PanelController.
	/// </summary>
	public class DalvaTorFieldPanel : DalvaTorEditPanel
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label labelDataType;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ComboBox cmbKeyField;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label labelColumn;
		private System.Windows.Forms.Label label8;
		private TextBoxIntEx tbMaxLen;
		private System.Windows.Forms.TextBox tbDescription;
		private System.Windows.Forms.TextBox tbFieldValue;
		private System.Windows.Forms.TextBox tbImage;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.CheckBox cbEditable;
		private System.Windows.Forms.TextBox tbDefault;
		private System.Windows.Forms.Label labelCbImage;
		private System.Windows.Forms.Label labelRows;
		private TextBoxIntEx tbRows;
		private System.Windows.Forms.ToolTip ttName;
		private System.Windows.Forms.ToolTip ttMaxlen;
		private System.Windows.Forms.ToolTip ttRows;
        private System.Windows.Forms.ToolTip ttEditable;
        private System.Windows.Forms.ToolTip ttKeyField;
        private System.Windows.Forms.ToolTip ttFieldValue;
        private System.Windows.Forms.ToolTip ttImage;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.ComboBox cmbSapMatchProperty;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.TextBox tbSapMatchValue;
		private System.Windows.Forms.ComboBox cmbSapObject;
		private System.Windows.Forms.ComboBox cmbSapProperty;
        private System.ComponentModel.IContainer components;
		/// <summary>
		/// Property name to reselect after cmbSapProperty is refilled. SetData loads it from the
		/// row, and the selection handlers keep it current.
		/// </summary>
		private string strSapProperty;
		/// <summary>
		/// Match property to reselect after cmbSapMatchProperty is refilled. It is cleared when the
		/// chosen object has no match properties, so a stale value is not reselected later.
		/// </summary>
		private string strSapMatchProperty;
		
		public DalvaTorFieldPanel()
		{

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // These boxes are built here rather than in InitializeComponent, so this must run
            // after that call, which creates ttMaxlen and ttRows. SetChildIndex 0 brings each box
            // to the front of the z-order.
            tbMaxLen = new DalvaTor.TextBoxIntEx();
            this.tbMaxLen.Location = new System.Drawing.Point(8, 296);
			this.tbMaxLen.Name = "tbMaxLen";
			this.tbMaxLen.Size = new System.Drawing.Size(104, 20);
			this.tbMaxLen.TabIndex = 16;
			this.tbMaxLen.Text = "";
			this.ttMaxlen.SetToolTip(this.tbMaxLen, "Indicates the maximum number of characters that can be entered into the text box");
			this.Controls.Add(this.tbMaxLen);
			this.Controls.SetChildIndex(this.tbMaxLen, 0);

            // Shares location (8,336) with tbImage and starts hidden. setControlStatus shows one
            // of them or neither.
            tbRows = new DalvaTor.TextBoxIntEx();
			this.tbRows.Location = new System.Drawing.Point(8, 336);
			this.tbRows.Name = "tbRows";
			this.tbRows.Size = new System.Drawing.Size(104, 20);
			this.tbRows.TabIndex = 23;
			this.tbRows.Text = "";
			this.ttRows.SetToolTip(this.tbRows, "Indicates the number of text lines to be used in determining the height of the tex" +
				"t area box");
			this.tbRows.Visible = false;
			this.Controls.Add(this.tbRows);
			this.Controls.SetChildIndex(this.tbRows, 0);
			
			// Needs the combos created by InitializeComponent. Only the object list is filled; the
			// other two stay empty until an object is selected.
			initSapComboBoxValue();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.labelDataType = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tbDescription = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tbFieldValue = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cmbKeyField = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.labelColumn = new System.Windows.Forms.Label();
            this.tbImage = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.tbDefault = new System.Windows.Forms.TextBox();
            this.cbEditable = new System.Windows.Forms.CheckBox();
            this.labelCbImage = new System.Windows.Forms.Label();
            this.labelRows = new System.Windows.Forms.Label();
            this.ttName = new System.Windows.Forms.ToolTip(this.components);
            this.ttMaxlen = new System.Windows.Forms.ToolTip(this.components);
            this.ttRows = new System.Windows.Forms.ToolTip(this.components);
            this.ttEditable = new System.Windows.Forms.ToolTip(this.components);
            this.ttKeyField = new System.Windows.Forms.ToolTip(this.components);
            this.ttFieldValue = new System.Windows.Forms.ToolTip(this.components);
            this.ttImage = new System.Windows.Forms.ToolTip(this.components);
            this.label10 = new System.Windows.Forms.Label();
            this.cmbSapObject = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.cmbSapProperty = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.cmbSapMatchProperty = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.tbSapMatchValue = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point(8, 128);
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(192, 20);
            this.ttName.SetToolTip(this.tbName, "Indicates the visible label for the field");
            this.tbName.TextChanged += new System.EventHandler(this.tbName_TextChanged);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(96, 24);
            this.label1.TabIndex = 0;
            this.label1.Text = "Field";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "Database column:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(32, 80);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 16);
            this.label3.TabIndex = 3;
            this.label3.Text = "Data type:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelDataType
            // 
            this.labelDataType.Location = new System.Drawing.Point(104, 80);
            this.labelDataType.Name = "labelDataType";
            this.labelDataType.Size = new System.Drawing.Size(112, 16);
            this.labelDataType.TabIndex = 4;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 112);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(184, 16);
            this.label4.TabIndex = 5;
            this.label4.Text = "Visible name in Project Explorer";
            // 
            // tbDescription
            // 
            this.tbDescription.AcceptsReturn = true;
            this.tbDescription.Location = new System.Drawing.Point(8, 184);
            this.tbDescription.Multiline = true;
            this.tbDescription.Name = "tbDescription";
            this.tbDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbDescription.Size = new System.Drawing.Size(368, 40);
            this.tbDescription.TabIndex = 7;
            this.tbDescription.Text = "";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 168);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(64, 16);
            this.label5.TabIndex = 8;
            this.label5.Text = "Description";
            // 
            // tbFieldValue
            // 
            this.tbFieldValue.AcceptsReturn = true;
            this.tbFieldValue.Location = new System.Drawing.Point(224, 248);
            this.tbFieldValue.Multiline = true;
            this.tbFieldValue.Name = "tbFieldValue";
            this.tbFieldValue.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbFieldValue.Size = new System.Drawing.Size(152, 72);
            this.tbFieldValue.TabIndex = 9;
            this.tbFieldValue.Text = "";
            this.ttFieldValue.SetToolTip(this.tbFieldValue, "Specifies all the option node values of combo type field");
            this.tbFieldValue.TextChanged += new System.EventHandler(this.tbFieldValue_TextChanged);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(224, 232);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(100, 16);
            this.label6.TabIndex = 10;
            this.label6.Text = "Combo box values";
            // 
            // cmbKeyField
            // 
            this.cmbKeyField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbKeyField.Items.AddRange(new object[] {
            "none",
            "workorder",
            "filename",
            "designer",
            "project"});
            this.cmbKeyField.Location = new System.Drawing.Point(8, 248);
            this.cmbKeyField.Name = "cmbKeyField";
            this.cmbKeyField.Size = new System.Drawing.Size(104, 21);
            this.cmbKeyField.TabIndex = 11;
            this.ttKeyField.SetToolTip(this.cmbKeyField, "It is used to indicate which fields correspond to special logical aspects of Proj" +
                    "ect Explorer");
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(8, 232);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(48, 16);
            this.label7.TabIndex = 12;
            this.label7.Text = "Key field";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelColumn
            // 
            this.labelColumn.Location = new System.Drawing.Point(104, 56);
            this.labelColumn.Name = "labelColumn";
            this.labelColumn.Size = new System.Drawing.Size(112, 16);
            this.labelColumn.TabIndex = 13;
            // 
            // tbImage
            // 
            this.tbImage.Location = new System.Drawing.Point(8, 336);
            this.tbImage.Name = "tbImage";
            this.tbImage.Size = new System.Drawing.Size(280, 20);
            this.tbImage.TabIndex = 14;
            this.tbImage.Text = "";
            this.ttImage.SetToolTip(this.tbImage, "Specifies the path to an image file to be used in the left of checkbox type field" +
                    "");
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(296, 333);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(80, 23);
            this.btnBrowse.TabIndex = 15;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(8, 280);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(96, 16);
            this.label8.TabIndex = 17;
            this.label8.Text = "Maximum length";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(128, 280);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(88, 16);
            this.label9.TabIndex = 18;
            this.label9.Text = "Default value";
            // 
            // tbDefault
            // 
            this.tbDefault.Location = new System.Drawing.Point(128, 296);
            this.tbDefault.Name = "tbDefault";
            this.tbDefault.Size = new System.Drawing.Size(88, 20);
            this.tbDefault.TabIndex = 19;
            this.tbDefault.Text = "";
            // 
            // cbEditable
            // 
            this.cbEditable.Location = new System.Drawing.Point(128, 248);
            this.cbEditable.Name = "cbEditable";
            this.cbEditable.Size = new System.Drawing.Size(80, 16);
            this.cbEditable.TabIndex = 20;
            this.cbEditable.Text = "Editable";
            this.ttEditable.SetToolTip(this.cbEditable, "If this is unchecked, the field will be made read-only \nand the user will not be" +
                    " able to modify the value of the field");
            // 
            // labelCbImage
            // 
            this.labelCbImage.Location = new System.Drawing.Point(8, 320);
            this.labelCbImage.Name = "labelCbImage";
            this.labelCbImage.Size = new System.Drawing.Size(100, 14);
            this.labelCbImage.TabIndex = 21;
            this.labelCbImage.Text = "Checkbox image";
            // 
            // labelRows
            // 
            this.labelRows.Location = new System.Drawing.Point(8, 320);
            this.labelRows.Name = "labelRows";
            this.labelRows.Size = new System.Drawing.Size(112, 16);
            this.labelRows.TabIndex = 22;
            this.labelRows.Text = "Number of text rows";
            this.labelRows.Visible = false;
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(224, 16);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(72, 16);
            this.label10.TabIndex = 24;
            this.label10.Text = "SAP Object";
            // 
            // cmbSapObject
            // 
            this.cmbSapObject.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSapObject.Location = new System.Drawing.Point(224, 32);
            this.cmbSapObject.Name = "cmbSapObject";
            this.cmbSapObject.Size = new System.Drawing.Size(152, 21);
            this.cmbSapObject.TabIndex = 25;
            this.cmbSapObject.SelectedIndexChanged += new System.EventHandler(this.cmbSapObject_SelectedIndexChanged);
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(224, 56);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(100, 16);
            this.label11.TabIndex = 26;
            this.label11.Text = "SAP Property";
            // 
            // cmbSapProperty
            // 
            this.cmbSapProperty.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSapProperty.Location = new System.Drawing.Point(224, 72);
            this.cmbSapProperty.Name = "cmbSapProperty";
            this.cmbSapProperty.Size = new System.Drawing.Size(152, 21);
            this.cmbSapProperty.TabIndex = 27;
            this.cmbSapProperty.SelectedIndexChanged += new System.EventHandler(this.cmbSapProperty_SelectedIndexChanged);
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(224, 96);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(112, 16);
            this.label12.TabIndex = 28;
            this.label12.Text = "SAP Match Property";
            // 
            // cmbSapMatchProperty
            // 
            this.cmbSapMatchProperty.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSapMatchProperty.Location = new System.Drawing.Point(224, 112);
            this.cmbSapMatchProperty.Name = "cmbSapMatchProperty";
            this.cmbSapMatchProperty.Size = new System.Drawing.Size(152, 21);
            this.cmbSapMatchProperty.TabIndex = 29;
            this.cmbSapMatchProperty.SelectedIndexChanged += new System.EventHandler(this.cmbSapMatchProperty_SelectedIndexChanged);
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(224, 136);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(112, 16);
            this.label13.TabIndex = 30;
            this.label13.Text = "SAP Match Value";
            // 
            // tbSapMatchValue
            // 
            this.tbSapMatchValue.Location = new System.Drawing.Point(224, 152);
            this.tbSapMatchValue.Name = "tbSapMatchValue";
            this.tbSapMatchValue.Size = new System.Drawing.Size(152, 20);
            this.tbSapMatchValue.TabIndex = 31;
            this.tbSapMatchValue.Text = "";
            // 
            // DalvaTorFieldPanel
            // 
            this.Controls.Add(this.tbSapMatchValue);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.cmbSapMatchProperty);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.cmbSapProperty);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.cmbSapObject);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.labelRows);
            this.Controls.Add(this.labelCbImage);
            this.Controls.Add(this.cbEditable);
            this.Controls.Add(this.tbDefault);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.tbImage);
            this.Controls.Add(this.labelColumn);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.cmbKeyField);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.tbFieldValue);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.tbDescription);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.labelDataType);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "DalvaTorFieldPanel";
            this.Size = new System.Drawing.Size(392, 368);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.labelDataType, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.tbDescription, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.tbFieldValue, 0);
            this.Controls.SetChildIndex(this.label6, 0);
            this.Controls.SetChildIndex(this.cmbKeyField, 0);
            this.Controls.SetChildIndex(this.label7, 0);
            this.Controls.SetChildIndex(this.labelColumn, 0);
            this.Controls.SetChildIndex(this.tbImage, 0);
            this.Controls.SetChildIndex(this.btnBrowse, 0);
            this.Controls.SetChildIndex(this.label8, 0);
            this.Controls.SetChildIndex(this.label9, 0);
            this.Controls.SetChildIndex(this.tbDefault, 0);
            this.Controls.SetChildIndex(this.cbEditable, 0);
            this.Controls.SetChildIndex(this.labelCbImage, 0);
            this.Controls.SetChildIndex(this.labelRows, 0);
            this.Controls.SetChildIndex(this.label10, 0);
            this.Controls.SetChildIndex(this.cmbSapObject, 0);
            this.Controls.SetChildIndex(this.label11, 0);
            this.Controls.SetChildIndex(this.cmbSapProperty, 0);
            this.Controls.SetChildIndex(this.label12, 0);
            this.Controls.SetChildIndex(this.cmbSapMatchProperty, 0);
            this.Controls.SetChildIndex(this.label13, 0);
            this.Controls.SetChildIndex(this.tbSapMatchValue, 0);
            this.Controls.SetChildIndex(this.tbName, 0);
            this.ResumeLayout(false);

		}
		#endregion

		private void initSapComboBoxValue()
		{
			cmbSapObject.Items.AddRange(DalvaTorSapPropertyHelper.Helper.GetSapObjectArray());
			cmbSapProperty.Items.Clear();
			cmbSapMatchProperty.Items.Clear();
		}
		
		/// <summary>
		/// Returns, in ascending order, the index of each line that matches an earlier line,
		/// ignoring case; the first occurrence is never listed. Example: ["A","b","a","B"] gives
		/// [2,3]. Every line is compared with every earlier one.
		/// </summary>
		private int[] retrieveRepeatedLines(string[] lines)
		{
			ArrayList lineNoArray = new ArrayList();

			for (int i = 0; i < lines.Length; i++)
			{
				string localLine = lines[i];
				localLine = localLine.ToLower();
				for (int j = 0; j < i; j++)
				{
					string remoteLine = lines[j];
					if (localLine.CompareTo(remoteLine.ToLower()) == 0)
					{
						lineNoArray.Add(i);
						break;
					}
				}
			}
			return (int[])lineNoArray.ToArray(typeof(int));
		}

		/// <summary>
		/// Removes from the highest index down so the remaining indexes stay valid. With [2,3] it
		/// removes 3 and then 2. This relies on the ascending order from retrieveRepeatedLines.
		/// </summary>
		private void deleteRepeatedLines(ArrayList lineArray, int[] lines)
		{
			for (int i = lines.Length -1; i >= 0; i--)
			{
				lineArray.RemoveAt(lines[i]);
			}
		}
        public override void SetData()
        {
            string id = ((DalvaTorFieldPanelController)this.PanelController).FieldId;
            DalvaTorData configData = ((DalvaTorFieldPanelController)this.PanelController).ConfigData;
            DataRow row = configData.GetFieldRowById(id);
            if(row != null)
            {
	            labelColumn.Text    = row["id"].ToString();
	            labelDataType.Text  = row["type"].ToString();
            	strSapProperty = row["sapProperty"].ToString();
				strSapMatchProperty = row["sapMatchProp"].ToString();
				this.tbSapMatchValue.Text = row["sapMatchValue"].ToString();
				
				// A sapObject value not in the list falls back to the first item.
				int iFindIndex = cmbSapObject.Items.IndexOf(row["sapObject"].ToString());
				if(iFindIndex < 0)
				{
					iFindIndex = 0;
				}
				
				// Resetting to -1 first makes SelectedIndexChanged fire even when the index is
				// unchanged. That rebuilds the property lists and reselects them using the strSap
				// values just read, so those two fields must be set before this.
				cmbSapObject.SelectedIndex = -1;
				cmbSapObject.SelectedIndex = iFindIndex;
				
	            // Assigning the name raises tbName_TextChanged, which copies it into the tree
	            // node.
	            tbName.Text         = row["name"].ToString();
	            // This runs after the SAP selection, so it overrides the Checked state that
	            // cmbSapProperty_SelectedIndexChanged may have set but keeps that handler's
	            // Enabled state. Any value other than "false", ignoring case, counts as editable,
	            // including an empty one.
	            if (row["editable"].ToString().ToLower().Equals("false"))
	            {
	                cbEditable.Checked = false;
	            }
	            else
	            {
	                cbEditable.Checked = true;
	            }
	            tbMaxLen.Text       = row["maxlen"].ToString();
				tbDescription.Text	= "";
                tbDescription.Lines = configData.GetDescLines(id);
	            // FindString does a prefix match. A key not found selects index 0, which is
	            // "none".
	            int iret = cmbKeyField.FindString(row["key"].ToString());
	            if (iret != -1)
	            {
	                cmbKeyField.SelectedIndex = iret;
	            }
	            else
	            {
	                cmbKeyField.SelectedIndex = 0;
	            }
	            tbFieldValue.Text	= "";
	            // Setting Lines raises tbFieldValue_TextChanged, which may set tbRows to "1" and
	            // disable it. The assignment to tbRows below then overwrites the text but leaves
	            // it disabled.
	            tbFieldValue.Lines	= configData.GetComboValues(id);
	            tbDefault.Text		= row["default"].ToString();
	            tbImage.Text        = configData.GetCheckBoxImage(id);
	            tbRows.Text         = row["rows"].ToString();
	            setControlStatus(row["type"].ToString());
            }

		}

		/// <summary>
		/// The comparison ignores case. "boolean" shows the image picker, and "text" shows the row
		/// count and enables the combo values. Any other type hides both and disables the combo
		/// values.
		/// </summary>
		private void setControlStatus(string type)
		{
			type = type.ToLower();
			if (type.Equals("boolean"))
			{
				labelRows.Visible = false;
				tbRows.Visible = false;
				labelCbImage.Visible = true;
				tbImage.Visible	= true;
				btnBrowse.Visible = true;
				tbFieldValue.Enabled = false;
			}
			else if(type.Equals("text"))
			{
				labelCbImage.Visible = false;
				tbImage.Visible	= false;
				btnBrowse.Visible = false;
				labelRows.Visible = true;
				tbRows.Visible = true;
				tbFieldValue.Enabled = true;
			}
			else
			{
				labelCbImage.Visible = false;
				tbImage.Visible	= false;
				btnBrowse.Visible = false;
				labelRows.Visible = false;
				tbRows.Visible = false;
				tbFieldValue.Enabled = false;				
			}
		}
		
        /// <summary>
        /// Writes the controls back into the row found by FieldId; if no row is found, nothing is
        /// written.
        /// </summary>
        public override void UpdateData()
		{
			string id = ((DalvaTorFieldPanelController)this.PanelController).FieldId;
			DalvaTorData configData = ((DalvaTorFieldPanelController)this.PanelController).ConfigData;
            DataRow row = configData.GetFieldRowById(id);
			if(row != null)
			{
				row["name"]         = this.tbName.Text;
				if(!cbEditable.Checked)
				{
					row["editable"] = "false";
				}
				else
				{
					row["editable"] = "true";
				}
				configData.SetDescLines(id, this.tbDescription.Lines);
	            // Check whether max len is integer
	            if(AudCfgStringHelper.IsValidString(this.tbMaxLen.Text) == false)
	            {
	                // maxlen keeps the typed text only when it parses as an integer of 1 or more.
	                // "12" is stored as "12", while "0", "-3", "abc" and an overflowing number are
	                // all stored as "".
	                row["maxlen"]   = "";
	            }
                else
                {
                    try
                    {
                        int maxLen = Convert.ToInt32(this.tbMaxLen.Text);
                        if (maxLen >= 1)
                        {
                            row["maxlen"] = this.tbMaxLen.Text;
                        }
                        else
                        {
                            row["maxlen"] = "";
                        }
                    }
                    catch (Exception)
                    {
                        row["maxlen"] = "";
                    }
                }
				row["default"]      = this.tbDefault.Text;

				// The row count is stored as typed, without validation.
				row["rows"]         = this.tbRows.Text;
				if(this.cmbKeyField.SelectedIndex != -1)
				{
					if (this.cmbKeyField.SelectedItem.ToString() == "none")
					{
						// "none" is stored as an empty key. SetData maps an empty key back to
						// index 0.
						row["key"]      = "";
					}
					else
					{
						row["key"]      = this.cmbKeyField.SelectedItem.ToString();
					}
				}
	            else
	            {
	                row["key"]      = "";
	            }
	            configData.SetComboValues(id, this.tbFieldValue.Lines);
	            configData.SetCheckBoxImage(id, this.tbImage.Text);
				
				row["sapObject"]	= this.cmbSapObject.SelectedItem.ToString();
				// These getters return "" for a disabled or unselected control, so choosing object
				// "none" clears the stored SAP values.
				row["sapProperty"]	= this.getCurrentSapProperty();
				row["sapMatchProp"]	= this.getCurrentSapMatchProperty();
				row["sapMatchValue"]= this.getCurrentSapMatchValue();
			}
		}
		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Image Files(*.BMP;*.JPG;*.GIF)|*.BMP;*.JPG;*.GIF|All files (*.*)|*.*";
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				this.tbImage.Text = "file://" + dlg.FileName;
			}
			dlg.Dispose();
		}

		/// <summary>
		/// Mirrors the name into the tree node's ActualText on each keystroke, before any
		/// validation.
		/// </summary>
		private void tbName_TextChanged(object sender, System.EventArgs e)
		{
			string id = ((DalvaTorFieldPanelController)this.PanelController).FieldId;
			DalvaTorData configData = ((DalvaTorFieldPanelController)this.PanelController).ConfigData;
			DataRow row = configData.GetFieldRowById(id);
			if(row != null)
			{
				this.PanelController.LocalTreeNode.ActualText = tbName.Text;
			}
		}
	
		/// <summary>
		/// Runs the checks in order and returns the first failure; a moved tree node skips them
		/// all. For duplicate lines the user can either delete the later copies and continue, or
		/// stop with eExistRepeatedLine.
		/// </summary>
		public override DataError CheckData()
		{

			if (PanelController.isLocalTreeNodeMoved)
			{
				return DataError.eSuccess;
			}

            if (AudCfgStringHelper.IsValidString(tbName.Text) == false)
            {
                MessageBox.Show(tbName, "Field name should not be empty or blank string.", "Field Name Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return DataError.eEmptyName;
            }

			// Rejects a name that the parent node reports as already used by a child, given the
			// current node.
			if (((DalvaTorTreeNode)PanelController.LocalTreeNode.Parent).ContainChildNode(tbName.Text, PanelController.LocalTreeNode))
			{
				tbName.Focus();
				MessageBox.Show("Cannot rename field name, a field name with the name you specified already exists. Please specify another name.", "Error Renaming Field Name", MessageBoxButtons.OK, MessageBoxIcon.Asterisk); 
				return DataError.eExistSameName;
			}
			
			int[] repeatedLines = retrieveRepeatedLines(tbDescription.Lines);
			if (repeatedLines.Length > 0)
			{
				tbDescription.Focus();
				if(MessageBox.Show("There is repeated lines in the description text.\nDelete repeated lines?", "Repeated Description Lines", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					ArrayList tmpArrayList = new ArrayList(tbDescription.Lines);
					deleteRepeatedLines(tmpArrayList, repeatedLines);
					tbDescription.Lines = (string[])tmpArrayList.ToArray(typeof(string));
				}
				else
				{
					return DataError.eExistRepeatedLine;
				}
			}
			
			// Combo values are checked with the same case-insensitive rule as the description.
			// Unlike the description check, focus is not moved.
			repeatedLines = retrieveRepeatedLines(tbFieldValue.Lines);
			if (repeatedLines.Length > 0)
			{
				if(MessageBox.Show("There is repeated values in the field values.\nDelete repeated values?", "Repeated Field Values", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					ArrayList tmpArrayList = new ArrayList(tbFieldValue.Lines);
					deleteRepeatedLines(tmpArrayList, repeatedLines);
					tbFieldValue.Lines = (string[])tmpArrayList.ToArray(typeof(string));
				}
				else
				{
					return DataError.eExistRepeatedLine;
				}
			}
			
			// The match value is required only while its box is enabled, which happens when the
			// chosen object has match properties.
			if (this.tbSapMatchValue.Enabled == true && 
				AudCfgStringHelper.IsValidString(tbSapMatchValue.Text) == false)
			{
				MessageBox.Show("Sap match value should not be empty or blank string when sapMatchProp is set", "Sap Match Value Error");
				return DataError.eSapMatchValueIsNull;
			}
			
			return DataError.eSuccess;
		}
				
		/// <summary>
		/// Clears and refills both property lists for the newly selected object, sets which
		/// controls are enabled, then reselects the remembered entries.
		/// </summary>
		private void sapObjectSelectedItemChanged()
		{
			if(cmbSapObject.SelectedIndex < 0)
			{
				return;
			}
			
			string strSelected = cmbSapObject.SelectedItem.ToString();
			
			cmbSapProperty.Items.Clear();
			cmbSapMatchProperty.Items.Clear();
			
			// "none" disables all three SAP controls, so UpdateData stores empty values for them.
			if(strSelected.Equals("none"))
			{
				cmbSapProperty.Enabled = false;
				cmbSapMatchProperty.Enabled = false;
				tbSapMatchValue.Enabled = false;
			}
			else
			{
				cmbSapProperty.Enabled = true;
				cmbSapProperty.Items.AddRange(DalvaTorSapPropertyHelper.Helper.GetSapPropertyArray(strSelected));
				string[] matchPropertyArray = DalvaTorSapPropertyHelper.Helper.GetSapMatchPropertyArray(strSelected);
				if(matchPropertyArray.Length > 0)
				{
					cmbSapMatchProperty.Enabled = true;
					tbSapMatchValue.Enabled = true;
					cmbSapMatchProperty.Items.AddRange(matchPropertyArray);
				}
				else
				{
					cmbSapMatchProperty.Enabled = false;
					tbSapMatchValue.Enabled = false;
					strSapMatchProperty = "";
				}
			}
			
			syncSapPropertyValue();
		}
		
		private string getCurrentSapProperty()
		{
			if(cmbSapProperty.Enabled == false || cmbSapProperty.SelectedIndex < 0)
			{
				return "";
			}
			else
			{
				return cmbSapProperty.SelectedItem.ToString();
			}
		}

		private string getCurrentSapMatchProperty()
		{
			if(cmbSapMatchProperty.Enabled == false || cmbSapMatchProperty.SelectedIndex < 0)
			{
				return "";
			}
			else
			{
				return cmbSapMatchProperty.SelectedItem.ToString();
			}				
		}
		
		private string getCurrentSapMatchValue()
		{
			if(tbSapMatchValue.Enabled == false)
			{
				return "";
			}
			else
			{
				return tbSapMatchValue.Text;
			}
		}
		
		/// <summary>
		/// Selects the remembered property and match property in the refilled lists. Each selection
		/// raises its SelectedIndexChanged handler, so the property choice also sets cbEditable.
		/// </summary>
		private void syncSapPropertyValue()
		{
			string fieldId = ((DalvaTorFieldPanelController)this.PanelController).FieldId;
            DalvaTorData configData = ((DalvaTorFieldPanelController)this.PanelController).ConfigData;
            DataRow row = configData.GetFieldRowById(fieldId);
            if(row != null)
            {	
            	int findIndex;
            				
				if(this.cmbSapProperty.Enabled == true && this.cmbSapProperty.Items.Count > 0)
				{
					// If the remembered name is absent, the first item is chosen. For example, a
					// remembered property not in the new list selects index 0, and strSapProperty
					// becomes that item's text.
					findIndex = this.findComboBoxString(cmbSapProperty, this.strSapProperty);
					if(findIndex < 0)
					{
						findIndex = 0;
					}
					cmbSapProperty.SelectedIndex = findIndex;
					this.strSapProperty = cmbSapProperty.SelectedItem.ToString();
				}
				else
				{
                    // With no usable property list, Editable is unlocked in case an earlier
                    // read-only property had locked it.
                    this.cbEditable.Enabled = true;
				}
				
				
				if(this.cmbSapMatchProperty.Enabled == true && this.cmbSapMatchProperty.Items.Count > 0)
				{
					findIndex = this.findComboBoxString(cmbSapMatchProperty, this.strSapMatchProperty);
					if(findIndex < 0)
					{
						findIndex = 0;
					}
					cmbSapMatchProperty.SelectedIndex = findIndex;
					this.strSapMatchProperty = cmbSapMatchProperty.SelectedItem.ToString();
				}
			}
		}
		
		/// <summary>
		/// Exact, case-sensitive match on each item's ToString(), returning -1 when absent. This
		/// differs from ComboBox.FindString, which matches prefixes.
		/// </summary>
		private int findComboBoxString(ComboBox combo, string strFind)
		{
			for(int i = 0; i < combo.Items.Count;i++)
			{
				if(strFind.Equals(combo.Items[i].ToString()))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Any non-empty line forces tbRows to "1" and disables it. Text made only of empty lines,
		/// such as a single line break, leaves tbRows enabled.
		/// </summary>
		private void tbFieldValue_TextChanged(object sender, System.EventArgs e)
		{
			if(this.tbFieldValue.Lines.Length > 0)
			{
				foreach(string strLine in this.tbFieldValue.Lines)
				{
					if(strLine != "")
					{
						this.tbRows.Text = "1";
						this.tbRows.Enabled = false;
						return;
					}
				}
				this.tbRows.Enabled = true;
			}
			else
			{
				this.tbRows.Enabled = true;
			}
		}

		private void cmbSapObject_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// SelectedItem is null while SetData briefly sets the index to -1.
			if(cmbSapObject.SelectedItem != null)
			{
				sapObjectSelectedItemChanged();
			}
		}

		private void cmbSapProperty_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(cmbSapProperty.SelectedItem != null)
			{
				// Items in this combo must be DalvaTorSapPropertyItem. Value true means the
				// property may be edited. When it is false, Editable is forced off and locked.
				DalvaTorSapPropertyItem item = (DalvaTorSapPropertyItem)cmbSapProperty.SelectedItem;
				// Remembered so a later rebuild of the list can reselect this property.
				this.strSapProperty = item.Text;
				if(item.Value == true)
				{
					this.cbEditable.Enabled = true;
					this.cbEditable.Checked = true;
				}
				else
				{
					this.cbEditable.Checked = false;
					this.cbEditable.Enabled = false;
				}
			}
		}

		private void cmbSapMatchProperty_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(cmbSapMatchProperty.SelectedItem != null)
			{
				// Remembered so a later rebuild of the list can reselect this match property.
				this.strSapMatchProperty = cmbSapMatchProperty.SelectedItem.ToString();
			}
		}
	}
}
