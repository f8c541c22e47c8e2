/*
 * A user control with two numeric spinners for the upper and lower bound of a number column part.
 * LoadSubPanel must be called before SaveSubPanel: it casts the given part to the number column
 * part, keeps it in the part field, and copies its bounds into the spinners. SaveSubPanel then
 * writes the spinner values back into that same kept part as integers.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// AudCfgXmlMaterialNumberSubPanel defines the subpanel UI of the Number Setting.
	/// </summary>
	internal class AudCfgXmlMaterialNumberSubPanel : System.Windows.Forms.UserControl, AudCfgXmlSubPanel
	{
        //This is a private data member.
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown upperBound;
        private System.Windows.Forms.NumericUpDown lowerBound;

        //This is a private data member.
        private AudCfgXmlMaterialNumberColumnPart part;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AudCfgXmlMaterialNumberSubPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.upperBound = new System.Windows.Forms.NumericUpDown();
            this.lowerBound = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.upperBound)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lowerBound)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(160, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Upper bound:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(160, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "Lower bound:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // upperBound
            // 
            this.upperBound.Location = new System.Drawing.Point(8, 24);
            this.upperBound.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.upperBound.Name = "upperBound";
            this.upperBound.Size = new System.Drawing.Size(160, 20);
            this.upperBound.TabIndex = 2;
            // 
            // lowerBound
            // 
            this.lowerBound.Location = new System.Drawing.Point(8, 64);
            this.lowerBound.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.lowerBound.Name = "lowerBound";
            this.lowerBound.Size = new System.Drawing.Size(160, 20);
            this.lowerBound.TabIndex = 3;
            // 
            // AudCfgXmlMaterialNumberSubPanel
            // 
            this.Controls.Add(this.lowerBound);
            this.Controls.Add(this.upperBound);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "AudCfgXmlMaterialNumberSubPanel";
            this.Size = new System.Drawing.Size(300, 200);
            ((System.ComponentModel.ISupportInitialize)(this.upperBound)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lowerBound)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        public void LoadSubPanel(AudCfgXmlMaterialColumnPart part)
        {
            // The cast throws InvalidCastException if a part of another column kind is passed, and
            // nothing is kept in that case.
            this.part = (AudCfgXmlMaterialNumberColumnPart)part;
            // Both spinners run from 0, the NumericUpDown default Minimum, to the Maximum of 65535
            // set in InitializeComponent. A stored bound outside that range makes the Value setter
            // throw ArgumentOutOfRangeException.
            this.lowerBound.Value = this.part.LowerBound;
            this.upperBound.Value = this.part.UpperBound;
        }

        public void SaveSubPanel()
        {
            // Relies on LoadSubPanel having set part; the values are written to the same object
            // the caller passed in.
            part.LowerBound = Convert.ToInt32(lowerBound.Value);
            part.UpperBound = Convert.ToInt32(upperBound.Value);
        }
    }
}
