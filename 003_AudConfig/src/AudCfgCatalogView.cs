/*
 * Shows a material catalog table on the left and, on the right, the assembly relation rows whose P
 * value matches the catalog row that has focus, with a draggable splitter between them. The
 * constructor captures the tables, builds both grids' styles (the catalog's from its view
 * definition in the CatalogView XML), then binds. The relation grid is refiltered each time the
 * current catalog cell changes. Width edits to any styled column are reported by name to the
 * parent panel, and UpdateColumnWidth applies a width by name to both grids. The left/right split
 * is kept as a ratio shared by all instances.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;
using System.Drawing;


namespace AudConfig
{
    class AudCfgCatalogView : UserControl
    {
        /// <summary>
        /// Fraction of the control's width given to the catalog grid. It is static, so a splitter
        /// drag in any view sets the split that every view applies the next time it becomes visible
        /// or is resized.
        /// </summary>
        private static double leftRatio = 0.7;
        private DataGrid dataGridCatalog;
        private Splitter splitter1;
        private DataGrid dataGridRelation;
        private DataTable dtMatCatalog;
        private DataTable dtAssemblyRelation;
        private DataView dvAssemblyRelation;
        private Container components = null;
        private AudCfgCatalogPanel parentPanel = null;

        private string viewName;

        /// <summary>
        /// Order matters: the grids must exist before styles are added to them, and the tables must
        /// be captured before bindData binds them and filters the relation view.
        /// </summary>
        public AudCfgCatalogView(AudCfgCatalogPanel panel, DataSet catalogDataSet, string viewName)
        {
            InitializeComponent();
            initData(panel, catalogDataSet, viewName);
            setupTableStyle();
            bindData();
        }

        /// <summary>
        /// The ColumnChanging handler is detached whether or not disposing is true, because the
        /// table belongs to the caller's DataSet and would otherwise keep calling into this
        /// disposed view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (dtMatCatalog != null)
            {
                this.dtMatCatalog.ColumnChanging -= new DataColumnChangeEventHandler(dtMatCatalog_ColumnChanging);
            }
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.dataGridCatalog = new System.Windows.Forms.DataGrid();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.dataGridRelation = new System.Windows.Forms.DataGrid();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridCatalog)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridRelation)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridCatalog
            // 
            this.dataGridCatalog.AllowNavigation = false;
            this.dataGridCatalog.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridCatalog.CaptionVisible = false;
            this.dataGridCatalog.DataMember = "";
            this.dataGridCatalog.Dock = System.Windows.Forms.DockStyle.Left;
            this.dataGridCatalog.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGridCatalog.Location = new System.Drawing.Point(0, 0);
            this.dataGridCatalog.Name = "dataGridCatalog";
            this.dataGridCatalog.Size = new System.Drawing.Size(416, 516);
            this.dataGridCatalog.TabIndex = 0;
            this.dataGridCatalog.CurrentCellChanged += new System.EventHandler(this.dataGridCatalog_CurrentCellChanged);
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(416, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 516);
            this.splitter1.TabIndex = 1;
            this.splitter1.TabStop = false;
            this.splitter1.LocationChanged += new System.EventHandler(this.splitter1_LocationChange);
            // 
            // dataGridRelation
            // 
            this.dataGridRelation.AllowNavigation = false;
            this.dataGridRelation.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridRelation.CaptionVisible = false;
            this.dataGridRelation.DataMember = "";
            this.dataGridRelation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridRelation.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGridRelation.Location = new System.Drawing.Point(419, 0);
            this.dataGridRelation.Name = "dataGridRelation";
            this.dataGridRelation.Size = new System.Drawing.Size(209, 516);
            this.dataGridRelation.TabIndex = 2;
            // 
            // AudCfgCatalogView
            // 
            this.Controls.Add(this.dataGridRelation);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.dataGridCatalog);
            this.Name = "AudCfgCatalogView";
            this.Size = new System.Drawing.Size(628, 516);
            this.VisibleChanged += new System.EventHandler(this.form_VisibleChanged);
            this.SizeChanged += new System.EventHandler(this.form_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridCatalog)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridRelation)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Either table may be absent from the DataSet, and its fields then stay null.
        /// </summary>
        private void initData(AudCfgCatalogPanel panel, DataSet catalogDataSet, string viewName)
        {
            this.parentPanel = panel;
            if (catalogDataSet.Tables.Contains("MatCatalog"))
            {
                this.dtMatCatalog = catalogDataSet.Tables["MatCatalog"];
                dtMatCatalog.ColumnChanging += new DataColumnChangeEventHandler(dtMatCatalog_ColumnChanging);
            }

            if (catalogDataSet.Tables.Contains("AssemblyRelation"))
            {
                this.dtAssemblyRelation = catalogDataSet.Tables["AssemblyRelation"];
                // P is made non-null with an empty-string default, so a relation row added before
                // any catalog row is selected gets "" rather than DBNull; navigateToCurrentRow
                // later replaces the default with the selected id.
                this.dtAssemblyRelation.Columns["P"].AllowDBNull = false;
                this.dtAssemblyRelation.Columns["P"].DefaultValue = "";

                // The view, not the table, is bound to the right-hand grid so that its RowFilter
                // can limit the grid to one parent's rows.
                this.dvAssemblyRelation = new DataView(this.dtAssemblyRelation);
            }

            this.viewName = viewName;
        }

        private void setupMatCatalogTableStyle()
        {
            string xpath = string.Format("/function/table/view[@name=\"{0}\"]/column/@name", this.viewName);
            string tableViewPath = string.Format("/function/table/view[@name=\"{0}\"]", this.viewName);
            AudCfgDataFunction function = AudCfgDataCenter.GlobalDataCenter.GetFunction("CatalogView");
            string[] columns = function.GetValueArrayByXPath(xpath);
            AudCfgDataGridTableStyle style = new AudCfgDataGridTableStyle();
            style.MappingName = "MatCatalog";
            style.AllowSorting = false;
            style.PreferredColumnWidth = 75;

            System.Xml.XmlNode viewNode = function.GetNodeByXPath(tableViewPath);
            // Sorting is on when the allowsorting attribute is missing or holds any value other
            // than "false" in any letter case, so the false set above is always replaced here.
            if (viewNode.Attributes["allowsorting"] != null)
            {
                if (viewNode.Attributes["allowsorting"].Value.ToLower().Equals("false"))
                {
                    style.AllowSorting = false;
                }
                else
                {
                    style.AllowSorting = true;
                }
            }
            else
            {
                style.AllowSorting = true;
            }

            DataGridColumnStyle gridStyle;
            foreach (string item in columns)
            {
                // Names the helper returns no style for are skipped, so the grid shows only
                // columns it can map.
                gridStyle = AudCfgCatalogHelper.Helper.GetCatalogColumnStyle(item);
                if (gridStyle != null)
                {
                    style.GridColumnStyles.Add(gridStyle);
                    gridStyle.WidthChanged += new System.EventHandler(column_WidthChanged);
                }
            }

            // Added last so it is the final column and absorbs leftover width; it takes its width
            // from PreferredColumnWidth, so the 75 set above must come before this call.
            style.AddEmptyColumn(this.dataGridCatalog);
            this.dataGridCatalog.TableStyles.Add(style);
        }

        /// <summary>
        /// Fixed two-column layout for the relation grid; P is not among the columns, and every row
        /// shown shares the P set by the filter.
        /// </summary>
        private void setupAssemblyRelationTableStyle()
        {
            DataGridTableStyle tableStyle = new DataGridTableStyle();
            tableStyle.MappingName = "AssemblyRelation";
            tableStyle.AllowSorting = true;
            tableStyle.RowHeadersVisible = true;
            tableStyle.PreferredColumnWidth = 75;

            DataGridColumnStyle assyCol = new DataGridTextBoxColumn();
            assyCol.MappingName = "Child";
            assyCol.HeaderText = "Sub-parts";
            assyCol.NullText = "";
            tableStyle.GridColumnStyles.Add(assyCol);
            // Width edits here are reported the same way as catalog columns, by mapping name.
            assyCol.WidthChanged += new System.EventHandler(column_WidthChanged);


            DataGridColumnStyle quantityCol = new DataGridTextBoxColumn();
            quantityCol.MappingName = "Quantity";
            quantityCol.HeaderText = "Quantity";
            quantityCol.NullText = "";
            tableStyle.GridColumnStyles.Add(quantityCol);
            quantityCol.WidthChanged += new System.EventHandler(column_WidthChanged);

            dataGridRelation.TableStyles.Add(tableStyle);
        }

        private void setupTableStyle()
        {
            setupMatCatalogTableStyle();

            setupAssemblyRelationTableStyle();
        }

        private void bindData()
        {
            // Bound with no DataMember, so each table style's MappingName must equal the table
            // name for the style to apply.
            this.dataGridCatalog.SetDataBinding(this.dtMatCatalog, null);
            this.dataGridRelation.SetDataBinding(this.dvAssemblyRelation, null);
            // "1=2" is never true, so the relation grid starts empty; navigateToCurrentRow
            // replaces the filter if a catalog row is already current.
            this.dvAssemblyRelation.RowFilter = "1=2";

            navigateToCurrentRow();
        }

        public void UpdateLocation(Point location)
        {
            if (this.splitter1.Location != location)
            {
                this.splitter1.Location = location;
            }
        }

        /// <summary>
        /// The name and the new width go to the parent panel's UpdateColumnWidthOnAllViews, which
        /// identifies the column by mapping name.
        /// </summary>
        private void propagateColumnWidthChange(DataGridColumnStyle column)
        {
            string colName = column.MappingName;
            int width = column.Width;
            this.parentPanel.UpdateColumnWidthOnAllViews(colName, width);
        }

        /// <summary>
        /// Looks the column up by mapping name in both grids and sets its width wherever it is
        /// found, so a name present in both grids is resized in each; unknown names change nothing.
        /// </summary>
        public void UpdateColumnWidth(string colName, int width)
        {
            DataGridTableStyle tableStyle = this.dataGridCatalog.TableStyles["MatCatalog"];
            if (tableStyle != null)
            {
                DataGridColumnStyle columnStyle = tableStyle.GridColumnStyles[colName];
                if (columnStyle != null)
                {
                    columnStyle.Width = width;
                }
            }
            tableStyle = this.dataGridRelation.TableStyles["AssemblyRelation"];
            if (tableStyle != null)
            {
                DataGridColumnStyle columnStyle = tableStyle.GridColumnStyles[colName];
                if (columnStyle != null)
                {
                    columnStyle.Width = width;
                }
            }
        }

        private void navigateToCurrentRow()
        {
            // CurrentRowIndex is -1 when there is no current row, and the previous filter is then
            // kept.
            int row = this.dataGridCatalog.CurrentRowIndex;
            if (row >= 0)
            {
                // The id is the text of the first displayed column of the current row, in the
                // order given by the table style.
                string id = this.dataGridCatalog[row, 0].ToString();
                // Escaping lets ids that contain quotes still match; for example, the id A1 gives
                // the filter P='A1'.
                string filter = "P='" + AudCfgStringHelper.GetEscapedFilterString(id) + "'";
                // New rows typed into the relation grid get the selected id as their P, tying them
                // to this catalog row.
                this.dtAssemblyRelation.Columns["p"].DefaultValue = id;
                this.dvAssemblyRelation.RowFilter = filter;
            }
        }
        #region Event Handling
        private void splitter1_LocationChange(object sender, EventArgs e)
        {
            if (this.splitter1.Visible && Width > 0)
            {
                // The split is stored as a ratio rather than in pixels, so it scales when the
                // control resizes; for example, a 439-pixel catalog grid in a 628-pixel control
                // stores about 0.699. The Width check avoids dividing by zero.
                leftRatio = ((double)this.dataGridCatalog.Width) / ((double)Width);
            }
        }

        private void form_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                // With the default ratio of 0.7 and a width of 628, the catalog grid gets 439
                // pixels, the splitter sits at 439 and the relation grid starts at 442, past the
                // 3-pixel splitter.
                int width = (int)(Width * leftRatio);
                this.dataGridCatalog.Width = width;
                this.splitter1.Location = new Point(width, 0);
                this.dataGridRelation.Location = new Point(width + this.splitter1.Width, 0);
            }
        }

        private void form_SizeChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                // Same layout as form_VisibleChanged, so the split keeps its proportion as the
                // control grows or shrinks.
                int width = (int)(Width * leftRatio);
                this.dataGridCatalog.Width = width;
                this.splitter1.Location = new Point(width, 0);
                this.dataGridRelation.Location = new Point(width + this.splitter1.Width, 0);
            }
        }

        private void column_WidthChanged(object sender, EventArgs e)
        {
            // The sender is the column style whose width changed, because every WidthChanged
            // subscription in this class is on a DataGridColumnStyle.
            DataGridColumnStyle column = (DataGridColumnStyle)sender;
            this.propagateColumnWidthChange(column);
        }

        private void dataGridCatalog_CurrentCellChanged(object sender, EventArgs e)
        {
            navigateToCurrentRow();
        }

        private void dtMatCatalog_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            // While FIELD_1 is changing, e.Row still holds the old value, so relation rows in the
            // view whose P equals that old value are given the proposed value and stay attached to
            // the renamed parent. Only rows in the currently filtered view are visited.
            if (e.Column.ColumnName.Equals("FIELD_1"))
            {
                foreach (DataRowView drv in dvAssemblyRelation)
                {
                    if (drv.Row["P"].ToString().Equals(e.Row[e.Column]))
                    {
                        drv.Row["P"] = e.ProposedValue;
                    }
                }
            }
        }
        #endregion
    }
}
