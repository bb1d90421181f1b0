// Stands in for Spire.Xls, which no registry serves: only the members SpireDemo01 calls, handing on to NPOI.
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;

namespace Spire.Xls
{
    /// <summary>A sheet; rows and columns are 1-based, and the used range starts at A1.</summary>
    public partial class Worksheet
    {
        internal readonly Workbook Workbook;
        internal readonly ISheet Sheet;
        private int lastRow = -1, lastColumn;
        private CellRange[] rows, columns;

        internal Worksheet(Workbook workbook, ISheet sheet)
        {
            Workbook = workbook;
            Sheet = sheet;
        }

        public string Name => Sheet.SheetName;

        public int Index => Workbook.Book.GetSheetIndex(Sheet);

        public bool IsEmpty => LastRow == 0;

        public bool IsPasswordProtected => Sheet.Protect;

        public WorksheetVisibility Visibility => Workbook.Book.IsSheetHidden(Index) || Workbook.Book.IsSheetVeryHidden(Index) ? WorksheetVisibility.Hidden : WorksheetVisibility.Visible;

        /// <summary>The last row that holds a value or a style of its own.</summary>
        public int LastRow
        {
            get
            {
                FindUsedRange();
                return lastRow;
            }
        }

        internal int LastColumn
        {
            get
            {
                FindUsedRange();
                return lastColumn;
            }
        }

        public CellRange[] Rows
        {
            get
            {
                FindUsedRange();
                return rows ??= Enumerable.Range(1, lastRow).Select(r => new CellRange(this, r, 1, r, lastColumn)).ToArray();
            }
        }

        public CellRange[] Columns
        {
            get
            {
                FindUsedRange();
                return columns ??= Enumerable.Range(1, lastColumn).Select(c => new CellRange(this, 1, c, lastRow, c)).ToArray();
            }
        }

        public CellRange this[int row, int column] => new CellRange(this, row, column, row, column);

        public CellRange Range => new CellRange(this, 1, 1, Math.Max(LastRow, 1), Math.Max(LastColumn, 1));

        public HPageBreaksCollection HPageBreaks => new HPageBreaksCollection(Sheet);

        public VPageBreaksCollection VPageBreaks => new VPageBreaksCollection(Sheet);

        public PicturesCollection Pictures => new PicturesCollection(this);

        public HyperLinksCollection HyperLinks => new HyperLinksCollection(Sheet);

        public bool GetRowIsHide(int rowIndex) => Sheet.GetRow(rowIndex - 1)?.ZeroHeight == true;

        public bool GetColumnIsHide(int columnIndex) => Sheet.IsColumnHidden(columnIndex - 1);

        public void InsertRow(int rowIndex)
        {
            MoveRows(rowIndex - 1, 1);
            Sheet.CreateRow(rowIndex - 1);
            Changed();
        }

        public void DeleteRow(int index)
        {
            int row = index - 1;
            IRow old = Sheet.GetRow(row);
            if (old != null)
            {
                Sheet.RemoveRow(old);
            }
            MoveRows(row, -1);
            Changed();
        }

        public void DeleteColumn(int index)
        {
            int column = index - 1;
            List<CellRangeAddress> regions = TakeMerges();
            for (int r = Sheet.FirstRowNum; r <= Sheet.LastRowNum; r++)
            {
                ICell cell = Sheet.GetRow(r)?.GetCell(column);
                if (cell != null)
                {
                    cell.Row.RemoveCell(cell);
                }
            }
            int last = Math.Max(LastColumn - 1, column);
            var widths = Enumerable.Range(column + 1, last - column + 1).Select(c => (Width: Sheet.GetColumnWidth(c), Hidden: Sheet.IsColumnHidden(c))).ToList();
            if (column < last && Sheet is XSSFSheet xssf)
            {
                xssf.ShiftColumns(column + 1, last, -1);
            }
            else if (column < last)
            {
                ShiftCellsLeft(column + 1, last);
            }
            for (int c = column; c <= last; c++)
            {
                Sheet.SetColumnWidth(c, widths[c - column].Width);
                Sheet.SetColumnHidden(c, widths[c - column].Hidden);
            }
            PutMerges(regions, int.MaxValue, column, -1);
            Changed();
        }

        /// <summary>The pictures drawn on the sheet.</summary>
        internal List<IPicture> GetPictures()
        {
            if (Sheet is XSSFSheet xssf)
            {
                var drawing = xssf.GetDrawingPatriarch();
                return drawing == null ? new List<IPicture>() : drawing.GetShapes().OfType<IPicture>().ToList();
            }
            var patriarch = ((HSSFSheet)Sheet).DrawingPatriarch as HSSFPatriarch;
            return patriarch == null ? new List<IPicture>() : patriarch.Children.OfType<IPicture>().ToList();
        }

        /// <summary>NPOI drops the merges of the cells it shifts back, so they are taken off before a delete.</summary>
        private List<CellRangeAddress> TakeMerges()
        {
            List<CellRangeAddress> regions = Sheet.MergedRegions;
            for (int i = Sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                Sheet.RemoveMergedRegion(i);
            }
            return regions;
        }

        /// <summary>
        /// Moves the rows below row (from row itself when inserting) by rows down, or up when negative, with their heights,
        /// hidden flags and merges; NPOI's shift leaves the heights and drops the merges.
        /// </summary>
        private void MoveRows(int row, int by)
        {
            List<CellRangeAddress> regions = TakeMerges();
            int first = by > 0 ? row : row + 1, last = Sheet.LastRowNum;
            var heights = Enumerable.Range(first, Math.Max(last - first + 1, 0)).Select(r => Sheet.GetRow(r))
                .Select(r => (Height: r == null || r.Height == Sheet.DefaultRowHeight ? (short)-1 : r.Height, Hidden: r?.ZeroHeight == true)).ToList();
            if (first <= last)
            {
                Sheet.ShiftRows(first, last, by);
            }
            for (int r = Math.Min(first, first + by); r <= last + Math.Max(by, 0); r++)
            {
                IRow moved = Sheet.GetRow(r);
                int source = r - by - first;
                if (moved != null)
                {
                    bool came = source >= 0 && source < heights.Count;
                    moved.Height = came ? heights[source].Height : (short)-1;
                    moved.ZeroHeight = came && heights[source].Hidden;
                }
            }
            PutMerges(regions, row, int.MaxValue, by);
        }

        /// <summary>
        /// Puts the merges back, moved for the inserted or deleted row or column: those below or right of it move, those
        /// across it grow or shrink, and those wholly in a deleted row or column go with it.
        /// </summary>
        private void PutMerges(List<CellRangeAddress> regions, int row, int column, int by)
        {
            foreach (CellRangeAddress region in regions)
            {
                int firstRow = Moved(region.FirstRow, row, by, true), lastRow = Moved(region.LastRow, row, by, false);
                int firstColumn = Moved(region.FirstColumn, column, by, true), lastColumn = Moved(region.LastColumn, column, by, false);
                if (lastRow >= firstRow && lastColumn >= firstColumn && (lastRow > firstRow || lastColumn > firstColumn))
                {
                    Sheet.AddMergedRegion(new CellRangeAddress(firstRow, lastRow, firstColumn, lastColumn));
                }
            }
        }

        /// <summary>Where a merge's first or last row (or column) goes when one is inserted (by 1) or deleted (by -1) at at.</summary>
        private static int Moved(int index, int at, int by, bool first) => index > at || index == at && (by > 0 || !first) ? index + by : index;

        /// <summary>Moves the cells of columns first..last one column to the left (the old format has no column shift).</summary>
        private void ShiftCellsLeft(int first, int last)
        {
            for (int r = Sheet.FirstRowNum; r <= Sheet.LastRowNum; r++)
            {
                IRow row = Sheet.GetRow(r);
                for (int c = first; row != null && c <= last; c++)
                {
                    ICell from = row.GetCell(c);
                    if (from != null)
                    {
                        row.CopyCell(c, c - 1); // NPOI's MoveCell leaves the cell's record in its old column
                        row.RemoveCell(from);
                    }
                }
            }
        }

        internal void Changed() => lastRow = -1;

        private void FindUsedRange()
        {
            if (lastRow >= 0)
            {
                return;
            }
            lastRow = 0;
            lastColumn = 0;
            rows = columns = null;
            for (int r = Sheet.FirstRowNum; r <= Sheet.LastRowNum; r++)
            {
                IRow row = Sheet.GetRow(r);
                if (row == null)
                {
                    continue;
                }
                foreach (ICell cell in row.Cells)
                {
                    if (cell.CellType != CellType.Blank || cell.CellStyle.Index != 0)
                    {
                        lastRow = r + 1;
                        lastColumn = Math.Max(lastColumn, cell.ColumnIndex + 1);
                    }
                }
            }
            foreach (CellRangeAddress region in Sheet.MergedRegions)
            {
                if (region.FirstRow < lastRow)
                {
                    lastColumn = Math.Max(lastColumn, region.LastColumn + 1);
                }
            }
        }
    }
}
