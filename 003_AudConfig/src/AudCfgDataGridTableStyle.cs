/*
 * A table style that adds a trailing read-only filler column and resizes it whenever its grid's
 * size or data source changes, so that the columns fill the grid's client width. AddEmptyColumn
 * must be called after the real columns are added, and it must be given the grid that will hold
 * the style.
 */
using System;
using System.Windows.Forms;

namespace AudConfig
{
    class AudCfgDataGridTableStyle : DataGridTableStyle
    {
        /// <summary>
        /// Pixels subtracted from the spare width, on top of the column and row-header totals.
        /// </summary>
        private int DataGrid_BorderWidth = 4;
        internal AudCfgDataGridTableStyle() : base()
        {
            this.PreferredColumnWidth = 100;
        }

        public void AddEmptyColumn(DataGrid dataGrid)
        {
            DataGridColumnStyle column = new DataGridTextBoxColumn();
            column.MappingName = "ForLastColumnWiden";
            column.HeaderText = "";
            column.ReadOnly = true;
            // The width is taken from PreferredColumnWidth at call time; later changes to it don't
            // affect this column until the next resize.
            column.Width = this.PreferredColumnWidth;
            column.NullText = "";
            this.GridColumnStyles.Add(column);

            if (dataGrid != null)
            {
                dataGrid.DataSourceChanged += new EventHandler(dataGrid_DataSourceChanged);
                dataGrid.SizeChanged += new EventHandler(dataGrid_SizeChanged);
            }
        }

        /// <summary>
        /// Sums all column widths, the filler included, plus the row header width when row headers
        /// are shown; returns -1 when there are no columns.
        /// </summary>
        private int GetGridColumnWidth()
        {
            if (this.GridColumnStyles.Count == 0)
                return -1;

            int resultValue = 0;
            foreach (DataGridColumnStyle item in this.GridColumnStyles)
            {
                resultValue = resultValue + item.Width;
            }

            if (RowHeadersVisible)
            {
                return resultValue + this.RowHeaderWidth;
            }
            else
            {
                return resultValue;
            }
        }


        private void dataGrid_DataSourceChanged(object sender, EventArgs e)
        {
            this.dataGrid_SizeChanged(this, new EventArgs());
        }
        private void dataGrid_SizeChanged(object sender, EventArgs e)
        {
            // DataGrid is the grid this style has been added to and is null until then, so events
            // that arrive before that do nothing.
            if (this.DataGrid != null)
            {
                int columnWidth = GetGridColumnWidth();
                if (columnWidth != -1)
                {
                    int clientWidth = this.DataGrid.ClientSize.Width;
                    if (this.GridColumnStyles.Count > 0)
                    {

                        // The filler takes whatever width is left over: a filler of 75, a client
                        // width of 600 and columns plus header totalling 485 give 75 + 600 - 485 -
                        // 4 = 186. A result at or below PreferredColumnWidth falls back to
                        // PreferredColumnWidth instead of shrinking the column.
                        int width = this.GridColumnStyles[this.GridColumnStyles.Count - 1].Width + clientWidth - columnWidth - this.DataGrid_BorderWidth;
                        if (width > this.PreferredColumnWidth)
                        {
                            this.GridColumnStyles[this.GridColumnStyles.Count - 1].Width = width;
                        }
                        else
                        {
                            this.GridColumnStyles[this.GridColumnStyles.Count - 1].Width = this.PreferredColumnWidth;
                        }
                    }
                }
                this.DataGrid.Invalidate(true);
            }

        }
    }
}
