/*
 * Runs the program's workbook jobs end to end. Each test builds a workbook with NPOI through Book,
 * saves it in the instance's temp folder, and sometimes writes a JSON instruction file beside it.
 * It then calls the program's entry point through TestHelpers.Run with the job name and paths.
 * Standard output is the job's verdict: empty on success, or a short rejection message. Most jobs
 * rewrite the workbook at the same path, so the test reopens it and checks cells, merges, heights,
 * widths and outlines. The analysis jobs are checked through the JSON files they leave in the
 * folder, and versionControl through an encrypted block in its HTML.
 */
using Newtonsoft.Json.Linq;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using SpireDemo01.Utils;
using Xunit;

namespace SpireDemo01.Tests
{
    /// <summary>The workbook jobs, run as the tagging application runs them.</summary>
    public class ExcelJobsTests
    {
        /// <summary>
        /// xUnit creates a fresh instance for each test, so each test gets its own new temp folder
        /// and fixed names such as book.xlsx never collide between tests.
        /// </summary>
        private readonly string dir = TestHelpers.NewFolder();

        /// <summary>Sheets named by the keys, each row's cells given as "a|b|c" (a number where the text reads as one).</summary>
        private string Book(params (string Name, string[] Rows)[] sheets) => Book(new XSSFWorkbook(), sheets);

        /// <summary>The same in the given workbook, saved as book.xls for the old format.</summary>
        private string Book(IWorkbook wb, params (string Name, string[] Rows)[] sheets)
        {
            foreach (var (name, rows) in sheets)
            {
                ISheet sheet = wb.CreateSheet(name);
                for (int r = 0; r < rows.Length; r++)
                {
                    string[] cells = rows[r].Split('|');
                    for (int c = 0; c < cells.Length; c++)
                    {
                        // The first cell of a row finds no row and creates it; later cells of that
                        // row reuse it and only create the cell.
                        ICell cell = sheet.GetRow(r)?.GetCell(c) ?? (sheet.GetRow(r) ?? sheet.CreateRow(r)).CreateCell(c);
                        // Text that parses as a double becomes a numeric cell, so "1" is stored as
                        // 1. An empty piece, such as the one after a trailing '|', leaves a blank
                        // cell in place.
                        if (double.TryParse(cells[c], out double number)) cell.SetCellValue(number); else if (cells[c] != "") cell.SetCellValue(cells[c]);
                    }
                }
            }
            // The extension follows the workbook type, xlsx for XSSF and xls otherwise; a second
            // call in the same test overwrites the same file.
            return TestHelpers.Save(wb, dir, wb is XSSFWorkbook ? "book.xlsx" : "book.xls");
        }

        private static IWorkbook Open(string path)
        {
            // The stream is closed before the workbook is used, which lets a test save the
            // reopened workbook back over the same path.
            using (var file = File.OpenRead(path))
            {
                return WorkbookFactory.Create(file);
            }
        }

        private static string Text(ISheet sheet, int row, int column) => sheet.GetRow(row)?.GetCell(column)?.ToString() ?? "";

        private static readonly string[] Wide = { "a|b|c|d|e|f|g|h|i|j", "x|[+]|1|2|3|4|5|6|7|8", "y|z|1|2|3|4|5|6|7|8" };

        [Fact]
        public void SaveExcel_SetsValuesInsertsAndDeletesRowsAndRecalculates()
        {
            string book = Book(("S", new[] { "head|1|2|", "note", "keep|3|4|", "drop|5|6|" }));
            var wb = Open(book);
            wb.GetSheetAt(0).GetRow(0).GetCell(3).SetCellFormula("B1+C1");
            wb.GetSheetAt(0).AddMergedRegion(new CellRangeAddress(1, 1, 0, 2)); // moves down with its height
            wb.GetSheetAt(0).GetRow(1).HeightInPoints = 30;
            wb.GetSheetAt(0).AddMergedRegion(new CellRangeAddress(3, 3, 0, 1)); // goes with its row
            TestHelpers.Save(wb, dir, "book.xlsx");
            // The entries delete the drop row (ControlType 3, found by RowIndexActual), write 40
            // as a number into B1 and text into A2 (ControlType 1 with DataType 2 and 1), give C1
            // a bottom border (ControlType 4), and add a ControlType 2 entry with MergeCount 2.
            // The asserts show one row added and one removed.
            File.WriteAllText(Path.Combine(dir, "cells.json"), """
                [{"SheetIndex":0,"RowIndexActual":3,"ControlType":3,"Status":1},
                 {"SheetIndex":0,"RowIndex":2,"ColumnIndex":1,"ControlType":2,"MergeCount":2,"Status":1},
                 {"SheetIndex":0,"RowIndex":0,"ColumnIndex":1,"ControlType":1,"DataType":2,"Value":"40","Status":1},
                 {"SheetIndex":0,"RowIndex":1,"ColumnIndex":0,"ControlType":1,"DataType":1,"Value":"new text","Status":1},
                 {"SheetIndex":0,"RowIndex":0,"ColumnIndex":2,"ControlType":4,"Status":1}]
                """);

            Assert.Equal("", TestHelpers.Run("SaveExcel", book, Path.Combine(dir, "cells.json")));

            ISheet sheet = Open(book).GetSheetAt(0);
            // 42 = the new B1 of 40 + C1 of 2, so the formula was recalculated after B1 was
            // written rather than left at 3.
            Assert.Equal(42, sheet.GetRow(0).GetCell(3).NumericCellValue);
            Assert.Equal("new text", Text(sheet, 1, 0));
            Assert.Equal("note", Text(sheet, 2, 0));
            Assert.Equal(30, sheet.GetRow(2).HeightInPoints);
            Assert.Equal("keep", Text(sheet, 3, 0));
            Assert.Equal(3, sheet.LastRowNum);
            // A2:C2 sits on the new row and A3:C3 is the note merge moved down, while the drop
            // row's A4:B4 merge is gone. The sort keeps the check independent of the order the
            // regions are stored in.
            Assert.Equal(new[] { "A2:C2", "A3:C3" }, sheet.MergedRegions.Select(m => m.FormatAsString()).Order());
            Assert.Equal(BorderStyle.Thin, sheet.GetRow(0).GetCell(2).CellStyle.BorderBottom);
        }

        [Fact]
        public void AnalysisMerge_PrintsSheetsWithPlusCellAndTheirMergeWidth()
        {
            // Sheet None holds Wide's last and first rows, so it has no "[+]"; Plus holds all of
            // Wide with "[+]" in B2; Narrow has only three columns.
            var wb = Open(Book(("None", Wide.Skip(2).Concat(Wide.Take(1)).ToArray()), ("Plus", Wide), ("Narrow", new[] { "a|b|c" })));
            wb.GetSheetAt(1).AddMergedRegion(new CellRangeAddress(2, 2, 2, 4));
            string book = TestHelpers.Save(wb, dir, "book.xlsx");

            // Only sheet index 1 is printed, with MergeCount 3 from its C3:E3 merge over columns 2
            // to 4.
            Assert.Equal("""[{"SheetIndex":1,"MergeCount":3}]""", TestHelpers.Run("AnalysisMerge", book));
        }

        [Fact]
        public void DeleteHideOrGroupRowOrColumn_UngroupsAndRemovesLinks()
        {
            var wb = Open(Book(("S", new[] { "a|1|2", "b|3|4", "c|5|6" })));
            ISheet sheet = wb.GetSheetAt(0);
            sheet.GroupRow(1, 2);
            sheet.GroupColumn(1, 2);
            var link = wb.GetCreationHelper().CreateHyperlink(HyperlinkType.Url);
            link.Address = "http://localhost/";
            sheet.GetRow(0).GetCell(0).Hyperlink = link;
            string book = TestHelpers.Save(wb, dir, "book.xlsx");

            Assert.Equal("", TestHelpers.Run("DeleteHideOrGroupRowOrColumn", book));

            sheet = Open(book).GetSheetAt(0);
            Assert.Equal(0, sheet.GetRow(1).OutlineLevel);
            Assert.Equal(0, sheet.GetColumnOutlineLevel(1));
            Assert.Empty(sheet.GetHyperlinkList());
        }

        [Fact]
        public void DeleteHideOrGroupRowOrColumn_RejectsHiddenRowsColumnsAndEmptySheets()
        {
            var wb = Open(Book(("S", new[] { "a|1", "b|2" })));
            wb.GetSheetAt(0).GetRow(1).ZeroHeight = true;
            Assert.Equal("reject row hidden", TestHelpers.Run("DeleteHideOrGroupRowOrColumn", TestHelpers.Save(wb, dir, "row.xlsx")));

            wb = Open(Book(("S", new[] { "a|1", "b|2" })));
            wb.GetSheetAt(0).SetColumnHidden(1, true);
            Assert.Equal("reject column hidden", TestHelpers.Run("DeleteHideOrGroupRowOrColumn", TestHelpers.Save(wb, dir, "column.xlsx")));

            // Empty is a sheet with no rows at all, which the job answers with this message.
            Assert.Equal("empty sheet", TestHelpers.Run("DeleteHideOrGroupRowOrColumn", Book(("S", new[] { "a" }), ("Empty", new string[0]))));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DeleteRowOrColumn_DeletesHiddenRowsAndColumnsMovingMergesWidthsAndHeights(bool xlsx)
        {
            string book = Book(xlsx ? new XSSFWorkbook() : new NPOI.HSSF.UserModel.HSSFWorkbook(), ("S", new[] { "a|b|c|d|e", "hidden|x|x|x|x", "f|g|h|i|j" }));
            var wb = Open(book);
            ISheet sheet = wb.GetSheetAt(0);
            sheet.GetRow(1).ZeroHeight = true;
            sheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, 1)); // goes with its row
            sheet.SetColumnHidden(1, true);
            sheet.SetColumnHidden(4, true); // the last used column
            sheet.AddMergedRegion(new CellRangeAddress(2, 2, 2, 3));
            // Column C is 25 characters wide (the width counts 1/256 of a character), and that
            // width has to move with C when B is removed.
            sheet.SetColumnWidth(2, 25 * 256);
            sheet.GetRow(2).HeightInPoints = 30;
            TestHelpers.Save(wb, dir, Path.GetFileName(book));

            Assert.Equal("", TestHelpers.Run("DeleteRowOrColumn", book, dir));

            sheet = Open(book).GetSheetAt(0);
            // Row 1 and columns B and E are gone, so a,b,c,d,e becomes a,c,d.
            Assert.Equal(new[] { "a", "c", "d" }, sheet.GetRow(0).Cells.Select(c => c.ToString()));
            Assert.Equal(new[] { "f", "h", "i" }, sheet.GetRow(1).Cells.Select(c => c.ToString()));
            // C3:D3 moves up one row and left one column to B2:C2; the hidden row's A2:B2 merge is
            // removed together with its row.
            Assert.Equal("B2:C2", Assert.Single(sheet.MergedRegions).FormatAsString());
            Assert.Equal(25 * 256, sheet.GetColumnWidth(1));
            Assert.Equal(30, sheet.GetRow(1).HeightInPoints);
            // Running the check job on the result shows no hidden row or column is left to reject.
            Assert.Equal("", TestHelpers.Run("DeleteHideOrGroupRowOrColumn", book));
        }

        [Fact]
        public void AnalysisTaggingtool_ListsEachFilledCellOnceAndTheSheetNames()
        {
            var wb = Open(Book(("First", new[] { "Revenue|[+]|100|", "", "Cost|merged||" }), ("Second", new[] { "x" })));
            wb.GetSheetAt(0).AddMergedRegion(new CellRangeAddress(2, 2, 1, 3));
            string book = TestHelpers.Save(wb, dir, "book.xlsx");

            Assert.Equal("", TestHelpers.Run("AnalysisTaggingtool", book, dir));

            var cells = JArray.Parse(File.ReadAllText(Path.Combine(dir, "analysis.json")));
            // Each row's filled cells are listed under the row's first text: A1 to C1 as Revenue,
            // and A3 and B3 as Cost. The blank D1, the empty row and C3:D3 inside the merge do not
            // appear.
            Assert.Equal(new[] { "0,0,0,Revenue", "0,0,1,Revenue", "0,0,2,Revenue", "0,2,0,Cost", "0,2,1,Cost", "1,0,0,x" },
                cells.Select(c => $"{c["sheetindex"]},{c["rowindex"]},{c["columnindex"]},{c["cellname"]}"));
            Assert.All(cells, c => Assert.Equal(5, (int)c["colstatus"]));
            Assert.Equal(new[] { "First", "Second" }, JArray.Parse(File.ReadAllText(Path.Combine(dir, "sheetname.json"))).Select(s => (string)s["sheetname"]));
        }

        [Fact]
        public void AnalysisSheetName_NamesSheetsByFirstCellAndDeletesFirstRow()
        {
            var wb = Open(Book(("S1", new[] { "Profit and loss", "Revenue|1", "Note" }), ("S2", new[] { "Balance sheet", "Cash|2" })));
            wb.GetSheetAt(0).AddMergedRegion(new CellRangeAddress(0, 0, 0, 1)); // the title, deleted with its row
            wb.GetSheetAt(0).AddMergedRegion(new CellRangeAddress(2, 2, 0, 1));
            wb.GetSheetAt(0).GetRow(2).HeightInPoints = 30;
            string book = TestHelpers.Save(wb, dir, "book.xlsx");

            Assert.Equal("", TestHelpers.Run("AnalysisSheetName", book, dir));

            Assert.Equal(new[] { "Profit and loss", "Balance sheet" }, JArray.Parse(File.ReadAllText(Path.Combine(dir, "sheetname.json"))).Select(s => (string)s["sheetname"]));
            wb = Open(book);
            Assert.Equal("Revenue", Text(wb.GetSheetAt(0), 0, 0));
            // A3:B3 moves up to A2:B2, and the title's A1:B1 merge goes with the deleted row,
            // leaving one merge.
            Assert.Equal("A2:B2", Assert.Single(wb.GetSheetAt(0).MergedRegions).FormatAsString());
            Assert.Equal(30, wb.GetSheetAt(0).GetRow(1).HeightInPoints);
            Assert.Equal("Cash", Text(wb.GetSheetAt(1), 0, 0));
        }

        [Fact]
        public void AnalysisMandatoryInfo_MapsFillsAndMarkersOfEverySheetAndWhitensThem()
        {
            var wb = Open(Book(("A", new[] { "Revenue|100" }), ("B", new[] { "Cost|50||", "Name|[TAG],[hk_Name],[1,2]", "Ref|[REF],[Company name],[0,1]" })));
            foreach (var (sheet, row, rgb) in new[] { (0, 0, new byte[] { 0xc6, 0xe0, 0xb4 }), (1, 0, new byte[] { 0xb4, 0xc6, 0xe7 }) })
            {
                var style = (XSSFCellStyle)wb.CreateCellStyle();
                style.SetFillForegroundColor(new XSSFColor(rgb));
                style.FillPattern = FillPattern.SolidForeground;
                wb.GetSheetAt(sheet).GetRow(row).GetCell(1).CellStyle = style;
            }
            wb.GetSheetAt(1).AddMergedRegion(new CellRangeAddress(0, 0, 1, 2));
            string book = TestHelpers.Save(wb, dir, "book.xlsx");

            Assert.Equal("", TestHelpers.Run("AnalysisMandatoryInfo", book, dir));

            var cells = JArray.Parse(File.ReadAllText(Path.Combine(dir, "analysis.json")));
            // Traced from the markers, [1,2] gives columnindex 2, startPos 2 and endPos 3, and
            // [0,1] gives 1, 1 and 2, so the positions come out one higher than written. [TAG]
            // gives colstatus 3 and [REF] gives 4, and the space in the name becomes an
            // underscore. The filled B1:C1 merge reports startPos 1 and endPos 2 across its two
            // columns.
            Assert.Equal(new[] { "0,0,1,1,1,1,", "1,0,1,2,1,2,", "1,1,2,3,2,3,hk_Name", "1,2,1,4,1,2,Company_name" },
                cells.Select(c => $"{c["sheetindex"]},{c["rowindex"]},{c["columnindex"]},{c["colstatus"]},{c["startPos"]},{c["endPos"]},{c["elementid"]}"));
            ISheet last = Open(book).GetSheetAt(1);
            // ARGBHex starts with the alpha byte, so Substring(2) keeps only the RGB part; the
            // fill has been turned white.
            Assert.Equal("FFFFFF", ((XSSFColor)last.GetRow(0).GetCell(1).CellStyle.FillForegroundColorColor).ARGBHex.Substring(2));
            Assert.Equal("", Text(last, 1, 1));
        }

        [Fact]
        public void VersionControl_AppliesSheetJsonAndWritesEncryptedInsertRows()
        {
            var wb = Open(Book(("Profit", new[] { "a|b|c|d", "Revenue|[+]|Sales|1", "Other|[ - ]|Item|2", "e|f|g|h" }), ("Evaluation Warning", new[] { "x" })));
            wb.GetSheetAt(0).AddMergedRegion(new CellRangeAddress(3, 3, 0, 3)); // moves down under the inserted row
            TestHelpers.Save(wb, dir, "key_copy.xlsx");
            File.WriteAllText(Path.Combine(dir, "analysis.json"), """
                [{"sheetindex":0,"rowindex":1,"columnindex":3,"colstatus":1,"startPos":3,"endPos":3},
                 {"sheetindex":0,"rowindex":2,"columnindex":3,"colstatus":1,"startPos":3,"endPos":3}]
                """);
            // key.json gives the edited sheet as cells keyed by row r and column c. Here v.v is
            // the text and ct.fa a number format, which only D2 has.
            File.WriteAllText(Path.Combine(dir, "key.json"), """
                {"data":[{"name":"Profit","celldata":[
                 {"r":1,"c":0,"v":{"v":"Revenue"}},{"r":1,"c":1,"v":{"v":"[+]"}},{"r":1,"c":2,"v":{"v":"Sales"}},{"r":1,"c":3,"v":{"v":"1,000","ct":{"fa":"#,##0"}}},
                 {"r":2,"c":0,"v":{"v":"Other"}},{"r":2,"c":1,"v":{"v":"[ - ]"}},{"r":2,"c":2,"v":{"v":"Item"}},{"r":2,"c":3,"v":{"v":"5.5"}}]}]}
                """);

            Assert.Equal("", TestHelpers.Run("versionControl", dir, dir, "key", "out.html"));

            string html = File.ReadAllText(Path.Combine(dir, "out.html"));
            // The insertRows div holds AES-encrypted JSON; the regex takes the div's text and the
            // program's AES helper turns it back into JSON.
            var rows = JArray.Parse(CalleniaSecurity.DecryptByAES(System.Text.RegularExpressions.Regex.Match(html, "<div id='insertRows'[^>]*>([^<]*)</div>").Groups[1].Value));
            // Revenue's row is a plus row with its label as position; the "[ - ]" row is not a
            // plus row and gets an empty position. The value keeps 1,000 as typed.
            Assert.Equal(new[] { "1,True,Revenue,Sales,1,000", "2,False,,Item,5.5" },
                rows.Select(r => $"{r["rowIndex"]},{r["isPlus"]},{r["position"]},{r["key"]},{r["valueList"][0]["value"]}"));
            ISheet sheet = Open(Path.Combine(dir, "key_copy.xlsx")).GetSheetAt(0);
            // With the #,##0 format, 1,000 is written back as the number 1000, while 5.5 with no
            // format becomes text with a character appended.
            Assert.Equal(1000, sheet.GetRow(1).GetCell(3).NumericCellValue);
            Assert.Equal("5.5罐", Text(sheet, 2, 3));
            Assert.Equal("Other", Text(sheet, 2, 0)); // written after the row goes in, not pushed down with the row below
            Assert.Equal("Other", Text(sheet, 3, 0));
            // One row goes in below row 3, pushing the last row's A4:D4 merge down to A5:D5.
            Assert.Equal("A5:D5", Assert.Single(sheet.MergedRegions).FormatAsString());
        }

        [Fact]
        public void VersionControl_PlusRowWithoutLabelTakesPositionFromRowAbove()
        {
            File.Move(Book(("Profit", new[] { "|Income", "|[+]|Sales|1" })), Path.Combine(dir, "key_copy.xlsx"));
            File.WriteAllText(Path.Combine(dir, "analysis.json"), """[{"sheetindex":0,"rowindex":1,"columnindex":3,"colstatus":1,"startPos":3,"endPos":3}]""");
            File.WriteAllText(Path.Combine(dir, "key.json"), """
                {"data":[{"name":"Profit","celldata":[
                 {"r":0,"c":0},{"r":0,"c":1,"v":{"v":"Income"}},
                 {"r":1,"c":0},{"r":1,"c":1,"v":{"v":"[+]"}},{"r":1,"c":2,"v":{"v":"Sales"}},{"r":1,"c":3,"v":{"v":"1"}}]}]}
                """);

            Assert.Equal("", TestHelpers.Run("versionControl", dir, dir, "key", "out.html"));

            string html = File.ReadAllText(Path.Combine(dir, "out.html"));
            var row = Assert.Single(JArray.Parse(CalleniaSecurity.DecryptByAES(System.Text.RegularExpressions.Regex.Match(html, "<div id='insertRows'[^>]*>([^<]*)</div>").Groups[1].Value)));
            // With A2 blank, the plus row takes Income from B1 in the row above as its position.
            Assert.Equal("Income,0", $"{row["position"]},{row["useSiged"]}");
        }
    }
}
