/*
 * Hosts configuration sets as tab pages: a main set built at construction, and job spec sets added
 * through the New and Open toolbar buttons or OpenJobConfigFile. The constructor runs its steps in
 * a fixed order. It first checks that two required files exist, throwing if either is missing, and
 * only then builds the toolbar icons, status bar hookup, security combo and main set. Apply and OK
 * first check the zone tables of the main sets, then save every set and the global data center.
 * The fields configSets and curConfigSet track the open sets and the selected one. isExit tells a
 * close started by OK or Cancel apart from one started from the window frame, which asks the user
 * to confirm.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace AudConfig
{
	/// <summary>
	/// AudCfgMainForm class
	/// </summary>
	internal class AudCfgMainForm4 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Hold bottom panel height
		/// </summary>
		private int bottomPanelHeight;

		/// <summary>
		/// Hold list of AudCfgConfigSet
		/// </summary>
		private ArrayList configSets = new ArrayList();

		/// <summary>
		/// Hold reference to current AudCfgConfigSet
		/// </summary>
		private AudCfgConfigSet curConfigSet;
		
        /// <summary>
        /// Used to host configuration sets
        /// </summary>
		private System.Windows.Forms.TabControl cfgSetTabControl;

        /// <summary>
        /// Used to display security label
        /// </summary>
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// Used to host tab control
        /// </summary>
		private System.Windows.Forms.Panel panel1;

        /// <summary>
        /// Splitter between two panels
        /// </summary>
		private System.Windows.Forms.Splitter splitter1;

        /// <summary>
        /// Host buttons ('Apply', 'OK', 'Cancel')
        /// </summary>
		private System.Windows.Forms.Panel panel2;

        /// <summary>
        /// Combo box for security level
        /// </summary>
        private System.Windows.Forms.ComboBox securityCombo;

        /// <summary>
        /// 'Cancel' button
        /// </summary>
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Main configuration set tab page
        /// </summary>
		private System.Windows.Forms.TabPage mainConfigSetTab;

        /// <summary>
        /// Status bar on the bottom of main form
        /// </summary>
        private System.Windows.Forms.StatusBar statusBar1;

        /// <summary>
        /// Toolbar
        /// </summary>
        private System.Windows.Forms.ToolBar toolBar;

        /// <summary>
        /// Toolbar Button 'New'
        /// </summary>
        private System.Windows.Forms.ToolBarButton toolBarButtonNew;

        /// <summary>
        /// Toolbar Button 'Open'
        /// </summary>
        private System.Windows.Forms.ToolBarButton toolBarButtonOpen;

        /// <summary>
        /// Toolbar Button 'Import'
        /// </summary>
        private System.Windows.Forms.ToolBarButton toolBarButtonImport;

        /// <summary>
        /// Toolbar Button 'Export'
        /// </summary>
        private System.Windows.Forms.ToolBarButton toolBarButtonExport;

        /// <summary>
        /// Toolbar Button Separator
        /// </summary>
        private System.Windows.Forms.ToolBarButton toolBarButtonSeparator;

        /// <summary>
        /// 'Apply' button
        /// </summary>
        private System.Windows.Forms.Button buttonApply;

        /// <summary>
        /// 'OK' button
        /// </summary>
        private System.Windows.Forms.Button buttonOK;

        /// <summary>
        /// Hold icons for tool bar
        /// </summary>
        private System.Windows.Forms.ImageList imageList;
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.IContainer components;

        /// <summary>
        /// Whether execute exit() 
        /// </summary>
        private bool isExit = false;

		/// <summary>
		/// AudCfgMainForm class constructor
		/// </summary>
		public AudCfgMainForm4()
		{
			// Must run first, because every later step uses controls that the designer code
			// creates here.
			InitializeComponent();

            // Throws AudCfgException out of the constructor if a required file is missing, so no
            // form is built.
            checkFileExist();

            initImageList();

            // Stores panel2's designer height (62) in bottomPanelHeight.
            savePanelSize();

            // Hands statusBar1 to the global reporter, so later Report calls, such as the one in
            // updateSecurityLevel, show up in this form.
            initStatusReporter();

            initSecurity();

            // Runs last; the main set it builds becomes curConfigSet, which
            // propagateSecurityLevelChange and the Import/Export buttons rely on.
            initMainConfigSet();       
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AudCfgMainForm4));
			this.cfgSetTabControl = new System.Windows.Forms.TabControl();
			this.mainConfigSetTab = new System.Windows.Forms.TabPage();
			this.securityCombo = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel2 = new System.Windows.Forms.Panel();
			this.buttonOK = new System.Windows.Forms.Button();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonApply = new System.Windows.Forms.Button();
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.toolBarButtonNew = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonOpen = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSeparator = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonImport = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonExport = new System.Windows.Forms.ToolBarButton();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.cfgSetTabControl.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// cfgSetTabControl
			// 
			this.cfgSetTabControl.Controls.Add(this.mainConfigSetTab);
			this.cfgSetTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cfgSetTabControl.Location = new System.Drawing.Point(0, 0);
			this.cfgSetTabControl.Name = "cfgSetTabControl";
			this.cfgSetTabControl.SelectedIndex = 0;
			this.cfgSetTabControl.Size = new System.Drawing.Size(786, 477);
			this.cfgSetTabControl.TabIndex = 0;
			this.cfgSetTabControl.SelectedIndexChanged += new System.EventHandler(this.cfgSetTabControl_SelectedIndexChanged);
			// 
			// mainConfigSetTab
			// 
			this.mainConfigSetTab.Location = new System.Drawing.Point(4, 22);
			this.mainConfigSetTab.Name = "mainConfigSetTab";
			this.mainConfigSetTab.Size = new System.Drawing.Size(778, 451);
			this.mainConfigSetTab.TabIndex = 0;
			this.mainConfigSetTab.Text = "Main";
			// 
			// securityCombo
			// 
			this.securityCombo.Location = new System.Drawing.Point(200, 8);
			this.securityCombo.Name = "securityCombo";
			this.securityCombo.Size = new System.Drawing.Size(40, 21);
			this.securityCombo.TabIndex = 4;
			this.securityCombo.SelectionChangeCommitted += new System.EventHandler(this.securityCombo_SelectionChangeCommitted);
			// 
			// label1
			// 
			this.label1.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.label1.Location = new System.Drawing.Point(120, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "Security Level:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.cfgSetTabControl);
			this.panel1.Location = new System.Drawing.Point(3, 34);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(786, 477);
			this.panel1.TabIndex = 6;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(792, 3);
			this.splitter1.TabIndex = 7;
			this.splitter1.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.buttonOK);
			this.panel2.Controls.Add(this.statusBar1);
			this.panel2.Controls.Add(this.buttonCancel);
			this.panel2.Controls.Add(this.buttonApply);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 511);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(792, 62);
			this.panel2.TabIndex = 8;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(552, 8);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 9;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 40);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(792, 22);
			this.statusBar1.TabIndex = 8;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(632, 8);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonApply
			// 
			this.buttonApply.Location = new System.Drawing.Point(712, 8);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.TabIndex = 6;
			this.buttonApply.Text = "Apply";
			this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// toolBar
			// 
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.toolBarButtonNew,
																					   this.toolBarButtonOpen,
																					   this.toolBarButtonSeparator,
																					   this.toolBarButtonImport,
																					   this.toolBarButtonExport});
			this.toolBar.ButtonSize = new System.Drawing.Size(16, 16);
			this.toolBar.Divider = false;
			this.toolBar.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imageList;
			this.toolBar.Location = new System.Drawing.Point(3, 4);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(786, 26);
			this.toolBar.TabIndex = 9;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// toolBarButtonNew
			// 
			this.toolBarButtonNew.ImageIndex = 0;
			this.toolBarButtonNew.ToolTipText = "New job config file";
			// 
			// toolBarButtonOpen
			// 
			this.toolBarButtonOpen.ImageIndex = 1;
			this.toolBarButtonOpen.ToolTipText = "Open job config file";
			// 
			// toolBarButtonSeparator
			// 
			this.toolBarButtonSeparator.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonImport
			// 
			this.toolBarButtonImport.Enabled = false;
			this.toolBarButtonImport.ImageIndex = 2;
			this.toolBarButtonImport.ToolTipText = "Import zone editor table";
			// 
			// toolBarButtonExport
			// 
			this.toolBarButtonExport.Enabled = false;
			this.toolBarButtonExport.ImageIndex = 3;
			this.toolBarButtonExport.ToolTipText = "Export zone editor table";
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.TransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(0)), ((System.Byte)(255)));
			// 
			// AudCfgMainForm4
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 573);
			this.Controls.Add(this.securityCombo);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.toolBar);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(600, 400);
			this.Name = "AudCfgMainForm4";
			this.Text = "AUD Configuration";
			this.SizeChanged += new System.EventHandler(this.AudCfgMainForm4_SizeChanged);
			this.cfgSetTabControl.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Init toolbar images
        /// </summary>
        private void initImageList()
        {
            // The bitmap is read from a manifest resource embedded in this assembly, not from a
            // file on disk.
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream stream = assembly.GetManifestResourceStream("AudConfig.ConfigIcon.bmp");

            // AddStrip cuts the bitmap into 16x16 images (the ImageSize set in the designer),
            // indexed from 0 in left-to-right order. The toolbar's ImageIndex values 0 to 3 refer
            // to these images.
            imageList.Images.AddStrip(Image.FromStream(stream));
        }

        /// <summary>
        /// Get Drawings folder
        /// </summary>
        /// <returns></returns>
        private string getDwgPath()
        {
            DataTable iVariableTable = AudCfgIVariableTable.GlabalIVariableTable.IVariableTable;
            // Looks up the PATHDWG variable in the global IVariable table.
            DataRow[] rows = iVariableTable.Select("name='PATHDWG'");
            
            // Only an exact single match is used; zero rows or duplicate rows fall back to
            // MainDrawingsPath.
            if ( rows.Length == 1 )
            {
                return rows[0]["value"].ToString();                
            }
            return AudCfgPathManager.GlobalPathManager.MainDrawingsPath;
        }

        /// <summary>
        /// Init status reporter 
        /// </summary>
        private void initStatusReporter()
        {
            AudCfgStatusReporter.GlobalReporter.SetStatusBar(statusBar1);
        }

        /// <summary>
        /// Init security level combo
        /// </summary>
        private void initSecurity()
        {
            // Offers ten levels as strings, "0" to "9", so that SelectedItem can be matched
            // against level.ToString().
            string[] items ={ "0", "1", "2", "3", "4", "5", "6", "7", "8", "9"};
            this.securityCombo.Items.AddRange(items);
            int level = AudCfgSecurityManager.GlobalManager.CurrentLevel;
            this.securityCombo.SelectedItem = level.ToString();
            // Text is set as well, so the box still shows the level when no item is selected.
            this.securityCombo.Text = level.ToString();
        }

        /// <summary>
        /// Init main configuration set
        /// </summary>
        private void initMainConfigSet()
        {
            AudCfgConfigSet configSet = new AudCfgMainConfigSet();
            
            // The set is initialised before it is placed, and its HostControl is added only after
            // Init and SetMainForm.
            configSet.Init();
            ((AudCfgMainConfigSet)configSet).SetMainForm(this);

            this.configSets.Add(configSet);

            // Goes into the designer-made "Main" tab. Unlike job sets, the main set is not
            // subscribed to IVariableChanged here.
            this.mainConfigSetTab.Controls.Add(configSet.HostControl);
            configSet.HostControl.Dock = DockStyle.Fill;
            this.curConfigSet = configSet; 
        }

        /// <summary>
        /// Check whether the main configuration files exist or not
        /// </summary>
        private void checkFileExist()
        {
            string fileName = AudCfgPathManager.GlobalPathManager.MainCfgPath;
            FileInfo fileInfo = new FileInfo(fileName);
            // MainCfgPath is checked first, so if both files are missing only its message is
            // reported.
            if ( !fileInfo.Exists )
            {
                string message = string.Format("the file: [{0}] doesnot exist", fileName);
                // The exception carries no inner exception.
                throw new AudCfgException(message, null);
            }
            fileName = AudCfgPathManager.GlobalPathManager.AudConfigurationXmlPath;
            fileInfo = new FileInfo(fileName);
            if ( !fileInfo.Exists )
            {
                string message = string.Format("the file: [{0}] doesnot exist", fileName);
                throw new AudCfgException(message, null);
            }
        }

        /// <summary>
        /// Save panel-size before main-form's size changed.
        /// It is used to compute the floating value of controls.
        /// 
        /// It should be call in constructor.
        /// </summary>
        private void savePanelSize()
        {
            bottomPanelHeight = this.panel2.Height;
        }

        /// <summary>
        /// Adjust panel size and control location according to
        /// current form size.
        /// </summary>
        private void adjustPanelSize()
        {
            // Size is the outer form size, borders included, so the margins of 14 and 12 allow for
            // the frame.
            Size formSize = Size;

            toolBar.Size = new Size(formSize.Width-14, toolBar.Height);
            // Fills the gap between panel1's top and the docked bottom panel. With the designer
            // values this is 511 - 34 = 477.
            panel1.Size = new Size(formSize.Width-14, panel2.Location.Y-panel1.Location.Y);

            // Moves Apply so its right edge sits 12 pixels inside the form's width. Example: form
            // width 800, Apply at X=712 with the default width 75 gives diffWidth = 800 - 12 - 75
            // - 712 = 1.
            int diffWidth = formSize.Width-12 - this.buttonApply.Width - this.buttonApply.Location.X;
            // All three buttons shift by the same diffWidth, so their spacing of 80 stays fixed.
            this.buttonApply.Location = new Point(this.buttonApply.Location.X+diffWidth, this.buttonApply.Location.Y);
            this.buttonCancel.Location = new Point(this.buttonCancel.Location.X+diffWidth, this.buttonCancel.Location.Y);
            this.buttonOK.Location = new Point(this.buttonOK.Location.X+diffWidth, this.buttonOK.Location.Y);
        }

        /// <summary>
        /// Save all data to file
        /// </summary>
        private void saveAll()
        {
            // Each set saves its own data first, then the global data center saves everything.
            foreach ( AudCfgConfigSet configSet in configSets )
            {
                configSet.Save();
            }            
            AudCfgDataCenter.GlobalDataCenter.SaveAll();
        }
        
        /// <summary>
        /// Open new job configuration set
        /// </summary>
        private void openJobConfigSet()
        {
            // The working directory is captured here and restored once the job set has been added.
            string current = Directory.GetCurrentDirectory();
            OpenFileDialog fDialog = new OpenFileDialog();
            fDialog.Filter = "config files (*.cfg)|*.cfg";
            fDialog.RestoreDirectory = true;
            fDialog.Title = "Open Job Config File";
            if ( fDialog.ShowDialog()!= DialogResult.OK)
            {           
                return;
            }

            string fileName = fDialog.FileName; 
            // A dialog that returns OK with an empty name is treated as a cancel.
            if ( fileName.Length == 0 )
            {                
                return;
            }	
            // Passing true marks the file as an existing job being opened rather than a new one.
            addJobSpecFile(fileName, true);

            Directory.SetCurrentDirectory(current);
        }

        /// <summary>
        /// Open job configuration file according to path and name. 
        /// This method is called by Refresh command.
        /// </summary>
        /// <param name="path"></param>
        public void OpenJobConfigFile(string path)
        {
            // Splits the path into its parts. Example: "job1" gives directory "", file name "job1"
            // and extension "".
            string directory = Path.GetDirectoryName(path);
            string fileName = Path.GetFileName(path);
            string ext = Path.GetExtension(path);
        
            string message;
            // A bare file name gets the drawings folder from getDwgPath. So "job1" resolves into
            // the PATHDWG folder.
            if ( directory == null || directory == "" )
            {
                directory = getDwgPath();
            }
		
            // The name is validated before the directory is checked, so a bad name is reported
            // even when the directory is also missing.
            if ( !AudCfgStringHelper.IsValidFileName(fileName) )
            {
                message = string.Format("Invalid file name: {0}. A file name cannot be empty or contain any of following characters:\n{1}", fileName, AudCfgStringHelper.InvalidFileNameString);
                MessageBox.Show(message, "Open Job File");
                return;
            }
            if ( !Directory.Exists(directory) )
            {
                message = string.Format("Path \"{0}\" doesnot exist.", directory);
                MessageBox.Show(message, "Open Job File");
                return;
            }
            // The comparison ignores case, so "a.CFG" is kept as it is, while "a.txt" becomes
            // "a.txt.cfg".
            if ( !ext.ToLower().Equals(".cfg") )
            {
                fileName+=".cfg";
            }

            string fullPath = Path.Combine(directory, fileName);
            addJobSpecFile(fullPath, true);
    	}

        /// <summary>
        /// Add job specification file
        /// 
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="openJob"></param>
        private void addJobSpecFile(string fileName, bool openJob)
        {
            // A failed check shows a message box and returns without throwing, leaving the tabs
            // unchanged.
            string message;
            // The comparison ignores case and the kind of separator, as Windows paths do.
            if ( AudCfgPathManager.GlobalPathManager.MainCfgPath.Replace('\\', '/').ToUpper().Equals(fileName.Replace('\\', '/').ToUpper()) )
            {
                message = string.Format("File \"{0}\" is main configuration file, it is already opened.", fileName);
                MessageBox.Show(message, "Open Job Spec File Failed");
                return;
            }
            // Duplicate detection is delegated to the data center, using the path as given.
            if ( AudCfgDataCenter.GlobalDataCenter.IsJobSpecExist(fileName) )
            {
                message = string.Format("Job file \"{0}\" has already been opened.", fileName);
                MessageBox.Show(message, "Open Job Spec File Failed");
                return;			
            }
            AudCfgJobSpecConfigSet configSet = new AudCfgJobSpecConfigSet(fileName, openJob);
            
            configSet.Init();

            // If the data table check fails, the set is dropped before any tab or list entry is
            // made.
            if ( !configSet.CheckDataTable() )
            {
                return;
            }

            configSet.SetMainForm(this);
            // The tab title is the file name only, without its folder.
            string tabName = Path.GetFileName(fileName);
            TabPage jobConfigSetTab = new TabPage(tabName);
            this.cfgSetTabControl.TabPages.Add(jobConfigSetTab);
            
            this.configSets.Add(configSet);

            jobConfigSetTab.Controls.Add(configSet.HostControl);
            configSet.HostControl.Dock = DockStyle.Fill;

            // Job sets follow changes to the global IVariable table through this event.
            AudCfgIVariableTable.GlabalIVariableTable.IVariableChanged += new System.EventHandler(configSet.MainIVariableTable_Changed);
            // Selecting the new tab fires SelectedIndexChanged, which makes this set curConfigSet
            // through updateCurConfigSet.
            this.cfgSetTabControl.SelectedTab = jobConfigSetTab;
        }	
        
		/// <summary>
		/// Create a new job configuration set
		/// </summary>
		private void newJobSpecFile()
		{
			// A save dialog lets the user name a file that does not exist yet. It is then passed
			// with openJob false.
			SaveFileDialog fDialog = new SaveFileDialog();
            fDialog.Title = "New Job Config";
            fDialog.InitialDirectory = getDwgPath();
            fDialog.Filter = "config files (*.cfg)|*.cfg";
			if ( fDialog.ShowDialog().Equals(DialogResult.OK) ) 
			{
                string fileName = fDialog.FileName;
                addJobSpecFile(fileName, false);
            }
        }

        /// <summary>
        /// When the current tab has been changed, 
        /// update reference to the current configuration set. 
        /// </summary>
        private void updateCurConfigSet()
        {
            // Finds the set among the selected tab's child controls. This works only because a
            // set's HostControl is the set itself; if none matches, curConfigSet keeps its old
            // value.
            foreach ( Control control in cfgSetTabControl.SelectedTab.Controls )
            {
                if ( control is AudCfgConfigSet )
                {
                    curConfigSet = (AudCfgConfigSet)control;
                    // Only the main set restores the form's control state, such as the
                    // Import/Export buttons, when its tab is selected.
                    if ( curConfigSet is AudCfgMainConfigSet )
                    {
                        ((AudCfgMainConfigSet)curConfigSet).SetMainFormControlStatus();
                    }
                }
            }
        }

        /// <summary>
        /// Check whether zone-name and material-type combination in 
        /// aud_in_p.vl2 is valid or not in zone-editor-table. 
        /// If not, show a error-message-box and return false otherwise 
        /// return true.
        /// </summary>
        /// <returns></returns>
        private bool checkZoneTable()
        {
            // Only main sets are checked; job sets and null entries are skipped, and the loop
            // stops at the first failure.
            bool ret = true;
            foreach ( AudCfgConfigSet configSet in configSets )
            {
                if ( configSet != null
                    && configSet is AudCfgMainConfigSet
                    && !((AudCfgMainConfigSet)configSet).checkZoneTable() )
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Update security level
        /// </summary>
        private void updateSecurityLevel()
        {
            // The item is one of the strings "0" to "9" from initSecurity, so Convert.ToInt32
            // yields 0 to 9.
            string item = (string)securityCombo.SelectedItem;
            int level = Convert.ToInt32(item);
            string message;

            // If the manager accepts the change directly, the new level is reported in the status
            // bar and pushed to all sets.
            if ( (AudCfgSecurityManager.GlobalManager).ChangeCurrentLevel(level) )
            {
                message = string.Format("Security level set to {0}.", level);
                AudCfgStatusReporter.GlobalReporter.Report(message);
                propagateSecurityLevelChange();
            }
            else
            {
                // Otherwise a login form for the requested level is shown.
                AudCfgLoginForm loginForm = new AudCfgLoginForm(level);

                if ( AudCfgDialogHelper.ShowDialog(loginForm) == DialogResult.OK )
                {
                    propagateSecurityLevelChange();
                }

                // Whatever the login result, the combo is reset to the manager's actual level, so
                // a cancelled login reverts the display.
                this.securityCombo.SelectedItem = AudCfgSecurityManager.GlobalManager.CurrentLevel.ToString();
                this.securityCombo.Text = AudCfgSecurityManager.GlobalManager.CurrentLevel.ToString();
            }        
        }

        /// <summary>
        /// The values are positions in toolBar.Buttons. Position 2 is the separator, which matches
        /// no case, so the order given in AddRange must stay in step with this enum.
        /// </summary>
        private enum ToolBarButtonIndex : int
        {
            NewButton     = 0,
            OpenButton    = 1,
            ImportButton  = 3,
            ExportButton  = 4            
        }

        /// <summary>
        /// Propagate security level change from AudCfgMainForm to
        /// all configuration sets in it. 
        /// </summary>
        private void propagateSecurityLevelChange()
        {
            // The current set goes last, since it sets the toolbar's Import/Export buttons.
            foreach ( AudCfgConfigSet configSet in configSets )
            {
                if ( configSet != curConfigSet )
                {
                    configSet.UpdateSecurityLevel();
                }
            }
            // curConfigSet is set by initMainConfigSet in the constructor, so this call has a
            // target.
            curConfigSet.UpdateSecurityLevel();
        }

        /// <summary>
        /// Get tool bar reference
        /// </summary>
        /// <param name="controlName"></param>
        /// <returns></returns>
        public Control GetControlByName(string controlName)
        {
            // Matching is exact and case-sensitive; any other name returns null.
            if ( controlName.Equals("ToolBar") )
            {
                return this.toolBar;
            }
            return null;
        }

        /// <summary>
        /// Make control be enable/disable
        /// </summary>
        /// <param name="controlName"></param>
        /// <param name="enabled"></param>
        public void EnableControl(string controlName, bool enabled)
        {
            // Only these two button names are recognised; other names are ignored without error.
            if ( controlName.Equals("toolBarButtonImport") )
            {
                this.toolBarButtonImport.Enabled = enabled;
            }
            else if ( controlName.Equals("toolBarButtonExport") )
            {
                this.toolBarButtonExport.Enabled = enabled;
            }
        }

        /// <summary>
        /// Close current configuration set
        /// </summary>
        /// <param name="configSet"></param>
        public void CloseConfigSet(AudCfgConfigSet configSet)
        {
            // A set that is not in configSets is ignored, and no tab is touched.
            int index = configSets.IndexOf(configSet);
            if ( index >= 0 )
            {
                configSets.RemoveAt(index);
                foreach ( TabPage tabPage in cfgSetTabControl.TabPages )
                {
                    // The tab is found by the host control it contains, and the loop stops at the
                    // first match.
                    if ( tabPage.Controls.Contains(configSet.HostControl) )
                    {
                        cfgSetTabControl.TabPages.Remove(tabPage);                        
                        break;
                    }
                }
            }
        }

        private void ClearResource()
        {
            // Releases the global state shared across the program. Both close paths in OnClosing
            // call it.
            AudCfgMatOdbcProvider.CloseOdbcProvider();
            AudCfgMainConfigFileWrapper.ClearWrapper();
            AudCfgIVariableTable.GlabalIVariableTable.ClearDataTable();
            AudCfgDataCenter.GlobalDataCenter.ClearData();
        }

        /// <summary>
        /// Place panels and buttons once the form has been scaled, 
        /// since scaling moves them again after 'Size changed'.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            adjustPanelSize();
        }

        /// <summary>
        /// Cancel closing form
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // isExit is true only when OK or Cancel started the close, so those paths skip the
            // confirmation.
            if ( !isExit )
            {
                string caption = "AUD Configuration";
                string message = "Are you sure you want to exit?";
                DialogResult r = MessageBox.Show(message, caption, MessageBoxButtons.YesNo);
                if ( r == DialogResult.No )
                {
                    // Answering No cancels the close and skips ClearResource, so the global data
                    // stays loaded.
                    e.Cancel = true;
                    return;
                }
                ClearResource();
            }
            else
            {
                ClearResource();
            }
            // isExit is cleared after each close attempt, so it covers only the close that OK or
            // Cancel started.
            isExit = false;
        }

        /// <summary>
        /// Handle form's 'Size changed' event
        /// </summary>
        private void AudCfgMainForm4_SizeChanged(object sender, System.EventArgs e)
        {
            adjustPanelSize();
        }

        /// <summary>
        /// Handle 'Apply' button-click event
        /// </summary>
        private void buttonApply_Click(object sender, System.EventArgs e)
        {
            // A failed zone check leaves everything unsaved and the form open.
            if ( !checkZoneTable() )
                return;
            
            saveAll();
        }

        /// <summary>
        /// Handle 'Cancel' button-click event
        /// </summary>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // Closes without saving and without the confirmation prompt.
            isExit = true;
            Close();
        }

        /// <summary>
        /// handle 'OK' button-click event
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // A failed zone check saves nothing and keeps the form open.
            if ( !checkZoneTable() )
                return;
            
            // Set before Close so that OnClosing skips the Yes/No prompt.
            isExit = true;
            saveAll();
            Close();
        }

        /// <summary>
        /// Handle 'Tab-Control' selected-index-changed event
        /// </summary>
        private void cfgSetTabControl_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            updateCurConfigSet();
        }

        /// <summary>
        /// Handle ToolBar button-click event
        /// </summary>
        protected void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {			
            // The clicked button's position in the toolbar is cast to ToolBarButtonIndex. The
            // separator at index 2 falls through every case.
            int index = toolBar.Buttons.IndexOf(e.Button);

            switch ((ToolBarButtonIndex)index)
            {
                case ToolBarButtonIndex.NewButton:
                    newJobSpecFile();
                    break;
                case ToolBarButtonIndex.OpenButton:
                    openJobConfigSet();
                    break;
                case ToolBarButtonIndex.ImportButton:
                    // Import and Export act only when the selected tab holds the main set.
                    if ( curConfigSet != null
                        && curConfigSet is AudCfgMainConfigSet )
                    {
                        ((AudCfgMainConfigSet)curConfigSet).Import();
                    }
                    break;
                case ToolBarButtonIndex.ExportButton:
                    if ( curConfigSet != null
                        && curConfigSet is AudCfgMainConfigSet )
                    {
                        ((AudCfgMainConfigSet)curConfigSet).Export();
                    }
                    break;
            }
        }        

        /// <summary>
        /// Handle security combo box's 'SelectionChangeCommitted' event
        /// </summary>
        private void securityCombo_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // SelectionChangeCommitted fires only on user selection, not on the code that sets
            // SelectedItem, so resetting the combo in updateSecurityLevel does not call it again.
            updateSecurityLevel();
        }

    }
}
