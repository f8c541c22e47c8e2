/*
 * Sub-panel for a graphic column. LoadSubPanel shows the part's New, Existing and Remove labels in
 * three text boxes, and SaveSubPanel writes the boxes back exactly as typed, without trimming or
 * checks.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// AudCfgXmlMaterialGraphicSubPanel edits the New, Existing and Remove labels of the graphic
	/// (status) column.
	/// </summary>
	internal class AudCfgXmlMaterialGraphicSubPanel : System.Windows.Forms.UserControl, AudCfgXmlSubPanel
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		internal System.Windows.Forms.TextBox newTextBox;
		internal System.Windows.Forms.TextBox existingTextBox;
		internal System.Windows.Forms.TextBox removeTextBox;

		private AudCfgXmlMaterialGraphicColumnPart part;

		public AudCfgXmlMaterialGraphicSubPanel()
		{
			InitializeComponent();
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.newTextBox = new System.Windows.Forms.TextBox();
			this.existingTextBox = new System.Windows.Forms.TextBox();
			this.removeTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(160, 16);
			this.label1.Text = "New label:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// newTextBox
			// 
			this.newTextBox.Location = new System.Drawing.Point(8, 24);
			this.newTextBox.Name = "newTextBox";
			this.newTextBox.Size = new System.Drawing.Size(160, 20);
			this.newTextBox.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(160, 16);
			this.label2.Text = "Existing label:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// existingTextBox
			// 
			this.existingTextBox.Location = new System.Drawing.Point(8, 64);
			this.existingTextBox.Name = "existingTextBox";
			this.existingTextBox.Size = new System.Drawing.Size(160, 20);
			this.existingTextBox.TabIndex = 1;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 88);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(160, 16);
			this.label3.Text = "Remove label:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// removeTextBox
			// 
			this.removeTextBox.Location = new System.Drawing.Point(8, 104);
			this.removeTextBox.Name = "removeTextBox";
			this.removeTextBox.Size = new System.Drawing.Size(160, 20);
			this.removeTextBox.TabIndex = 2;
			// 
			// AudCfgXmlMaterialGraphicSubPanel
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this.newTextBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.existingTextBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.removeTextBox);
			this.Name = "AudCfgXmlMaterialGraphicSubPanel";
			this.Size = new System.Drawing.Size(300, 200);
			this.ResumeLayout(false);
		}
		#endregion

		public void LoadSubPanel(AudCfgXmlMaterialColumnPart part)
		{
			// Must run before SaveSubPanel, which writes through this field; a part of another
			// type makes the cast throw.
			this.part = (AudCfgXmlMaterialGraphicColumnPart)part;
			newTextBox.Text = this.part.NewLabel;
			existingTextBox.Text = this.part.ExistingLabel;
			removeTextBox.Text = this.part.RemoveLabel;
		}

		public void SaveSubPanel()
		{
			part.NewLabel = newTextBox.Text;
			part.ExistingLabel = existingTextBox.Text;
			part.RemoveLabel = removeTextBox.Text;
		}
	}
}
