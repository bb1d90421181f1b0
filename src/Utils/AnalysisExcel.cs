/*
 * Checks and rewrites Excel workbooks with Spire.Xls, and extracts cell information from them as
 * JSON. Two methods validate or clean worksheets in place and write the workbook back with Save.
 * They reject empty, oversized or hidden parts, remove hyperlinks, ungroup, or delete hidden rows
 * and columns. The other three scan sheets and serialize lists of Sheetjson cell records and
 * MySheetName entries into analysis.json and sheetname.json under savePath, turning Spire's
 * 1-based row and column numbers into 0-based ones. AnalysisSheetName and AnalysisMandatoryInfo
 * also change the workbook while reading it, deleting title rows or whitening marker colours and
 * tag text before saving.
 */
using Newtonsoft.Json;
using Spire.Xls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SpireDemo01.Model;

namespace SpireDemo01.Utils
{
    /// <summary>
    /// Stateless helpers: every method loads its own workbook from filePath, so one call sees
    /// another's changes only through the saved file.
    /// </summary>
    public static class AnalysisExcel
    {
        /// <summary>
        ///删除隐藏的行  列  取消组合
        /// </summary>
        /// <param name="filePath"></param>

        public static void DeleteHideOrGroupRowOrColumn(string filePath)
        {
            //实例化Excel类
            using Workbook workbook = new Workbook();
            //加载测试文件
            workbook.LoadFromFile(filePath);
            // Sheets are checked in order, and the first failing check throws before Save, so no
            // change made by this call reaches the file.
            for (int i = 0; i < workbook.Worksheets.Count; i++)
            {
                Worksheet sheet = workbook.Worksheets[i];
                // An empty sheet rejects the whole workbook, not just that sheet.
                if (sheet.IsEmpty)
                {
                    throw new Exception("empty sheet");//空表
                }
                if (sheet.IsEmpty)
                {
                    continue;
                }
                else
                {
                    try
                    {
                        // More than 3000 rows or 100 columns throws with the same "empty sheet"
                        // message used for empty sheets; the catch below rethrows any exception
                        // from this block with that message too.
                        if (sheet.Rows.Length > 3000 || sheet.Columns.Length > 100)
                        {
                            throw new Exception("empty sheet");
                        }
                    }
                    catch (Exception)
                    {
                        throw new Exception("empty sheet");
                    }
                    //超链接
                    if (sheet.HyperLinks.Count > 0)
                    {
                        // Removing from the last index down keeps the remaining indexes valid
                        // while the collection shrinks.
                        for (int a = sheet.HyperLinks.Count - 1; a >= 0; a--)
                        {
                            sheet.HyperLinks.RemoveAt(a);
                        }
                    }
                    // GetRowIsHide takes 1-based row numbers, hence b runs from 1 to Rows.Length;
                    // any hidden row rejects the workbook instead of being deleted.
                    for (int b = 1; b <= sheet.Rows.Length; b++)
                    {
                        if (sheet.GetRowIsHide(b))
                        {
                            throw new Exception("reject row hidden");//隐藏行列
                        }
                    }
                    // Same 1-based check for columns.
                    for (int c = 1; c <= sheet.Columns.Length; c++)
                    {
                        if (sheet.GetColumnIsHide(c))
                        {
                            throw new Exception("reject column hidden");
                        }
                    }
                    // Rows and Columns are indexed from 0 here, unlike the hidden checks above;
                    // every grouped row and column is ungrouped before saving.
                    for (int a = 0; a < sheet.Rows.Length; a++)
                    {
                        if (sheet.Rows[a].IsGroupedByRow)
                        {
                            sheet.Rows[a].UngroupByRows();
                        }
                    }
                    for (int a = 0; a < sheet.Columns.Length; a++)
                    {
                        if (sheet.Columns[a].IsGroupedByColumn)
                        {
                            sheet.Columns[a].UngroupByColumns();
                        }
                    }
                }
            }
            // Reached only when every sheet passed; Save writes back to the file that was loaded.
            workbook.Save();
        }
        /// <summary>
        ///删除隐藏行列
        /// </summary>
        /// <param name="filePath"></param>
        public static void DeleteRowOrColumn(string type, string filePath, string savePath)
        {
            //实例化Excel类
            Workbook workbook = new Workbook();
            //加载测试文件
            workbook.LoadFromFile(filePath);
            // Unlike the method above, hidden rows and columns are deleted instead of rejected,
            // and the row limit is 2000.
            for (int i = 0; i < workbook.Worksheets.Count; i++)
            {
                Worksheet sheet = workbook.Worksheets[i];
                if (sheet.IsEmpty)
                {
                    throw new Exception("empty sheet");//空表
                }
                if (sheet.IsEmpty)
                {
                    continue;
                }
                // Oversized sheets throw with the same message as empty ones.
                if (sheet.Rows.Length > 2000 || sheet.Columns.Length > 100)
                {
                    throw new Exception("empty sheet");
                }
                //删除隐藏行
                for (int r = 0; r < sheet.Rows.Length; r++)
                {
                    CellRange row = sheet.Rows[r];
                    // GetRowIsHide and DeleteRow take 1-based numbers, so r + 1 is the row at
                    // index r.
                    if (sheet.GetRowIsHide(r + 1))
                    {
                        sheet.DeleteRow(r + 1);
                        // After a delete, the next row moves into index r, so r steps back to
                        // recheck it. With rows 3 and 4 hidden, r = 2 deletes row 3, drops to 1,
                        // returns to 2 and then deletes the former row 4. The loop bound rereads
                        // Rows.Length, which shrinks with each delete.
                        r--;
                    }
                }
                for (int x = 0; x < sheet.Columns.Length; x++)
                {
                    CellRange column = sheet.Columns[x];
                    if (sheet.GetColumnIsHide(x + 1))
                    {
                        sheet.DeleteColumn(x + 1);
                        // Same step-back for columns, since DeleteColumn shifts the following
                        // columns left.
                        x--;
                    }
                }
            }
            // Save runs after all sheets, so an exception on a later sheet leaves the file
            // unchanged.
            workbook.Save();
        }

        /// <summary>
        ///解析TT文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="savePath"></param>
        public static void AnalysisTaggingtool(string type, string filePath, string savePath)
        {
            //实例化Excel类
            Workbook workbook = new Workbook();
            //加载测试文件
            workbook.LoadFromFile(filePath, ExcelVersion.Version2007);
            // mySheetNames becomes sheetname.json and jsonList becomes analysis.json; both use
            // sheetindex, so a record's sheetindex matches a MySheetName id.
            List<MySheetName> mySheetNames = new List<MySheetName>();
            var jsonList = new List<Sheetjson>();
            int sheetindex = 0;
            for (int i = 0; i < workbook.Worksheets.Count; i++)
            {
                Worksheet sheet = workbook.Worksheets[i];
                // A sheet named Evaluation Warning ends the scan; it and every sheet after it are
                // left out.
                if (sheet.Name == "Evaluation Warning")
                {
                    break;
                }
                // Empty sheets are skipped before sheetindex advances, so only non-empty sheets
                // are counted: sheets A, empty B and C get ids 0 and 1.
                if (sheet.IsEmpty)
                {
                    continue;
                }

                MySheetName mySheetName = new MySheetName();
                mySheetName.order = sheetindex;
                mySheetName.sheetname = sheet.Name;
                mySheetName.id = sheetindex;
                mySheetNames.Add(mySheetName);
                for (int x = 0; x < sheet.LastRow; x++)
                {

                    // Blank rows produce nothing; otherwise cellname is the row's first non-blank
                    // cell other than the [+] and [i] markers, and it labels every record from
                    // this row.
                    if (!sheet.Rows[x].IsBlank)
                    {
                        //只取[TAG]左侧第一行单元格
                        var cellname = sheet.Rows[x].CellList.Where(c => !c.IsBlank && c.Value != "[+]" && c.Value != "[i]").FirstOrDefault();
                        for (int y = 0; y < sheet.Columns.Length; y++)
                        {
                            Sheetjson sheetjson = new Sheetjson();
                            var cell = sheet.Rows[x].CellList[y];
                            var cellMergeArea = cell.MergeArea;
                            sheetjson.sheetindex = sheetindex;
                            // Positions come from cell.Row and cell.Column rather than x and y,
                            // made 0-based.
                            sheetjson.rowindex = cell.Row - 1;
                            sheetjson.columnindex = cell.Column - 1;
                            // For merged cells only the merge area's first column is recorded, and
                            // startPos and endPos still cover just that one column.
                            if (cell.HasMerged)
                            {
                                if (cell.Column == cellMergeArea.Column)
                                {
                                    if (!string.IsNullOrEmpty(cell.Value))
                                    {
                                        sheetjson.colstatus = 5;
                                        sheetjson.cellname = cellname != null ? cellname.Value : "";
                                        sheetjson.startPos = cell.Column - 1;
                                        sheetjson.endPos = cell.Column - 1;
                                        jsonList.Add(sheetjson);
                                    }
                                }
                            }
                            else
                            {
                                // Every non-blank unmerged cell becomes a record with colstatus 5.
                                if (!string.IsNullOrEmpty(cell.Value))
                                {
                                    sheetjson.colstatus = 5;
                                    sheetjson.cellname = cellname != null ? cellname.Value : "";
                                    sheetjson.startPos = cell.Column - 1;
                                    sheetjson.endPos = cell.Column - 1;
                                    jsonList.Add(sheetjson);
                                }
                            }

                        }
                    }
                }
                sheetindex++;
            }

            var settings = new JsonSerializerSettings()
            {
                StringEscapeHandling = StringEscapeHandling.EscapeHtml
            };
            //保存分析结果到json
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(jsonList, Newtonsoft.Json.Formatting.None, settings);

            // UTF8Encoding(false) writes no byte-order mark; existing analysis.json and
            // sheetname.json are overwritten.
            System.Text.UTF8Encoding UTF8Enco = new System.Text.UTF8Encoding(false);
            System.IO.File.WriteAllText(System.IO.Path.Join(savePath, "analysis.json"), json, UTF8Enco);

            //保存sheet名
            var json2 = Newtonsoft.Json.JsonConvert.SerializeObject(mySheetNames);
            System.IO.File.WriteAllText(System.IO.Path.Join(savePath, "sheetname.json"), json2, UTF8Enco);
        }

        /// <summary>
        ///解析Excel指定sheet
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="savePath"></param>
        public static void AnalysisSheetName(string type, string filePath, string savePath)
        {
            //实例化Excel类
            Workbook workbook = new Workbook();
            //加载测试文件
            workbook.LoadFromFile(filePath, ExcelVersion.Version2007);
            //遍历测试文件中所有的工作表
            List<MySheetName> mySheetNames = new List<MySheetName>();
            // Reads cell A1 of each sheet as its name, deletes that first row, then saves the
            // shortened workbook.
            int sheetindex = 0;
            for (int sheetI = 0; sheetI < workbook.Worksheets.Count; sheetI++)
            {
                Worksheet sheet = workbook.Worksheets[sheetI];
                // The x > 0 and y > 0 breaks limit the loops to the first cell of the first row; a
                // sheet whose LastRow is 0 adds no name but still advances sheetindex, leaving a
                // gap in the ids.
                for (int x = 0; x < sheet.LastRow; x++)
                {
                    if (x > 0)
                    {
                        break;
                    }
                    for (int y = 0; y < sheet.Columns.Length; y++)
                    {
                        if (y > 0)
                        {
                            break;
                        }
                        // The cell's Value becomes sheetname, while order and id are the sheet's
                        // position.
                        var cell = sheet.Rows[x].CellList[y];
                        MySheetName mySheetName = new MySheetName();
                        mySheetName.order = sheetindex;
                        mySheetName.sheetname = cell.Value;
                        mySheetName.id = sheetindex;
                        mySheetNames.Add(mySheetName);
                    }
                    //遍历完第一行以后就删除
                    sheet.DeleteRow(1);
                }
                sheetindex++;
            }
            // Save rewrites the source file without the title rows, so a second run on the same
            // file reads and removes the next row.
            workbook.Save();
            //保存sheet名
            var json2 = Newtonsoft.Json.JsonConvert.SerializeObject(mySheetNames);
            System.Text.UTF8Encoding UTF8Enco = new System.Text.UTF8Encoding(false);
            System.IO.File.WriteAllText(System.IO.Path.Join(savePath, "sheetname.json"), json2, UTF8Enco);

        }

        /// <summary>
        /// Scans cells for marker fill colours and for "[TAG]," and "[REF]," text, records each
        /// match with a colstatus from 1 to 4, and whitens or clears the marker so the saved file
        /// no longer shows it.
        /// </summary>
        public static void AnalysisMandatoryInfo(string type, string filePath, string savePath)
        {
            //实例化Excel类
            Workbook workbook = new Workbook();
            //加载测试文件
            workbook.LoadFromFile(filePath, ExcelVersion.Version2007);

            List<Sheetjson> jsonList = new List<Sheetjson>();
            //遍历测试文件中所有的工作表
            for (int i = 0, sheetindex = 0; i < workbook.Worksheets.Count; i++)
            {
                Worksheet sheet = workbook.Worksheets[i];
                // Returns at once on the Evaluation Warning sheet, so nothing after it is read;
                // sheets before it were already written inside the loop.
                if (sheet.Name == "Evaluation Warning")
                {
                    return;
                }
                for (int x = 0; x < sheet.LastRow; x++)
                {
                    if (!sheet.Rows[x].IsBlank)
                    {
                        //只取[TAG]左侧第一行单元格
                        var cellname = sheet.Rows[x].CellList.Where(c => !c.IsBlank && c.Value != "[+]" && c.Value != "[i]").FirstOrDefault();
                        for (int y = 0; y < sheet.Columns.Length; y++)
                        {
                            Sheetjson sheetjson = new Sheetjson();
                            var cell = sheet.Rows[x].CellList[y];
                            var cellMergeArea = cell.MergeArea;
                            //绿色填充 红色字体（映射1,2） c6e0b4
                            //蓝色填充 红色字体（映射2）b4c6e7 
                            //蓝色填充 黑色字体（映射1） b4c7e7
                            sheetjson.sheetindex = sheetindex;
                            sheetjson.rowindex = cell.Row- 1;
                            sheetjson.columnindex = cell.Column-1;
                            // Merged cells are only checked for fill colour, and only in the merge
                            // area's first column; their range spans Column to LastColumn, so a
                            // merge over C:E gives startPos 2 and endPos 4.
                            if (cell.HasMerged)
                            {
                                if (cell.Column == cellMergeArea.Column)
                                {
                                    // Colours match by a substring test on Color.Name; a matching
                                    // cell is recorded and its fill set to white.
                                    if (cell.Style.Color.Name.IndexOf("c6e0b4") >= 0)
                                    {
                                        sheetjson.colstatus = 1;//改条数据的  映射状态
                                        sheetjson.startPos = cellMergeArea.Column - 1;
                                        sheetjson.endPos = cellMergeArea.LastColumn - 1;
                                        sheetjson.cellname = cellname != null ? cellname.Value : "";
                                        sheet[cell.Row, cell.Column].Style.Color = System.Drawing.Color.White;
                                        jsonList.Add(sheetjson);
                                    }
                                    // The fill checks are separate ifs, and a record is added for
                                    // each one that matches.
                                    if (cell.Style.Color.Name.IndexOf("b4c6e7") >= 0 || cell.Style.Color.Name.IndexOf("b4c7e7") >= 0)
                                    {
                                        sheetjson.colstatus = 2;//映射状态
                                        sheetjson.cellname = cellname != null ? cellname.Value : "";
                                        sheetjson.startPos = cellMergeArea.Column - 1;
                                        sheetjson.endPos = cellMergeArea.LastColumn - 1;
                                        sheet[cell.Row, cell.Column].Style.Color = System.Drawing.Color.White;
                                        jsonList.Add(sheetjson);
                                    }
                                }
                            }
                            else
                            {
                                if (cell.Style.Color.Name.IndexOf("c6e0b4") >= 0)
                                {
                                    sheetjson.colstatus = 1;//改条数据的  映射状态
                                    sheetjson.cellname = cellname != null ? cellname.Value : "";
                                    sheetjson.startPos = cell.Column - 1;
                                    sheetjson.endPos = cell.Column - 1;
                                    sheet[cell.Row, cell.Column].Style.Color = System.Drawing.Color.White;
                                    jsonList.Add(sheetjson);
                                }
                                if (cell.Style.Color.Name.IndexOf("b4c6e7") >= 0 || cell.Style.Color.Name.IndexOf("b4c7e7") >= 0)
                                {
                                    sheetjson.colstatus = 2;//映射状态
                                    sheetjson.startPos = cell.Column - 1;
                                    sheetjson.endPos = cell.Column - 1;
                                    sheetjson.cellname = cellname != null ? cellname.Value : "";
                                    sheet[cell.Row, cell.Column].Style.Color = System.Drawing.Color.White;
                                    jsonList.Add(sheetjson);
                                }
                                // The value must split on commas into at least four parts, with
                                // integer offsets in the third and fourth, or indexing or
                                // Convert.ToInt32 throws. Offsets are relative to column index y:
                                // "[TAG],[E1],[2,4]" at y = 3 gives elementid E1, start 5 and end
                                // 7, and columnindex is replaced by start.
                                if (cell.Value.Contains("[TAG],"))
                                {
                                    var tagParts = cell.Value.Split(',');
                                    var elementid = tagParts[1].Replace("[", "").Replace("]", "");
                                    var startPos = tagParts[2].Replace("[", "");
                                    var endPos = tagParts[3].Replace("]", "");
                                    var start = Convert.ToInt32(startPos) + y;
                                    var end = Convert.ToInt32(endPos) + y;
                                    sheetjson.colstatus = 3;
                                    sheetjson.cellname = cellname != null ? cellname.Value : "";
                                    sheetjson.columnindex = start;
                                    sheetjson.startPos = start;
                                    sheetjson.endPos = end;
                                    sheetjson.elementid = elementid;
                                    // The tag text is cleared and its font whitened, so the saved
                                    // sheet hides it.
                                    cell.Style.Font.Color = System.Drawing.Color.White;
                                    sheet[cell.Row, cell.Column].Text = "";
                                    jsonList.Add(sheetjson);
                                }
                                // "[REF]," cells are parsed the same way, but spaces in the id
                                // become underscores and colstatus is 4.
                                if (cell.Value.Contains("[REF],"))
                                {
                                    var refParts = cell.Value.Split(',');
                                    var tagid = refParts[1].Replace("[", "").Replace("]", "");
                                    var startref = refParts[2].Replace("[", "");
                                    var endres = refParts[3].Replace("]", "");
                                    var refstart = Convert.ToInt32(startref) + y;
                                    var refend = Convert.ToInt32(endres) + y;
                                    sheetjson.colstatus = 4;
                                    sheetjson.cellname = cellname != null ? cellname.Value : "";
                                    sheetjson.columnindex = refstart;
                                    sheetjson.startPos = refstart;
                                    sheetjson.endPos = refend;
                                    sheetjson.elementid = tagid.Replace(" ", "_");
                                    cell.Style.Font.Color = System.Drawing.Color.White;
                                    sheet[cell.Row, cell.Column].Text = "";
                                    jsonList.Add(sheetjson);
                                }
                            }
                        }
                    }
                }
                // Here sheetindex counts every sheet read, including empty ones, unlike in
                // AnalysisTaggingtool.
                sheetindex++;
                // analysis.json and the workbook are rewritten after each sheet, each time with
                // all records collected so far, so the last write holds every sheet's records.
                var s = new Newtonsoft.Json.JsonSerializerSettings()
                {
                    StringEscapeHandling = Newtonsoft.Json.StringEscapeHandling.EscapeHtml
                };
                //保存分析结果到json
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(jsonList, Newtonsoft.Json.Formatting.None, s);
                // No byte-order mark; the previous analysis.json is overwritten.
                System.Text.UTF8Encoding UTF8Enco = new System.Text.UTF8Encoding(false);
                System.IO.File.WriteAllText(System.IO.Path.Join(savePath, "analysis.json"), json, UTF8Enco);
                //保存颜色
                workbook.Save();
            }
        }

    }


}
