/*
 * Loads the catalog data once through AudCfgCatalogDataManager, then builds one tab per view name.
 * The data manager must be set before createViews runs, because every view is built over its
 * CatalogDataSet. Save first ends the pending edit in each tab's grid and then saves the shared
 * data set. A column width can be passed to every view through UpdateColumnWidthOnAllViews.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// Material catalog of the "AUD Material" database: one tab per view of "CatalogView", each an
	/// AudCfgCatalogView over the same catalog data set.
	/// </summary>
	internal class AudCfgCatalogPanel : System.Windows.Forms.UserControl, AudCfgPanel
	{
		private System.Windows.Forms.TabControl tabControl1;
		/// <summary>
		/// Stays null until a load succeeds; PrepareToDisplay and Save test it before touching the
		/// catalog.
		/// </summary>
		private AudCfgCatalogDataManager dataMan;

		private System.ComponentModel.Container components = null;

		public AudCfgCatalogPanel()
		{
			InitializeComponent();
		}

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
		private void InitializeComponent()
		{
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(600, 500);
			this.tabControl1.TabIndex = 0;
			// 
			// AudCfgCatalogPanel
			// 
			this.Controls.Add(this.tabControl1);
			this.Name = "AudCfgCatalogPanel";
			this.Size = new System.Drawing.Size(600, 500);
			this.ResumeLayout(false);
		}
		#endregion

		#region AudCfgPanel Members
		public void Init()
		{
		}

		/// <summary>
		/// Loads the catalog on the first display; a failure is shown and the next display tries
		/// again.
		/// </summary>
		public bool PrepareToDisplay()
		{
			if (dataMan == null)
			{
				try
				{
					AudCfgProgressReporter.GlobalReporter.StartProgress("Loading material catalog...");
					AudCfgCatalogDataManager newDataMan = new AudCfgCatalogDataManager();
					newDataMan.LoadCatalogData();
					// Assigned only after LoadCatalogData returns and before createViews, which
					// reads dataMan.CatalogDataSet.
					dataMan = newDataMan;
					createViews();
					AudCfgProgressReporter.GlobalReporter.EndProgress("Loading material catalog completed.");
				}
				catch (Exception e)
				{
					// Ends the progress started above with no completion text.
					AudCfgProgressReporter.GlobalReporter.EndProgress("");
					MessageBox.Show(e.Message, "Load Material Catalog Error");
					// False tells the caller the panel could not be shown.
					return false;
				}
			}
			return true;
		}

		public void Save()
		{
			if (dataMan != null)
			{
				// Ending the edit of every grid puts a pending cell value into the data set.
				foreach (TabPage page in tabControl1.TabPages)
				{
					// Controls[0] is the AudCfgCatalogView that createViews added as the page's
					// only control.
					page.Controls[0].BindingContext[dataMan.CatalogDataSet.Tables["MatCatalog"]].EndCurrentEdit();
				}
				try
				{
					dataMan.SaveCatalogData();
				}
				catch (AudCfgException e)
				{
					string text = e.Message;
					if (e.InnerException != null)
					{
						// An inner exception's message is shown on a second line under the outer
						// message.
						text += "\n" + e.InnerException.Message;
					}
					MessageBox.Show(text, "Save Material Catalog Error");
				}
			}
		}

		public Control HostControl
		{
			get {return this;}
		}
		#endregion

		/// <summary>
		/// Controls on a page that are not AudCfgCatalogView are skipped.
		/// </summary>
		public void UpdateColumnWidthOnAllViews(string colName, int width)
		{
			foreach (TabPage page in tabControl1.TabPages)
			{
				foreach (Control control in page.Controls)
				{
					if (control is AudCfgCatalogView)
					{
						((AudCfgCatalogView)control).UpdateColumnWidth(colName, width);
					}
				}
			}
		}

		private void createViews()
		{
			AudCfgDataFunction func = AudCfgDataCenter.GlobalDataCenter.GetFunction("CatalogView");
			// Tabs follow the order of the names returned; an empty result leaves the panel with
			// no tabs.
			string[] viewNames = func.GetValueArrayByXPath("/function/table/view/@name");
			foreach (string name in viewNames)
			{
				// Every view gets this panel and the one shared data set, so an edit in one tab is
				// in the data the others show.
				AudCfgCatalogView view = new AudCfgCatalogView(this, dataMan.CatalogDataSet, name);
				TabPage page = new TabPage(name);
				page.Controls.Add(view);
				view.Dock = DockStyle.Fill;
				tabControl1.TabPages.Add(page);
			}
		}
	}
}
