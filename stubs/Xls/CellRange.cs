// Stands in for Spire.Xls, which no registry serves: only the members SpireDemo01 calls, handing on to NPOI.
using System.Globalization;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace Spire.Xls
{
    /// <summary>A block of cells, 1-based from its first row and column to its last.</summary>
    public class CellRange
    {
        private readonly Worksheet worksheet;

        internal CellRange(Worksheet worksheet, int row, int column, int lastRow, int lastColumn)
        {
            this.worksheet = worksheet;
            Row = row;
            Column = column;
            LastRow = lastRow;
            LastColumn = lastColumn;
        }

        public int Row { get; }

        public int Column { get; }

        internal int LastRow { get; }

        public int LastColumn { get; }

        public int ColumnCount => LastColumn - Column + 1;

        public CellRange this[int row, int column, int lastRow, int lastColumn] => new CellRange(worksheet, row, column, lastRow, lastColumn);

        public CellRange this[string name]
        {
            get
            {
                CellRangeAddress address = CellRangeAddress.ValueOf(name);
                return new CellRange(worksheet, address.FirstRow + 1, address.FirstColumn + 1, address.LastRow + 1, address.LastColumn + 1);
            }
        }

        /// <summary>One range a cell, row by row.</summary>
        public List<CellRange> CellList
        {
            get
            {
                var cells = new List<CellRange>();
                for (int r = Row; r <= LastRow; r++)
                {
                    for (int c = Column; c <= LastColumn; c++)
                    {
                        cells.Add(new CellRange(worksheet, r, c, r, c));
                    }
                }
                return cells;
            }
        }

        /// <summary>The first cell's text; setting it stores a number when the text reads as one.</summary>
        public string Value
        {
            get
            {
                ICell cell = worksheet.Sheet.GetRow(Row - 1)?.GetCell(Column - 1);
                return cell == null ? "" : TextOf(cell, number => number.ToString(CultureInfo.InvariantCulture));
            }
            set
            {
                if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double number))
                {
                    NumberValue = number;
                }
                else
                {
                    Text = value;
                }
            }
        }

        public double NumberValue
        {
            set
            {
                FirstCell().SetBlank(); // as in Text
                FirstCell().SetCellValue(value);
                worksheet.Changed();
            }
        }

        /// <summary>Stores the text as it is; empty text clears the cell.</summary>
        public string Text
        {
            set
            {
                ICell cell = FirstCell();
                cell.SetBlank(); // drops an inline string too, which NPOI's SetCellValue would keep and read back over the new text
                if (!string.IsNullOrEmpty(value))
                {
                    cell.SetCellValue(value);
                }
                worksheet.Changed();
            }
        }

        public string NumberFormat => FirstCell().CellStyle.GetDataFormatString();

        public double ColumnWidth
        {
            get => worksheet.Sheet.GetColumnWidth(Column - 1) / 256.0;
            set => worksheet.Sheet.SetColumnWidth(Column - 1, (int)Math.Round(value * 256));
        }

        public bool IsBlank => CellList.All(c => c.Value == "");

        public bool HasMerged => MergeArea != null;

        /// <summary>The merged block that holds the first cell, or null.</summary>
        public CellRange MergeArea
        {
            get
            {
                foreach (CellRangeAddress region in worksheet.Sheet.MergedRegions)
                {
                    if (region.IsInRange(Row - 1, Column - 1))
                    {
                        return new CellRange(worksheet, region.FirstRow + 1, region.FirstColumn + 1, region.LastRow + 1, region.LastColumn + 1);
                    }
                }
                return null;
            }
        }

        public bool IsGroupedByRow => worksheet.Sheet.GetRow(Row - 1)?.OutlineLevel > 0;

        public void UngroupByRows() => worksheet.Sheet.UngroupRow(Row - 1, LastRow - 1);

        public bool IsGroupedByColumn => worksheet.Sheet.GetColumnOutlineLevel(Column - 1) > 0;

        public void UngroupByColumns() => worksheet.Sheet.UngroupColumn(Column - 1, LastColumn - 1);

        public CellStyle Style => new CellStyle(this, worksheet.Workbook);

        public BordersCollection Borders => new BordersCollection(this);

        public void Merge()
        {
            if (LastRow > Row || LastColumn > Column)
            {
                worksheet.Sheet.AddMergedRegion(new CellRangeAddress(Row - 1, LastRow - 1, Column - 1, LastColumn - 1));
            }
        }

        /// <summary>The cell's text (a formula's last result), with numbers written by the given function.</summary>
        internal static string TextOf(ICell cell, Func<double, string> number)
        {
            switch (cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType)
            {
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Numeric:
                    return number(cell.NumericCellValue);
                case CellType.Boolean:
                    return cell.BooleanCellValue ? "TRUE" : "FALSE";
                case CellType.Error:
                    return FormulaError.ForInt(cell.ErrorCellValue).String;
                default:
                    return "";
            }
        }

        internal ICell FirstCell() => Cell(Row, Column);

        private ICell Cell(int row, int column)
        {
            IRow sheetRow = worksheet.Sheet.GetRow(row - 1) ?? worksheet.Sheet.CreateRow(row - 1);
            return sheetRow.GetCell(column - 1) ?? sheetRow.CreateCell(column - 1);
        }

        /// <summary>Gives every cell of the range its style with one change.</summary>
        internal void Restyle(string change, Action<ICellStyle> apply)
        {
            for (int r = Row; r <= LastRow; r++)
            {
                for (int c = Column; c <= LastColumn; c++)
                {
                    worksheet.Workbook.Restyle(Cell(r, c), change, apply);
                }
            }
            worksheet.Changed();
        }
    }

    public class CellStyle
    {
        private readonly CellRange range;
        private readonly Workbook workbook;

        internal CellStyle(CellRange range, Workbook workbook)
        {
            this.range = range;
            this.workbook = workbook;
        }

        /// <summary>The fill colour; white where the cell has no fill.</summary>
        public System.Drawing.Color Color
        {
            get
            {
                ICellStyle style = range.FirstCell().CellStyle;
                if (Worksheet.FillOf(style) == FillPattern.NoFill)
                {
                    return System.Drawing.Color.FromArgb(255, 255, 255, 255);
                }
                byte[] rgb = Worksheet.RgbOf(style.FillForegroundColorColor);
                return rgb == null ? System.Drawing.Color.FromArgb(255, 255, 255, 255) : System.Drawing.Color.FromArgb(255, rgb[0], rgb[1], rgb[2]);
            }
            set
            {
                range.Restyle("fill" + value.ToArgb(), s =>
                {
                    if (s is XSSFCellStyle xssf)
                    {
                        xssf.SetFillForegroundColor(new XSSFColor(new byte[] { value.R, value.G, value.B }));
                    }
                    else
                    {
                        s.FillForegroundColor = workbook.ColorIndex(value);
                    }
                    s.FillPattern = FillPattern.SolidForeground;
                });
            }
        }

        public ExcelFont Font => new ExcelFont(range, workbook);

        public string NumberFormat
        {
            set => range.Restyle("format" + value, s => s.DataFormat = workbook.Book.CreateDataFormat().GetFormat(value));
        }

        public HorizontalAlignType HorizontalAlignment
        {
            // Any alignment other than Center or Left becomes Right in this stub, whereas
            // Spire.Xls applies each HorizontalAlignType value as given.
            set => range.Restyle("align" + value, s => s.Alignment = value == HorizontalAlignType.Center ? NPOI.SS.UserModel.HorizontalAlignment.Center : value == HorizontalAlignType.Left ? NPOI.SS.UserModel.HorizontalAlignment.Left : NPOI.SS.UserModel.HorizontalAlignment.Right);
        }

        public bool WrapText
        {
            set => range.Restyle("wrap" + value, s => s.WrapText = value);
        }
    }

    public class ExcelFont
    {
        private readonly CellRange range;
        private readonly Workbook workbook;

        internal ExcelFont(CellRange range, Workbook workbook)
        {
            this.range = range;
            this.workbook = workbook;
        }

        public System.Drawing.Color Color
        {
            set => range.Restyle("font" + value.ToArgb(), s => s.SetFont(workbook.CopyFont(s.GetFont(workbook.Book), value)));
        }
    }
}
