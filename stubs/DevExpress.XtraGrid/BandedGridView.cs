// Stand-in for the DevExpress XtraGrid banded view (not served): one band over all the grid's columns,
// its options applied to the DataGridView of the GridControl.
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class BandedGridView : BaseView
    {
        public BandedGridView()
        {
            Bands = new GridBandCollection(this);
            OptionsBehavior = new OptionsBehavior();
            OptionsCustomization = new OptionsCustomization();
            OptionsSelection = new OptionsSelection();
            OptionsView = new OptionsView();
        }

        public GridBandCollection Bands { get; private set; }

        public OptionsBehavior OptionsBehavior { get; private set; }

        public OptionsCustomization OptionsCustomization { get; private set; }

        public OptionsSelection OptionsSelection { get; private set; }

        public OptionsView OptionsView { get; private set; }

        /// <summary>Applies the options set in the designer to the grid.</summary>
        public override void EndInit()
        {
            // ShowBands, ShowGroupPanel and AllowGroup are stored but never applied, so no band
            // header or group panel appears, and options changed after EndInit have no effect,
            // unlike XtraGrid, which applies view options as they are set.
            if (GridControl == null)
            {
                return;
            }
            DataGridView grid = GridControl.Grid;
            grid.ReadOnly = !OptionsBehavior.Editable;
            grid.MultiSelect = OptionsSelection.MultiSelect;
            grid.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
        }
    }

    public class GridBandCollection : List<GridBand>
    {
        private readonly BandedGridView view;

        internal GridBandCollection(BandedGridView view)
        {
            this.view = view;
        }

        public new void AddRange(IEnumerable<GridBand> bands)
        {
            foreach (GridBand band in bands)
            {
                band.View = view;
                Add(band);
            }
        }
    }

    public class GridBand
    {
        public string Caption { get; set; }

        public string Name { get; set; }

        internal BandedGridView View { get; set; }

        /// <summary>The band's columns, in the order the grid generated them.</summary>
        public BandedGridColumnCollection Columns
        {
            // In XtraGrid a band's Columns holds only the columns placed in that band; here every
            // band gives all the grid's columns, and a band not added through Bands.AddRange has
            // no View.
            get { return new BandedGridColumnCollection(View.GridControl.Grid); }
        }
    }

    public class BandedGridColumnCollection
    {
        private readonly DataGridView grid;

        internal BandedGridColumnCollection(DataGridView grid)
        {
            this.grid = grid;
        }

        public BandedGridColumn this[int index]
        {
            get { return new BandedGridColumn(grid, grid.Columns[index]); }
        }
    }

    public class BandedGridColumn
    {
        private readonly DataGridView grid;
        private readonly DataGridViewColumn column;

        internal BandedGridColumn(DataGridView grid, DataGridViewColumn column)
        {
            this.grid = grid;
            this.column = column;
            DisplayFormat = new FormatInfo(column);
        }

        public FormatInfo DisplayFormat { get; private set; }

        /// <summary>Widens the column to its content.</summary>
        public void BestFit()
        {
            grid.AutoResizeColumn(column.Index, DataGridViewAutoSizeColumnMode.AllCells);
        }
    }

    public class FormatInfo
    {
        private readonly DataGridViewColumn column;

        internal FormatInfo(DataGridViewColumn column)
        {
            this.column = column;
        }

        // The column keeps both settings; as in the grid it stands for, the format string applies only
        // once a format type is set.
        public FormatType FormatType
        {
            get { return column.Tag is FormatType ? (FormatType)column.Tag : FormatType.None; }
            set { column.Tag = value; Apply(); }
        }

        public string FormatString
        {
            get { return column.DefaultCellStyle.Tag as string ?? ""; }
            set { column.DefaultCellStyle.Tag = value; Apply(); }
        }

        private void Apply()
        {
            column.DefaultCellStyle.Format = FormatType == FormatType.None ? "" : FormatString;
        }
    }

    public class OptionsBehavior
    {
        public OptionsBehavior()
        {
            Editable = true;
        }

        public bool Editable { get; set; }
    }

    public class OptionsCustomization
    {
        public bool AllowGroup { get; set; }
    }

    public class OptionsSelection
    {
        public bool MultiSelect { get; set; }
    }

    public class OptionsView
    {
        public bool ColumnAutoWidth { get; set; }

        public bool ShowBands { get; set; }

        public bool ShowGroupPanel { get; set; }
    }
}

namespace DevExpress.Utils
{
    public enum FormatType
    {
        None,
        DateTime
    }
}
