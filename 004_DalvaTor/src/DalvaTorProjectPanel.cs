/*
 * Edits the project-level Project Explorer settings kept on the XML node of the controller's
 * current tree node. SetData first makes sure the alwaysShowInfo attribute, a config element with
 * three width attributes and an imagepath child all exist, then copies their values into the
 * controls. UpdateData writes the control values back into the same nodes without checking them.
 * SetData must run on a node before UpdateData, because ExchangeDataDown assumes every attribute
 * and child is already present. The inherited tbName box is hidden.
 */
namespace DalvaTor
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class DalvaTorProjectPanel : DalvaTorEditPanel
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox cbAlwaysShowInfo;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private TextBoxIntEx tbFieldLabelWidth;
		private System.Windows.Forms.Label label4;
		private TextBoxIntEx tbWidthToShowHelpPanel;
		private TextBoxIntEx tbFixedFieldWidth;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox tbImage;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.ToolTip ttAlwaysShowInfo;
		private System.Windows.Forms.ToolTip ttFieldLabelWidth;
		private System.Windows.Forms.ToolTip ttWidthToShowHelpPanel;
		private System.Windows.Forms.ToolTip ttFixedFieldWidth;
		private System.Windows.Forms.ToolTip ttImage;
		/// <summary>
		/// This is a separate field from the base class's private container, and it owns the five
		/// tooltips so that Dispose releases them.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public DalvaTorProjectPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// The three width boxes are TextBoxIntEx controls that InitializeComponent does not
			// create. They are built here because they need the tooltips that InitializeComponent
			// creates first. SetChildIndex 0 brings each one to the front of the z-order.
			tbFieldLabelWidth = new TextBoxIntEx();
			tbFieldLabelWidth.Location = new System.Drawing.Point(8, 160);
			tbFieldLabelWidth.Name = "tbFieldLabelWidth";
			tbFieldLabelWidth.Size = new System.Drawing.Size(112, 21);
			tbFieldLabelWidth.TabIndex = 5;
			tbFieldLabelWidth.Text = "";
			ttFieldLabelWidth.SetToolTip(tbFieldLabelWidth, "Sets the pixel width of data entry field labels");
			this.Controls.Add(this.tbFieldLabelWidth);
			this.Controls.SetChildIndex(this.tbFieldLabelWidth, 0);

			tbWidthToShowHelpPanel = new TextBoxIntEx();
			tbWidthToShowHelpPanel.Location = new System.Drawing.Point(8, 224);
			tbWidthToShowHelpPanel.Name = "tbWidthToShowHelpPanel";
			tbWidthToShowHelpPanel.Size = new System.Drawing.Size(112, 21);
			tbWidthToShowHelpPanel.TabIndex = 7;
			tbWidthToShowHelpPanel.Text = "";
			ttWidthToShowHelpPanel.SetToolTip(tbWidthToShowHelpPanel, "Minimum pixel width of the right pane of Project Explorer needed in order for the Help pane to be shown");
			this.Controls.Add(this.tbWidthToShowHelpPanel);
			this.Controls.SetChildIndex(this.tbWidthToShowHelpPanel, 0);

			tbFixedFieldWidth = new TextBoxIntEx();
			tbFixedFieldWidth.Location = new System.Drawing.Point(8, 104);
			tbFixedFieldWidth.Name = "tbFixedFieldWidth";
			tbFixedFieldWidth.Size = new System.Drawing.Size(112, 21);
			tbFixedFieldWidth.TabIndex = 3;
			tbFixedFieldWidth.Text = "";
			ttFixedFieldWidth.SetToolTip(tbFixedFieldWidth, "Sets the pixel width of data entry fields");
			this.Controls.Add(this.tbFixedFieldWidth);
			this.Controls.SetChildIndex(this.tbFixedFieldWidth, 0);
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
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.cbAlwaysShowInfo = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.tbImage = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.ttAlwaysShowInfo = new System.Windows.Forms.ToolTip(this.components);
			this.ttFieldLabelWidth = new System.Windows.Forms.ToolTip(this.components);
			this.ttWidthToShowHelpPanel = new System.Windows.Forms.ToolTip(this.components);
			this.ttFixedFieldWidth = new System.Windows.Forms.ToolTip(this.components);
			this.ttImage = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// tbName
			// 
			this.tbName.Location = new System.Drawing.Point(152, 104);
			this.tbName.Name = "tbName";
			this.tbName.Visible = false;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Project Explorer";
			// 
			// cbAlwaysShowInfo
			// 
			this.cbAlwaysShowInfo.Location = new System.Drawing.Point(8, 48);
			this.cbAlwaysShowInfo.Name = "cbAlwaysShowInfo";
			this.cbAlwaysShowInfo.Size = new System.Drawing.Size(224, 24);
			this.cbAlwaysShowInfo.TabIndex = 1;
			this.cbAlwaysShowInfo.Text = "Always show the information pane";
			this.ttAlwaysShowInfo.SetToolTip(this.cbAlwaysShowInfo, "Indicates whether or not Project Explorer will always display the information pan" +
				"e when launched");
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 88);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(160, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "Default width for fixed fields";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 144);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(128, 16);
			this.label3.TabIndex = 4;
			this.label3.Text = "Width for field labels";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 208);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(280, 16);
			this.label4.TabIndex = 6;
			this.label4.Text = "Help pane shown when right pane width exceeds";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 272);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(216, 16);
			this.label5.TabIndex = 8;
			this.label5.Text = "Image file to display for logo";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbImage
			// 
			this.tbImage.Location = new System.Drawing.Point(8, 288);
			this.tbImage.Name = "tbImage";
			this.tbImage.Size = new System.Drawing.Size(248, 20);
			this.tbImage.TabIndex = 9;
			this.tbImage.Text = "";
			this.ttImage.SetToolTip(this.tbImage, "Specifies the path to an image file to be used in the top left corner of Project" +
				" Explorer’s help pane");
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(264, 288);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.TabIndex = 10;
			this.btnBrowse.Text = "Browse...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// DalvaTorProjectPanel
			// 
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.tbImage);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cbAlwaysShowInfo);
			this.Controls.Add(this.label1);
			this.Name = "DalvaTorProjectPanel";
			this.Size = new System.Drawing.Size(424, 376);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.cbAlwaysShowInfo, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.label4, 0);
			this.Controls.SetChildIndex(this.label5, 0);
			this.Controls.SetChildIndex(this.tbImage, 0);
			this.Controls.SetChildIndex(this.btnBrowse, 0);
			this.Controls.SetChildIndex(this.tbName, 0);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Copies the XML values into the controls. Any alwaysShowInfo value other than exactly
		/// "true", such as "True" or "1", leaves the box unchecked.
		/// </summary>
		private void ExchangeDataUp()
		{
			System.Xml.XmlNode docNode = PanelController.LocalTreeNode.LocalXmlNode;

			if (docNode.Attributes["alwaysShowInfo"].Value == "true")
			{
				cbAlwaysShowInfo.Checked = true;
			}
			else
			{
				cbAlwaysShowInfo.Checked = false;
			}

			// Each lookup assumes SetData has already created the node. A missing config element
			// or attribute would throw NullReferenceException here.
			System.Xml.XmlNode configNode = docNode.SelectSingleNode("config");
			tbFieldLabelWidth.Text = configNode.Attributes["fieldlabelwidth"].Value;
			tbWidthToShowHelpPanel.Text = configNode.Attributes["minWidthToShowHelpPanel"].Value;
			tbFixedFieldWidth.Text = configNode.Attributes["fixedfieldwidth"].Value;
			System.Xml.XmlNode imageNode = configNode.SelectSingleNode("imagepath");
			tbImage.Text = imageNode.InnerText;
		}

		/// <summary>
		/// Copies the controls back into the XML. The box text is stored exactly as typed, with no
		/// numeric check in this class, and CheckData still returns the base eSuccess.
		/// </summary>
		private void ExchangeDataDown()
		{
			System.Xml.XmlNode docNode = PanelController.LocalTreeNode.LocalXmlNode;

			if (cbAlwaysShowInfo.Checked)
			{
				docNode.Attributes["alwaysShowInfo"].Value = "true";
			}
			else
			{
				docNode.Attributes["alwaysShowInfo"].Value = "false";
			}

			System.Xml.XmlNode configNode = docNode.SelectSingleNode("config");
			configNode.Attributes["fieldlabelwidth"].Value = tbFieldLabelWidth.Text;
			configNode.Attributes["minWidthToShowHelpPanel"].Value = tbWidthToShowHelpPanel.Text;
			configNode.Attributes["fixedfieldwidth"].Value = tbFixedFieldWidth.Text;
			System.Xml.XmlNode imageNode = configNode.SelectSingleNode("imagepath");
			imageNode.InnerText = tbImage.Text;
		}

		public override void SetData()
		{
			System.Xml.XmlNode docNode = PanelController.LocalTreeNode.LocalXmlNode;
			System.Xml.XmlAttribute attr;

			// Make sure the attributes of this node exist
			if (docNode.Attributes["alwaysShowInfo"] == null)
			{
				// A newly created attribute is appended after any existing attributes on the
				// project node.
				attr = docNode.OwnerDocument.CreateAttribute("alwaysShowInfo");
				docNode.Attributes.Append(attr);
			}
			System.Xml.XmlNode configNode = docNode.SelectSingleNode("config");
			if (configNode == null)
			{
				// The element is created with an empty namespace URI and added as the last child.
				configNode = docNode.OwnerDocument.CreateNode(System.Xml.XmlNodeType.Element, "config", "");
				docNode.AppendChild(configNode);
			}
			if (configNode.Attributes["fieldlabelwidth"] == null)
			{
				attr = configNode.OwnerDocument.CreateAttribute("fieldlabelwidth");
				// Prepend, followed by the two InsertAfter calls, places a missing set in the
				// order fieldlabelwidth, minWidthToShowHelpPanel, fixedfieldwidth, ahead of
				// existing attributes. When fieldlabelwidth already exists, a missing
				// minWidthToShowHelpPanel goes directly after it.
				configNode.Attributes.Prepend(attr);
			}
			if (configNode.Attributes["minWidthToShowHelpPanel"] == null)
			{
				attr = configNode.OwnerDocument.CreateAttribute("minWidthToShowHelpPanel");
				configNode.Attributes.InsertAfter(attr, configNode.Attributes["fieldlabelwidth"]);
			}
			if (configNode.Attributes["fixedfieldwidth"] == null)
			{
				attr = configNode.OwnerDocument.CreateAttribute("fixedfieldwidth");
				configNode.Attributes.InsertAfter(attr, configNode.Attributes["minWidthToShowHelpPanel"]);
			}

			System.Xml.XmlNode imageNode = configNode.SelectSingleNode("imagepath");
			if (imageNode == null)
			{
				imageNode = configNode.OwnerDocument.CreateNode(System.Xml.XmlNodeType.Element, "imagepath", "");
				// The "*" pattern matches element children only, so imagepath becomes the first
				// element child. Text or comment nodes in front of that element stay where they
				// are.
				System.Xml.XmlNodeList children = configNode.SelectNodes("*");
				if (children.Count > 0)
				{
					configNode.InsertBefore(imageNode, children[0]);
				}
				else
				{
					configNode.AppendChild(imageNode);
				}
			}
			// All nodes are now known to exist, so the controls can be filled in.
			ExchangeDataUp();
		}

		public override void UpdateData()
		{
			ExchangeDataDown();
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.OpenFileDialog d = new System.Windows.Forms.OpenFileDialog();
			// The filter offers two entries: BMP, JPG and GIF files, or all files.
			d.Filter = "Image Files(*.BMP;*.JPG;*.GIF)|*.BMP;*.JPG;*.GIF|All files (*.*)|*.*";
			
			if (d.ShowDialog() == DialogResult.OK)
			{
				tbImage.Text = "file://" + d.FileName;
			}
		}
	}
}
