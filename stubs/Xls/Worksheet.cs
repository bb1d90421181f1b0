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

        public CellRange[] Rows => Enumerable.Range(1, LastRow).Select(r => new CellRange(this, r, 1, r, LastColumn)).ToArray();

        public CellRange[] Columns => Enumerable.Range(1, LastColumn).Select(c => new CellRange(this, 1, c, LastRow, c)).ToArray();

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
            if (rowIndex - 1 <= Sheet.LastRowNum)
            {
                Sheet.ShiftRows(rowIndex - 1, Sheet.LastRowNum, 1);
            }
            Sheet.CreateRow(rowIndex - 1);
            Changed();
        }

        public void DeleteRow(int index)
        {
            int row = index - 1;
            for (int i = Sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                CellRangeAddress region = Sheet.GetMergedRegion(i);
                if (region.FirstRow == row && region.LastRow == row)
                {
                    Sheet.RemoveMergedRegion(i);
                }
            }
            IRow old = Sheet.GetRow(row);
            if (old != null)
            {
                Sheet.RemoveRow(old);
            }
            if (row < Sheet.LastRowNum)
            {
                Sheet.ShiftRows(row + 1, Sheet.LastRowNum, -1);
            }
            Changed();
        }

        public void DeleteColumn(int index)
        {
            int column = index - 1;
            for (int i = Sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                CellRangeAddress region = Sheet.GetMergedRegion(i);
                if (region.FirstColumn == column && region.LastColumn == column)
                {
                    Sheet.RemoveMergedRegion(i);
                }
            }
            for (int r = Sheet.FirstRowNum; r <= Sheet.LastRowNum; r++)
            {
                ICell cell = Sheet.GetRow(r)?.GetCell(column);
                if (cell != null)
                {
                    cell.Row.RemoveCell(cell);
                }
            }
            int last = Math.Max(LastColumn - 1, column);
            if (column < last && Sheet is XSSFSheet xssf)
            {
                xssf.ShiftColumns(column + 1, last, -1);
            }
            else if (column < last)
            {
                ShiftCellsLeft(column + 1, last);
            }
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
                        row.MoveCell(from, c - 1);
                    }
                }
            }
            for (int c = first; c <= last; c++)
            {
                Sheet.SetColumnWidth(c - 1, Sheet.GetColumnWidth(c));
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
