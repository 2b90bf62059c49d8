// Stand-in for the DevExpress XtraGrid GridControl (not served): the members the database viewer calls,
// over a System.Windows.Forms.DataGridView; ExportToXls writes a real .xls workbook through NPOI.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl, ISupportInitialize
    {
        private BaseView mainView;

        public GridControl()
        {
            Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false
            };
            Controls.Add(Grid);
            Views = new ViewCollection(this);
            EmbeddedNavigator = new ControlNavigator();
        }

        /// <summary>The grid that shows the rows.</summary>
        public DataGridView Grid { get; private set; }

        public object DataSource
        {
            get { return Grid.DataSource; }
            set { Grid.DataSource = value; }
        }

        public ViewCollection Views { get; private set; }

        public ViewCollection ViewCollection
        {
            get { return Views; }
        }

        public ControlNavigator EmbeddedNavigator { get; private set; }

        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                mainView = value;
                if (value != null)
                {
                    value.GridControl = this;
                    if (!Views.Contains(value))
                    {
                        Views.Add(value);
                    }
                }
            }
        }

        public BaseView DefaultView
        {
            get { return MainView; }
        }

        /// <summary>
        /// BeginInit and EndInit do nothing in this stub, whereas XtraGrid's GridControl holds back
        /// layout and data updates between them.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>Writes the shown columns and rows to an Excel 97-2003 workbook: a header row, then one row per grid row.</summary>
        public void ExportToXls(string fileName)
        {
            IWorkbook workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("Sheet1");
            List<DataGridViewColumn> columns = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn column in Grid.Columns)
            {
                if (column.Visible)
                {
                    columns.Add(column);
                }
            }
            columns.Sort((a, b) => a.DisplayIndex.CompareTo(b.DisplayIndex));

            IRow header = sheet.CreateRow(0);
            for (int i = 0; i < columns.Count; i++)
            {
                header.CreateCell(i).SetCellValue(columns[i].HeaderText);
            }
            int rowIndex = 1;
            foreach (DataGridViewRow gridRow in Grid.Rows)
            {
                if (gridRow.IsNewRow)
                {
                    continue;
                }
                IRow row = sheet.CreateRow(rowIndex++);
                for (int i = 0; i < columns.Count; i++)
                {
                    DataGridViewCell cell = gridRow.Cells[columns[i].Index];
                    object value = cell.Value;
                    if (value == null || value is DBNull)
                    {
                        continue;
                    }
                    if (value is IConvertible && !(value is string) && !(value is DateTime) && !(value is bool) && !(value is char))
                    {
                        row.CreateCell(i).SetCellValue(Convert.ToDouble(value));
                    }
                    else
                    {
                        row.CreateCell(i).SetCellValue(Convert.ToString(cell.FormattedValue));
                    }
                }
            }
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(stream);
            }
        }
    }

    /// <summary>The grid's record navigator; the stand-in shows none.</summary>
    public class ControlNavigator
    {
        public string Name { get; set; }
    }

    public class ViewCollection : List<BaseView>
    {
        private readonly GridControl gridControl;

        internal ViewCollection(GridControl gridControl)
        {
            this.gridControl = gridControl;
        }

        public new void AddRange(IEnumerable<BaseView> views)
        {
            foreach (BaseView view in views)
            {
                view.GridControl = gridControl;
                if (!Contains(view))
                {
                    Add(view);
                }
            }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }

        public GridControl GridControl { get; set; }

        /// <summary>Creates the columns anew from the grid's data source.</summary>
        public virtual void PopulateColumns()
        {
            if (GridControl == null)
            {
                return;
            }
            DataGridView grid = GridControl.Grid;
            object dataSource = grid.DataSource;
            grid.DataSource = null;
            grid.Columns.Clear();
            grid.AutoGenerateColumns = true;
            grid.DataSource = dataSource;
        }

        public void BeginInit()
        {
        }

        public virtual void EndInit()
        {
        }
    }
}
