using System;
using System.Drawing;
using System.Data.OleDb;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using AudConfig;

namespace DalvaTor
{
	/// <summary>
	/// Summary description for DalvaTorTabPanelController.
	/// </summary>
	public class DalvaTorTabPanelController : DalvaTorPanelController
	{
		/// <summary>
		/// Static, so every controller shares one panel: the first controller creates it, and the
		/// setter replaces it for all of them.
		/// </summary>
		private static DalvaTorEditPanel panel = null;
		
		public DalvaTorTabPanelController()
		{
			if(panel == null)
			{
				panel = new DalvaTorTabPanel();
				panel.Dock = DockStyle.Fill;
				panel.Hide();
			}
		}

		public override DalvaTorEditPanel Panel
		{
			get 
			{
				return panel;
			}
			set
			{
				panel = value;
			}
		}
		
		public override void Init() 
		{
			// The controller is bound before SetData, which reads PanelController.LocalTreeNode.
			panel.PanelController = this;
			panel.SetData();
		}
	}
}

namespace DalvaTor
{
	/// <summary>
	/// Summary description for DalvaTorTabPanel.
	/// </summary>
	public class DalvaTorTabPanel : DalvaTorEditPanel
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ToolTip ttName;
		private System.Windows.Forms.Label label2;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public DalvaTorTabPanel()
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
			this.ttName = new System.Windows.Forms.ToolTip(this.components);
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// tbName
			// 
			this.tbName.Location = new System.Drawing.Point(8, 80);
			this.tbName.Name = "tbName";
			this.tbName.Size = new System.Drawing.Size(336, 20);
			this.ttName.SetToolTip(this.tbName, "Specifies the name that will be displayed for the tab");
			this.tbName.TextChanged += new System.EventHandler(this.tbName_TextChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 64);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(168, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Visible name in Project Explorer";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(8, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 24);
			this.label2.TabIndex = 1;
			this.label2.Text = "Tab";
			// 
			// DalvaTorTabPanel
			// 
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "DalvaTorTabPanel";
			this.Size = new System.Drawing.Size(364, 336);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.tbName, 0);
			this.ResumeLayout(false);

		}
		#endregion

		private void ExchangeDataUp()
		{
			XmlNode node = PanelController.LocalTreeNode.LocalXmlNode;
			tbName.Text = node.Attributes["name"].Value;
		}

		private void ExchangeDataDown()
		{
			XmlNode node = PanelController.LocalTreeNode.LocalXmlNode;
			// Writes the name back to the XML node and to the tree label together.
			node.Attributes["name"].Value = tbName.Text;
			PanelController.LocalTreeNode.ActualText = tbName.Text;
		}

		public override void SetData()
		{
			XmlNode node = PanelController.LocalTreeNode.LocalXmlNode;
			
			// An empty "name" attribute is added when missing, so both exchange methods can index
			// it without getting null.
			if(node.Attributes["name"] == null)
			{
				XmlAttribute newAttr = node.OwnerDocument.CreateAttribute("name");
				node.Attributes.Prepend(newAttr);
			}
			ExchangeDataUp();
		}

		public override void UpdateData()
		{
			ExchangeDataDown();
		}

		private void tbName_TextChanged(object sender, System.EventArgs e)
		{
			// The tree label follows every keystroke; the XML attribute changes only in
			// UpdateData.
			PanelController.LocalTreeNode.ActualText = tbName.Text;
		}


		/// <summary>
		/// This function is called to check data integrity or before saving the data into a xml data file.
		/// </summary>
		/// <returns> DataError: if name is invalid, empty or already used by a sibling tab.</returns>
		public override DataError CheckData()
		{
			// if current node is a moved node, then do not need do the integrity test.
			if (PanelController.isLocalTreeNodeMoved)
				return DataError.eSuccess;

			// Check tab name is a valid string
			if (!AudCfgStringHelper.IsValidString(tbName.Text)) 
			{
				// Focus goes back to the name box before the message so the user can correct it
				// directly.
				tbName.Focus();
				MessageBox.Show("Tab name should not be empty or blank string.", "Field Name Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return DataError.eEmptyName;
			}
			else
			{
				// Sibling names are checked through the parent node, which must be an
				// DalvaTorTreeNode for this cast to succeed.
				if (((DalvaTorTreeNode)PanelController.LocalTreeNode.Parent).ContainChildNode(tbName.Text,PanelController.LocalTreeNode))
				{
					tbName.Focus();
					MessageBox.Show("Cannot rename tab name, a tab name with the name you specified already exists. Please specify another name.", "Error Renaming Tab Name", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return DataError.eExistSameName;
				}
			}
			return DataError.eSuccess;
		}
	}
}
