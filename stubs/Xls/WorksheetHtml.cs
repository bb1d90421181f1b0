// Stands in for Spire.Xls, which no registry serves: Worksheet.SaveToHtml and Workbook.SaveToFile, handing on to NPOI.
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.OpenXmlFormats.Dml.Spreadsheet;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using Spire.Xls.Core.Spreadsheet;

namespace Spire.Xls
{
    public partial class Worksheet
    {
        /// <summary>
        /// Writes the used range (A1 to the last used row and column) as one table under body: one tr a row and
        /// one td a column, merged cells spanned and the cells they cover left out, each td styled inline with its
        /// height, font, alignment, fill and borders (widths without a unit, as the callers patch them). Each td stands
        /// on a line of its own, an empty one holding &amp;nbsp;. Pictures are data-URI imgs placed by a class rule in
        /// the style element. Both style modes write the same file.
        /// </summary>
        public void SaveToHtml(string fileName, HTMLOptions options)
        {
            // The options argument is never read, so pictures are always embedded as data URIs,
            // even when ImageEmbedded is false; in that case Spire.Xls writes the images out as
            // separate files instead.
            int rows = LastRow, columns = LastColumn;
            int[] widths = Enumerable.Range(0, columns).Select(ColumnWidth).ToArray();
            int[] heights = Enumerable.Range(0, rows).Select(RowHeight).ToArray();
            var css = new StringBuilder("table { border-collapse:collapse; }\r\n");
            var body = new StringBuilder();
            int n = 0;
            foreach (IPicture picture in GetPictures())
            {
                IClientAnchor a = picture.ClientAnchor;
                int left = X(a.Col1, a.Dx1), top = Y(a.Row1, a.Dy1);
                var oneCell = (picture as XSSFPicture)?.cellanchor as CT_OneCellAnchor; // no end cell, only a size
                int width = oneCell == null ? X(a.Col2, a.Dx2) - left : (int)(oneCell.ext.cx / 9525), height = oneCell == null ? Y(a.Row2, a.Dy2) - top : (int)(oneCell.ext.cy / 9525);
                string name = $"img{Index + 1}_{++n}";
                css.Append($".{name} {{ position:absolute; margin-top:{top}px; margin-left:{left}px; width:{width}px; height:{height}px; }}\r\n");
                body.Append($"<img class=\"{name}\" src=\"data:{picture.PictureData.MimeType};base64,{Convert.ToBase64String(picture.PictureData.Data)}\">\r\n");
            }

            body.Append("<table cellspacing=\"0\">\r\n");
            foreach (int width in widths)
            {
                body.Append($"<col style=\"width:{width}px\">\r\n");
            }
            var covered = new HashSet<(int, int)>();
            var spans = new Dictionary<(int, int), CellRangeAddress>();
            foreach (CellRangeAddress region in Sheet.MergedRegions)
            {
                spans[(region.FirstRow, region.FirstColumn)] = region;
                for (int r = region.FirstRow; r <= region.LastRow; r++)
                {
                    for (int c = region.FirstColumn; c <= region.LastColumn; c++)
                    {
                        covered.Add((r, c));
                    }
                }
            }
            var formatter = new DataFormatter();
            for (int r = 0; r < rows; r++)
            {
                body.Append("<tr>\r\n");
                for (int c = 0; c < columns; c++)
                {
                    if (spans.TryGetValue((r, c), out CellRangeAddress span))
                    {
                        int rowspan = Math.Min(span.LastRow, rows - 1) - r + 1, colspan = Math.Min(span.LastColumn, columns - 1) - c + 1;
                        body.Append("<td").Append(rowspan > 1 ? $" rowspan=\"{rowspan}\"" : "").Append(colspan > 1 ? $" colspan=\"{colspan}\"" : "");
                        body.Append(CellHtml(formatter, r, c, heights[r], Sheet.GetRow(r)?.GetCell(span.LastColumn), Sheet.GetRow(span.LastRow)?.GetCell(c)));
                    }
                    else if (!covered.Contains((r, c)))
                    {
                        ICell cell = Sheet.GetRow(r)?.GetCell(c);
                        body.Append("<td").Append(CellHtml(formatter, r, c, heights[r], cell, cell));
                    }
                }
                body.Append("</tr>\r\n");
            }
            body.Append("</table>\r\n");

            string html = "<html>\r\n<head>\r\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">\r\n"
                + $"<title>{Encode(Name)}</title>\r\n<style type=\"text/css\">\r\n{css}</style>\r\n</head>\r\n<body>\r\n{body}</body>\r\n</html>\r\n";
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            File.WriteAllText(fileName, html, new UTF8Encoding(true));

            int X(int column, int dx) => Enumerable.Range(0, column).Sum(ColumnWidth) + (int)Math.Round(Sheet is XSSFSheet ? dx / 9525.0 : dx / 1024.0 * ColumnWidth(column));
            int Y(int row, int dy) => Enumerable.Range(0, row).Sum(RowHeight) + (int)Math.Round(Sheet is XSSFSheet ? dy / 9525.0 : dy / 256.0 * RowHeight(row));
        }

        private int ColumnWidth(int column) => (int)Math.Round(Sheet.GetColumnWidthInPixels(column));

        private int RowHeight(int row) => (int)Math.Round((Sheet.GetRow(row)?.HeightInPoints ?? Sheet.DefaultRowHeightInPoints) * 96 / 72);

        /// <summary>The rest of the td from its attributes on: style, then the cell's text. The right and bottom borders come from the cells on those edges of a merge.</summary>
        private string CellHtml(DataFormatter formatter, int r, int c, int height, ICell right, ICell bottom)
        {
            ICell cell = Sheet.GetRow(r)?.GetCell(c);
            var style = new StringBuilder($"height:{height}px;");
            string text = "";
            if (cell != null)
            {
                ICellStyle s = cell.CellStyle;
                CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
                text = CellRange.TextOf(cell, number => formatter.FormatRawCellContents(number, s.DataFormat, s.GetDataFormatString()));
                IFont font = s.GetFont(Workbook.Book);
                style.Append($"font-family:'{font.FontName}';font-size:{font.FontHeightInPoints}pt;");
                style.Append(font.IsBold ? "font-weight:bold;" : "").Append(font.IsItalic ? "font-style:italic;" : "");
                style.Append(font.Underline != FontUnderlineType.None ? "text-decoration:underline;" : font.IsStrikeout ? "text-decoration:line-through;" : "");
                AppendColor(style, "color", font is XSSFFont xf ? xf.GetXSSFColor() : ((HSSFFont)font).GetHSSFColor((HSSFWorkbook)Workbook.Book));
                HorizontalAlignment align = s.Alignment;
                style.Append("text-align:").Append(align == HorizontalAlignment.Center || align == HorizontalAlignment.CenterSelection ? "center"
                    : align == HorizontalAlignment.Right || (align == HorizontalAlignment.General && type == CellType.Numeric) ? "right"
                    : align == HorizontalAlignment.Justify || align == HorizontalAlignment.Distributed ? "justify" : "left").Append(';');
                style.Append("vertical-align:").Append(s.VerticalAlignment == VerticalAlignment.Top ? "top" : s.VerticalAlignment == VerticalAlignment.Bottom ? "bottom" : "middle").Append(';');
                style.Append(s.WrapText ? "white-space:normal;" : "white-space:nowrap;");
                if (FillOf(s) != FillPattern.NoFill)
                {
                    AppendColor(style, "background-color", s.FillForegroundColorColor);
                }
                AppendBorder(style, "top", s.BorderTop, s, x => x.TopBorderXSSFColor, s.TopBorderColor);
                AppendBorder(style, "left", s.BorderLeft, s, x => x.LeftBorderXSSFColor, s.LeftBorderColor);
            }
            if (right != null)
            {
                ICellStyle s = right.CellStyle;
                AppendBorder(style, "right", s.BorderRight, s, x => x.RightBorderXSSFColor, s.RightBorderColor);
            }
            if (bottom != null)
            {
                ICellStyle s = bottom.CellStyle;
                AppendBorder(style, "bottom", s.BorderBottom, s, x => x.BottomBorderXSSFColor, s.BottomBorderColor);
            }
            return $" style=\"{style}\">{(text.Length == 0 ? "&nbsp;" : Encode(text).Replace("\n", "<br>"))}</td>\r\n";
        }

        private void AppendBorder(StringBuilder style, string side, BorderStyle border, ICellStyle s, Func<XSSFCellStyle, XSSFColor> xssfColor, short index)
        {
            if (border == BorderStyle.None)
            {
                return;
            }
            string line = border == BorderStyle.Double ? "double"
                : border == BorderStyle.Dotted || border == BorderStyle.Hair ? "dotted"
                : border.ToString().Contains("Dash") ? "dashed" : "solid";
            int width = border == BorderStyle.Medium || border == BorderStyle.Thick || border.ToString().StartsWith("Medium") || border == BorderStyle.Double ? 2 : 1;
            style.Append($"border-{side}-style:{line};border-{side}-width:{width};");
            AppendColor(style, $"border-{side}-color", s is XSSFCellStyle x ? xssfColor(x) : ((HSSFWorkbook)Workbook.Book).GetCustomPalette().GetColor(index));
        }

        /// <summary>The colour's red, green and blue, or null for none or automatic.</summary>
        internal static byte[] RgbOf(IColor color) =>
            color is XSSFColor x ? x.RGBWithTint ?? x.RGB : color is HSSFColor h && h.Indexed != HSSFColor.Automatic.Index ? h.RGB : null;

        private static void AppendColor(StringBuilder style, string property, IColor color)
        {
            byte[] rgb = RgbOf(color);
            if (rgb != null)
            {
                style.Append($"{property}:#{rgb[0]:x2}{rgb[1]:x2}{rgb[2]:x2};");
            }
        }

        /// <summary>The style's fill pattern; none for a patternFill without a patternType (as openpyxl writes), on which NPOI throws.</summary>
        internal static FillPattern FillOf(ICellStyle s)
        {
            try
            {
                return s.FillPattern;
            }
            catch (InvalidOperationException)
            {
                return FillPattern.NoFill;
            }
        }

        private static string Encode(string text) => text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
    }

    public partial class Workbook
    {
        /// <summary>
        /// Writes the workbook as .xlsx, the only version the callers save. A workbook read from .xls is copied into a
        /// new .xlsx: sheets, cell values (formulas as their last results), styles, merges, column widths, row heights,
        /// hidden rows, columns and sheets, page breaks and pictures.
        /// </summary>
        public void SaveToFile(string fileName, ExcelVersion version) => Write(Book as XSSFWorkbook ?? ToXlsx((HSSFWorkbook)Book), fileName);

        /// <summary>
        /// SaveToFile never reads its version argument, so ExcelVersion.Version97to2003 still
        /// produces .xlsx bytes here, while Spire.Xls writes the old binary format for that
        /// version.
        /// </summary>
        private static XSSFWorkbook ToXlsx(HSSFWorkbook xls)
        {
            var xlsx = new XSSFWorkbook();
            var styles = new Dictionary<short, ICellStyle>();
            HSSFPalette palette = xls.GetCustomPalette();
            XSSFColor Rgb(short index) => index == HSSFColor.Automatic.Index || palette.GetColor(index) == null ? null : new XSSFColor(palette.GetColor(index).RGB);
            for (int i = 0; i < xls.NumberOfSheets; i++)
            {
                ISheet from = xls.GetSheetAt(i), to = xlsx.CreateSheet(from.SheetName);
                xlsx.SetSheetHidden(i, xls.IsSheetHidden(i));
                to.DefaultRowHeight = from.DefaultRowHeight;
                to.DefaultColumnWidth = from.DefaultColumnWidth;
                int lastColumn = 0;
                for (int r = from.FirstRowNum; r <= from.LastRowNum; r++)
                {
                    IRow row = from.GetRow(r);
                    if (row == null)
                    {
                        continue;
                    }
                    IRow copy = to.CreateRow(r);
                    copy.Height = row.Height;
                    copy.ZeroHeight = row.ZeroHeight;
                    lastColumn = Math.Max(lastColumn, row.LastCellNum);
                    foreach (ICell cell in row.Cells)
                    {
                        ICell target = copy.CreateCell(cell.ColumnIndex);
                        if (!styles.TryGetValue(cell.CellStyle.Index, out ICellStyle style))
                        {
                            styles[cell.CellStyle.Index] = style = CopyStyle(cell.CellStyle, xls, xlsx, Rgb);
                        }
                        target.CellStyle = style;
                        switch (cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType)
                        {
                            case CellType.Numeric: target.SetCellValue(cell.NumericCellValue); break;
                            case CellType.String: target.SetCellValue(cell.StringCellValue); break;
                            case CellType.Boolean: target.SetCellValue(cell.BooleanCellValue); break;
                            case CellType.Error: target.SetCellErrorValue(cell.ErrorCellValue); break;
                        }
                    }
                }
                for (int c = 0; c < lastColumn; c++)
                {
                    to.SetColumnWidth(c, from.GetColumnWidth(c));
                    to.SetColumnHidden(c, from.IsColumnHidden(c));
                }
                foreach (CellRangeAddress region in from.MergedRegions)
                {
                    to.AddMergedRegion(region);
                }
                foreach (int b in from.RowBreaks)
                {
                    to.SetRowBreak(b);
                }
                foreach (int b in from.ColumnBreaks)
                {
                    to.SetColumnBreak(b);
                }
                foreach (HSSFPicture picture in (from.DrawingPatriarch as HSSFPatriarch)?.Children.OfType<HSSFPicture>() ?? Enumerable.Empty<HSSFPicture>())
                {
                    var a = (HSSFClientAnchor)picture.Anchor;
                    int Dx(int column, int dx) => (int)(dx / 1024.0 * from.GetColumnWidthInPixels(column) * 9525);
                    int Dy(int row, int dy) => (int)(dy / 256.0 * (from.GetRow(row)?.HeightInPoints ?? from.DefaultRowHeightInPoints) * 12700);
                    IDrawing drawing = to.CreateDrawingPatriarch();
                    int index = xlsx.AddPicture(picture.PictureData.Data, picture.PictureData.PictureType);
                    drawing.CreatePicture(drawing.CreateAnchor(Dx(a.Col1, a.Dx1), Dy(a.Row1, a.Dy1), Dx(a.Col2, a.Dx2), Dy(a.Row2, a.Dy2), a.Col1, a.Row1, a.Col2, a.Row2), index);
                }
            }
            return xlsx;
        }

        private static ICellStyle CopyStyle(ICellStyle s, HSSFWorkbook xls, XSSFWorkbook xlsx, Func<short, XSSFColor> rgb)
        {
            var style = (XSSFCellStyle)xlsx.CreateCellStyle();
            style.Alignment = s.Alignment;
            style.VerticalAlignment = s.VerticalAlignment;
            style.WrapText = s.WrapText;
            style.Indention = s.Indention;
            style.DataFormat = xlsx.CreateDataFormat().GetFormat(s.GetDataFormatString());
            style.BorderTop = s.BorderTop;
            style.BorderRight = s.BorderRight;
            style.BorderBottom = s.BorderBottom;
            style.BorderLeft = s.BorderLeft;
            style.SetTopBorderColor(rgb(s.TopBorderColor));
            style.SetRightBorderColor(rgb(s.RightBorderColor));
            style.SetBottomBorderColor(rgb(s.BottomBorderColor));
            style.SetLeftBorderColor(rgb(s.LeftBorderColor));
            if (s.FillPattern != FillPattern.NoFill)
            {
                style.SetFillForegroundColor(rgb(s.FillForegroundColor));
                style.FillPattern = s.FillPattern;
            }
            var font = (HSSFFont)s.GetFont(xls);
            var copy = (XSSFFont)CopyFont(xlsx, font);
            copy.SetColor(rgb(font.Color));
            style.SetFont(copy);
            return style;
        }
    }
}
