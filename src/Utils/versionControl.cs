/*
 * Reads a sheet-data JSON file, analysis.json and an xlsx copy from a working directory, rewrites
 * the workbook's cells from the JSON, and writes an XHTML page holding one hidden div with the
 * encrypted list of rows marked "[ - ]" or "[+]". ConvertToXHtml walks each workbook sheet that
 * has a same-named JSON sheet, handling marker cells, copying text, alignment, wrapping and number
 * formats, and merging ranges. GetCellText and BuildSubItems read cell text and pick the
 * analysis-mapped cells of a row, and getPostionName finds a label above a row. Both marker kinds
 * share insertRows, which gets group ids just before serialising.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Spire.Xls;
using SpireDemo01.Model;

namespace SpireDemo01.Utils
{
    public static class versionControl
    {
        /// <summary>
        /// args[1] to args[4] give the working directory, output directory, file key and output
        /// file name; key "abc" reads abc.json and abc_copy.xlsx, and analysis.json always comes
        /// from the same directory.
        /// </summary>
        public static void ConvertToXHtml(string[] args)
        {
            string workDir = args[1].Trim();
            string outputDir = args[2].Trim();
            string fileKey = args[3].Trim();
            string outputFileName = args[4].Trim();
            string sheetJsonPath = Path.Join(workDir, fileKey + ".json");
            string workbookPath = Path.Join(workDir, fileKey + "_copy.xlsx");
            string analysisPath = Path.Join(workDir, "analysis.json");
            // TypeNameHandling.None stops "$type" entries in the sheet JSON from choosing which
            // .NET types get created, and MaxDepth caps nesting at 128; analysis.json is read with
            // default settings.
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.None,
                MaxDepth = 128
            };

            // Used to keep slash-containing text that also has letters unchanged.
            var letterRegex = new Regex("[A-Za-z]+");
            var analysisList = JsonConvert.DeserializeObject<List<AnalysisTaxonomy>>(File.ReadAllText(analysisPath));
            var insertRows = new List<InsertRow>();
            var container = JsonConvert.DeserializeObject<LuckySheetContainer>(File.ReadAllText(sheetJsonPath), settings);

            // With no sheet data, the workbook is neither loaded nor saved, yet the XHTML file is
            // still written with an empty row list.
            if (container != null && container.data != null && container.data.Count > 0)
            {
                var sheetDataList = new List<LuckySheetData>();
                foreach (LuckySheetData sheetData in container.data)
                {
                    // Sheets with this name are left out, so a workbook sheet of the same name
                    // finds no data and is skipped.
                    if (sheetData.Name != "Evaluation Warning")
                    {
                        sheetDataList.Add(sheetData);
                    }
                }

                var workbook = new Workbook();
                workbook.LoadFromFile(workbookPath);

                // sheetIndex counts only sheets that found JSON data, because the continue below
                // skips the increment; this count, not the workbook position, is matched against
                // analysis sheetindex and tested for 4 and 5.
                int sheetIndex = 0;
                var minusRows = new List<int>();
                var plusRows = new List<int>();
                // Column index to number format taken from "[+]" rows, cleared per sheet so
                // formats never leak between sheets.
                var numberFormats = new Dictionary<int, string>();

                foreach (Worksheet sheet in workbook.Worksheets)
                {
                    var sheetData = sheetDataList.FirstOrDefault(a => a.Name == sheet.Name);
                    minusRows.Clear();
                    plusRows.Clear();
                    numberFormats.Clear();
                    if (sheetData == null)
                    {
                        continue;
                    }

                    // Marker rows are found up front so a row can be inserted at its first cell in
                    // list order, even when the marker cell itself comes later in that row.
                    var minusMarkerRows = sheetData.Celldata.Where(m => GetCellText(m) == "[ - ]").Select(m => m.r).ToList();
                    for (int index = 0; index < sheetData.Celldata.Count; index++)
                    {
                        LuckySheetCelData cell = sheetData.Celldata[index];
                        if (minusMarkerRows.Contains(cell.r) && !minusRows.Contains(cell.r))
                        {
                            // the row goes in before any of its cells is written: one written before the marker would go down with the row the insert pushes
                            minusRows.Add(cell.r);
                            sheet.InsertRow(cell.r + 1);
                        }
                        if (cell.v == null)
                        {
                            continue;
                        }

                        // Cells reached after their row's "[+]" marker record their workbook
                        // format by column; a later plus row overwrites the same column, so the
                        // last one seen wins.
                        if (plusRows.Contains(cell.r))
                        {
                            numberFormats[cell.c] = sheet.Rows[cell.r].CellList[cell.c].NumberFormat;
                        }

                        // A cell counts as filled when v.v is non-empty or its first rich-text run
                        // has text; a cell whose first run is empty but a later run has text is
                        // skipped.
                        bool hasText = !string.IsNullOrEmpty(cell.v.v)
                            || cell.v.ct != null && cell.v.ct.s != null && cell.v.ct.s.Count > 0 && !string.IsNullOrEmpty(cell.v.ct.s[0].v);
                        if (!hasText)
                        {
                            continue;
                        }

                        string text = GetCellText(cell);

                        // This marker blanks the workbook cell; any failure of that write is
                        // swallowed, and the cell gets no further processing.
                        if (text == "[dorbenor]")
                        {
                            try
                            {
                                sheet.Rows[cell.r].CellList[cell.c].Value = "";
                            }
                            catch (Exception)
                            {
                            }
                            continue;
                        }

                        if (text == "[ - ]")
                        {
                            // All JSON cells on the marker's row, in list order, including the
                            // marker itself.
                            var rowCells = sheetData.Celldata.Where(m => m.r == cell.r).ToList();
                            if (rowCells.Count > 0)
                            {
                                var insertRow = new InsertRow
                                {
                                    sheetIndex = sheetIndex,
                                    rowIndex = cell.r,
                                    minusColumnIndex = cell.c
                                };
                                // The key is the next entry in Celldata list order, read as its
                                // v.v, or "" when that entry has no value.
                                var keyCell = sheetData.Celldata[index + 1];
                                insertRow.key = keyCell.v != null ? keyCell.v.v : "";
                                // Only on the fifth and sixth matched sheets, cfValue is read from
                                // the entry ten places on; ElementAtOrDefault gives null past the
                                // list's end, so cfValue becomes "".
                                if (sheetIndex == 4 || sheetIndex == 5)
                                {
                                    var cfCell = sheetData.Celldata.ElementAtOrDefault(index + 10);
                                    insertRow.cfValue = cfCell?.v != null ? cfCell.v.v : "";
                                }

                                var subItems = BuildSubItems(rowCells, keyCell, analysisList, sheetIndex);
                                // A row is recorded only when at least one of its cells maps to an
                                // analysis entry with colstatus 1 or 2.
                                if (subItems.Count > 0)
                                {
                                    insertRow.valueList = subItems;
                                    insertRows.Add(insertRow);
                                }
                            }
                        }
                        else if (text == "[+]")
                        {
                            // Marks the row so cells after the marker in list order record their
                            // number formats.
                            if (!plusRows.Contains(cell.r))
                            {
                                plusRows.Add(cell.r);
                            }

                            var rowCells = sheetData.Celldata.Where(m => m.r == cell.r).ToList();
                            if (rowCells.Count > 0)
                            {
                                var insertRow = new InsertRow
                                {
                                    sheetIndex = sheetIndex,
                                    rowIndex = cell.r,
                                    minusColumnIndex = cell.c,
                                    isPlus = true,
                                    useSiged = 1
                                };
                                var keyCell = sheetData.Celldata[index + 1];
                                insertRow.key = keyCell.v != null ? keyCell.v.v : "";
                                // Example: if the entry just before the "[+]" has v.v "Revenue",
                                // position is "Revenue" and useSiged stays 1; if it is empty or
                                // the marker is the first entry, rows above are searched and
                                // useSiged becomes 0.
                                insertRow.position = index > 0 && sheetData.Celldata[index - 1].v != null ? sheetData.Celldata[index - 1].v.v : "";
                                if (string.IsNullOrEmpty(insertRow.position))
                                {
                                    insertRow.position = getPostionName(cell.r, sheetData.Celldata);
                                    insertRow.useSiged = 0;
                                }
                                if (sheetIndex == 4 || sheetIndex == 5)
                                {
                                    var cfCell = sheetData.Celldata.ElementAtOrDefault(index + 10);
                                    insertRow.cfValue = cfCell?.v != null ? cfCell.v.v : "";
                                }

                                var subItems = BuildSubItems(rowCells, keyCell, analysisList, sheetIndex);
                                if (subItems.Count > 0)
                                {
                                    insertRow.valueList = subItems;
                                    insertRows.Add(insertRow);
                                }
                            }
                        }

                        // Cells whose row is beyond the workbook's rows are not written, though
                        // marker handling above has already run; marker cells themselves fall
                        // through to here and are written as text.
                        if (cell.r < sheet.Rows.Length)
                        {
                            var targetCell = sheet.Rows[cell.r].CellList[cell.c];
                            // Only a colstatus 2 entry at exactly this sheet, row and column can
                            // trigger a merge.
                            var mergeTaxonomy = analysisList.FirstOrDefault(a => a.sheetindex == sheetIndex && a.rowindex == cell.r && a.columnindex == cell.c && a.colstatus == 2);

                            // Example: text "1200" in a "[ - ]" row at column 3 takes the format
                            // recorded from column 3 of a "[+]" row seen earlier on this sheet;
                            // non-numeric text keeps its own format.
                            if (!string.IsNullOrEmpty(text) && minusRows.Contains(cell.r) && double.TryParse(text, out _) && numberFormats.ContainsKey(cell.c))
                            {
                                targetCell.Style.NumberFormat = numberFormats[cell.c];
                            }

                            // ht 0 centres and ht 1 left-aligns; every other value right-aligns.
                            if (cell.v.ht == 0)
                            {
                                targetCell.Style.HorizontalAlignment = HorizontalAlignType.Center;
                            }
                            else if (cell.v.ht == 1)
                            {
                                targetCell.Style.HorizontalAlignment = HorizontalAlignType.Left;
                            }
                            else
                            {
                                targetCell.Style.HorizontalAlignment = HorizontalAlignType.Right;
                            }
                            // Only tb 2 turns wrapping on; other values leave the cell's wrap
                            // setting unchanged.
                            if (cell.v.tb == 2)
                            {
                                targetCell.Style.WrapText = true;
                            }

                            // The JSON format string, or "" when absent, which matches neither the
                            // "#,##" nor the "@" test.
                            string format = "";
                            if (cell.v.ct != null && cell.v.ct.fa != null)
                            {
                                format = cell.v.ct.fa;
                            }

                            if (mergeTaxonomy != null)
                            {
                                // A merge needs this row's "[ - ]" entry already in insertRows, so
                                // it happens only for cells after the marker in list order, in
                                // rows that produced sub-items, and never while both bounds are
                                // still -1.
                                var minusRow = insertRows.FirstOrDefault(a => !a.isPlus && a.sheetIndex == sheetIndex && a.rowIndex == cell.r);
                                if (minusRow != null && mergeTaxonomy.startPos != mergeTaxonomy.endPos)
                                {
                                    // Adding 65, the ASCII code of "A", to the zero-based position
                                    // before CommonUtil.NunToChar gives the column part of the
                                    // range, and cell.r + 1 turns the zero-based row into the
                                    // one-based row number.
                                    string startColumn = CommonUtil.NunToChar(mergeTaxonomy.startPos + 65);
                                    string endColumn = CommonUtil.NunToChar(mergeTaxonomy.endPos + 65);
                                    sheet.Range[$"{startColumn}{cell.r + 1}:{endColumn}{cell.r + 1}"].Merge();
                                }
                            }

                            // Branch order decides the outcome: a slash wins over the format and
                            // "." tests, so "1.5/2" is handled here and gets no suffix.
                            if (text.Contains("/"))
                            {
                                if (letterRegex.IsMatch(text))
                                {
                                    targetCell.Text = text;
                                }
                                else
                                {
                                    // Slash text without letters, such as "1/2", has each "/"
                                    // replaced by a fixed character before being written as text.
                                    targetCell.Text = text.Replace("/", "喝");
                                }
                            }
                            else if (format.Contains("#,##"))
                            {
                                // With a thousands-separator format the text is assigned to Value
                                // instead of Text, and since this test comes before the "." test,
                                // "1234.5" under such a format gets no suffix.
                                targetCell.Value = text;
                            }
                            else if (text.Contains("."))
                            {
                                // Text with a "." and no such format, such as "0.5", gets a fixed
                                // character appended; the "@" branch below does the same for
                                // text-formatted cells.
                                targetCell.Text = text + "罐";
                            }
                            else if (format == "@")
                            {
                                targetCell.Text = text + "罐";
                            }
                            else
                            {
                                targetCell.Text = text;
                            }
                        }
                    }
                    sheetIndex++;
                }
                // All edits, inserted rows and merges are saved to the workbook together, once
                // every sheet has been handled.
                workbook.Save();
            }

            // FileMode.CreateNew throws if the file exists, so an earlier output is deleted first
            // to let a rerun succeed.
            string outputPath = Path.Join(outputDir, outputFileName);
            if (File.Exists(outputPath))
            {
                File.Delete(outputPath);
            }

            using (var stream = new FileStream(outputPath, FileMode.CreateNew, FileAccess.Write))
            {
                var writer = new StreamWriter(stream);
                writer.WriteLine("<html xml:lang=\"en\" xmlns=\"http://www.w3.org/1999/xhtml\">");
                writer.WriteLine("<head>");
                writer.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html;charset=utf-8\" />");
                writer.WriteLine("<meta content=\"1\" name=\"DocumentNature\" />");
                writer.WriteLine("<title>versionControl</title>");
                writer.WriteLine("</head><body>");

                // Each "[+]" row opens a new group and following "[ - ]" rows join it; for the
                // order minus, plus, minus, minus, plus the ids are 0, 1, 1, 1, 2, since minus
                // rows before any plus keep 0.
                int nextGroupId = 1;
                int currentGroupId = 0;
                foreach (InsertRow insertRow in insertRows)
                {
                    if (insertRow.isPlus)
                    {
                        insertRow.groupID = nextGroupId;
                        currentGroupId = nextGroupId;
                        nextGroupId++;
                    }
                    else
                    {
                        insertRow.groupID = currentGroupId;
                    }
                }

                // The JSON is passed through CalleniaSecurity.EncryptByAES and placed in a hidden
                // div, so the page shows nothing and a reader must reverse that step to use the
                // rows.
                string insertRowsJson = JsonConvert.SerializeObject(insertRows);
                writer.WriteLine("<div id='insertRows' class='insertRows' style='display:none'>" + CalleniaSecurity.EncryptByAES(insertRowsJson) + "</div>");
                writer.WriteLine("</body>");
                writer.WriteLine("</html>");
                writer.Flush();
            }
        }

        /// <summary>
        /// Falls back to CommonUtil.GetCompleteValue on the rich-text runs when v.v is empty; when
        /// v or ct is null, that call receives null.
        /// </summary>
        private static string GetCellText(LuckySheetCelData cell)
        {
            string text = cell.v != null ? cell.v.v : "";
            if (string.IsNullOrEmpty(text))
            {
                text = CommonUtil.GetCompleteValue(cell.v?.ct?.s);
            }
            return text;
        }

        /// <summary>
        /// Builds one SubItem per row cell mapped in analysisList with colstatus 1 or 2 on this
        /// sheet, keeping the cell's column, the entry's startPos and endPos, and any tag; unmapped
        /// cells are skipped.
        /// </summary>
        private static List<SubItem> BuildSubItems(List<LuckySheetCelData> rowCells, LuckySheetCelData keyCell, List<AnalysisTaxonomy> analysisList, int sheetIndex)
        {
            var subItems = new List<SubItem>();
            foreach (LuckySheetCelData item in rowCells)
            {
                var taxonomy = analysisList.FirstOrDefault(a => a.sheetindex == sheetIndex && a.rowindex == item.r && a.columnindex == item.c && (a.colstatus == 1 || a.colstatus == 2));
                if (taxonomy == null)
                {
                    continue;
                }

                var subItem = new SubItem();
                subItem.tagColumnIndex = item.c;
                // Only cells to the right of the key cell get a value, so a cell at or left of the
                // key's column, such as the marker, keeps SubItem's default value.
                if (keyCell.c < item.c)
                {
                    subItem.value = GetCellText(item);
                }
                subItem.startPos = taxonomy.startPos;
                subItem.endPos = taxonomy.endPos;
                if (item.v != null && item.v.tag != null)
                {
                    subItem.hasTag = true;
                    subItem.tag = item.v.tag;
                }
                subItems.Add(subItem);
            }
            return subItems;
        }

        /// <summary>
        /// Scans rows upward from row - 1 to 0 and returns the text of the first filled cell, in
        /// list order, of the nearest row that has one; row 0 or no filled row above returns "".
        /// </summary>
        private static string getPostionName(int row, List<LuckySheetCelData> celldata)
        {
            string position = "";
            for (int i = row - 1; i >= 0; i--)
            {
                var rowCells = celldata.Where(a => a.r == i).ToList();
                var filledCell = rowCells.FirstOrDefault(a => a.v != null && (!string.IsNullOrEmpty(a.v.v)
                    || a.v.ct != null && a.v.ct.s != null && a.v.ct.s.Count > 0 && !string.IsNullOrEmpty(a.v.ct.s[0].v)));
                if (filledCell != null)
                {
                    if (!string.IsNullOrEmpty(filledCell.v.v))
                    {
                        position = filledCell.v.v;
                    }
                    else if (filledCell.v.ct != null && filledCell.v.ct.s != null && filledCell.v.ct.s.Count > 0 && !string.IsNullOrEmpty(filledCell.v.ct.s[0].v))
                    {
                        position = filledCell.v.ct.s[0].v;
                    }
                    break;
                }
            }
            return position;
        }
    }
}
