/*
 * Loads Excel workbooks with Spire.Xls to edit them from JSON instructions, to report merge
 * widths, or to unpack a workbook as a zip archive. SaveExcel reads a JSON list of ExcelCell
 * entries. It applies row deletions first, then row insertions, then value writes and bottom
 * borders. It then recalculates formulas and saves. AnalysisMerge looks in each sheet for a "[+]"
 * marker and returns, as JSON, the widest merge found in the column to the right of that marker.
 */
using Newtonsoft.Json;
using System.IO.Compression;
using Spire.Xls;
using Spire.Xls.Collections;
using Spire.Xls.Core.Spreadsheet;
using SpireDemo01.Model;

namespace SpireDemo01
{
    internal class ExcelUtils
    {
        public static void SaveExcel(string[] args)
        {
            // args[0] is not read here, so args must hold at least three entries: the workbook
            // path at index 1 and the JSON path at index 2.
            string excelFile = args[1];
            string jsonFile = args[2];

            string jsonString = System.IO.File.ReadAllText(jsonFile);
            List<ExcelCell>? cells = JsonConvert.DeserializeObject<List<ExcelCell>>(jsonString);

            using (Workbook workbook = new Workbook())
            {
                workbook.LoadFromFile(excelFile);
                WorksheetsCollection sheets = workbook.Worksheets;

                // Only entries with Status 1 change rows. Each deletion shifts the rows below it
                // up, so a later entry's index refers to the sheet as already changed.
                var rowCells = cells.Where(c => c.ControlType == ControlType.DeleteRow && c.Status == 1);
                foreach (var cell in rowCells)
                {
                    DeleteRow(sheets, cell);
                }
                var insertRow = cells.Where(c => c.ControlType == ControlType.InertRow && c.Status == 1);
                foreach (var cell in insertRow)
                {
                    InertRow(sheets, cell);
                }

                // SetValue and BorderBottom entries are applied whatever their Status, after all
                // row changes, so their indexes address the final row layout.
                foreach (var cell in cells)
                {
                    if (cell.ControlType == ControlType.SetValue)
                    {
                        SetValue(sheets, cell);
                    }
                    else if (cell.ControlType == ControlType.BorderBottom)
                    {
                        SetBottom(sheets, cell);
                    }
                }

                // Recalculation makes formula results reflect the values just written before the
                // workbook is saved.
                workbook.CalculateAllValue();
                workbook.Save();
            }
        }

        /// <summary>
        /// Runs the same value-writing pass as SaveExcel but without row changes or borders, taking
        /// both paths directly.
        /// </summary>
        static void UpdateCellValue(string sourcreFile,string jsonFile)
        {
            using Workbook workbook = new Workbook();
            workbook.LoadFromFile(sourcreFile);

            string jsonString = File.ReadAllText(jsonFile);
            List<ExcelCell> cells = JsonConvert.DeserializeObject<List<ExcelCell>>(jsonString);

            WorksheetsCollection sheets = workbook.Worksheets;
            foreach (var cell in cells)
            {
                if (cell.ControlType == ControlType.SetValue)
                {
                    SetValue(sheets, cell);
                }
            }

            workbook.CalculateAllValue();
            workbook.Save();
        }

        private static void SetValue(WorksheetsCollection sheets, ExcelCell cell)
        {
            // Rows and CellList are arrays indexed from zero.
            Worksheet ws = sheets[cell.SheetIndex];
            int row = cell.RowIndex;

            int col = cell.ColumnIndex;
            if (cell.DataType == DataType.Number)
            {
                ws.Rows[row].CellList[col].NumberValue = Convert.ToDouble(cell.Value);
            }
            else if (cell.DataType == DataType.String)
            {
                // A null value writes an empty string. Any DataType other than Number or String
                // leaves the cell untouched.
                ws.Rows[row].CellList[col].Value = cell.Value == null ? "" : cell.Value.ToString();
            }
        }

        private static void SetBottom(WorksheetsCollection sheets, ExcelCell cell)
        {
            Worksheet ws = sheets[cell.SheetIndex];
            int row = cell.RowIndex;
            int col = cell.ColumnIndex;
            ws.Rows[row].CellList[col].Borders[BordersLineType.EdgeBottom].LineStyle = LineStyleType.Thin;
        }

        private static void InertRow(WorksheetsCollection sheets, ExcelCell cell)
        {
            Worksheet ws = sheets[cell.SheetIndex];
            ws.InsertRow(cell.RowIndex);
            // A negative MergeCount is clamped to 0, which merges a single cell. For example,
            // ColumnIndex 2 with MergeCount 3 merges columns 2 to 5 of the inserted row.
            int mergeCount = cell.MergeCount < 0 ? 0 : cell.MergeCount;
            ws.Range[cell.RowIndex, cell.ColumnIndex, cell.RowIndex, cell.ColumnIndex + mergeCount].Merge();
        }
        private static void DeleteRow(WorksheetsCollection sheets, ExcelCell cell)
        {
            Worksheet ws = sheets[cell.SheetIndex];
            // RowIndexActual is shifted up by one before deletion, so a value of 4 deletes row 5.
            ws.DeleteRow(cell.RowIndexActual + 1);
        }
        public static void Remove()
        {
            using Workbook workbook = new Workbook();
            workbook.LoadFromFile("test.xlsx");

            WorksheetsCollection sheets = workbook.Worksheets;
            // Removes the second sheet of test.xlsx in the working directory, then saves the
            // workbook.
            sheets.RemoveAt(1);
            workbook.Save();
        }

        public static string AnalysisMerge(string[] args)
        {
            string excelFile = args[1];
            using Workbook workbook = new Workbook();
            workbook.LoadFromFile(excelFile);

            var sheets = workbook.Worksheets;
            var list = new List<CellMerge>();
            for (int i = 0; i < sheets.Count; i++)
            {
                Worksheet sheet = workbook.Worksheets[i];

                int col = GetColIndex(sheet);
                if (col < 0)
                {
                    continue;
                }

                // The merge width is read from the column just to the right of the marker column.
                int mergeCount = GetMergeCount(sheet, col + 1);
                var cellMerge = new CellMerge()
                {
                    SheetIndex = i,
                    MergeCount = mergeCount,
                };
                list.Add(cellMerge);
            }

            return JsonConvert.SerializeObject(list);
        }

        private static int GetColIndex(Worksheet sheet)
        {
            // Scans at most 100 rows and 10 columns, column by column, so the leftmost column
            // holding an exact "[+]" is returned.
            int rows = sheet.Rows.Length > 100 ? 100 : sheet.Rows.Length;
            for (int c = 0; c < 10 && c < sheet.Columns.Length; c++)
            {
                for (int r = 0; r < rows; r++)
                {
                    var range = sheet.Rows[r].CellList[c];
                    string val = range.Value;
                    if (val == "[+]")
                    {
                        return c;
                    }
                }
            }

            return -1;
        }

        private static int GetMergeCount(Worksheet sheet, int colIndex)
        {
            int maxCount = 0;
            for (int i = 0; i < sheet.Rows.Length; i++)
            {
                // Rows 0 through 100 are examined, which is 101 rows. The result is 0 if no cell
                // in that column is merged.
                if (i > 100)
                {
                    return maxCount;
                }
                var cell = sheet.Rows[i].CellList[colIndex];
                var mergeCells = cell.MergeArea;
                if (mergeCells != null)
                {
                    if (mergeCells.ColumnCount > maxCount)
                    {
                        maxCount = mergeCells.ColumnCount;
                    }
                }
            }
            return maxCount;
        }

        internal static void ExtarctExcel(string _file, string RootPath)
        {
            if (Directory.Exists(RootPath))
            {
                //清空目录下原有文件
                var dirInfo = new DirectoryInfo(RootPath);
                // Deletes the folder recursively with its contents, so that ExtractToDirectory
                // does not fail on files that already exist.
                dirInfo.Delete(true);
            }

            ZipFile.ExtractToDirectory(_file, RootPath);
        }
    }
}
