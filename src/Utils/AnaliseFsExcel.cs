/*
 * Checks a spreadsheet workbook against acceptance limits, normalises it to .xlsx, inspects its
 * embedded media, then renders every worksheet to its own HTML file with Spire.Xls and merges
 * those files into one template.html. The first load checks each sheet and records horizontal page
 * breaks in pageBreakList. That list is read much later, when each sheet's table is cut into
 * several tables. Some rejections print a message and return early; others throw. The merge reads
 * the per-sheet files three times: for styles, for images, then for tables. It then deletes them,
 * so those passes must stay in this order.
 */
using Spire.Xls;
using Spire.Xls.Collections;
using Spire.Xls.Core.Spreadsheet;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace SpireDemo01.Utils;

public static class AnaliseFsExcel
{
    /// <summary>
    /// Reads args[1] as the source workbook path and args[2] as the output folder; args[0] is never
    /// read. With fewer than three elements the indexing throws before any try block is entered.
    /// Results appear only as console text, thrown exceptions, and files under the output folder.
    /// </summary>
    public static void ConverToHtml(string[] args)
    {
        var fileExcelFullPath_excel = args[1];
        var outputPath = args[2];

        // Each entry pairs a sheet's Index with a row number. The table pass later matches Index
        // against fileIndex, the position of that sheet's HTML file in sorted order.
        var pageBreakList = new List<PageBreakEntity>();
        using (var workbook = new Workbook())
        {
            try
            {
                workbook.LoadFromFile(fileExcelFullPath_excel);
                // Pictures are summed across all sheets, and the limit is checked only after every
                // sheet has passed its own checks.
                var picCount = 0;
                foreach (var sheet in workbook.Worksheets)
                {
                    var worksheet = (Worksheet)sheet;
                    var vPageBreaks = worksheet.VPageBreaks;
                    // Any vertical page break rejects the whole workbook. The return leaves the
                    // using block, so the workbook is disposed and nothing is written under the
                    // output folder.
                    if (vPageBreaks.Count > 0)
                    {
                        Console.Write("reject page break");
                        return;
                    }
                    if (worksheet.Visibility==Spire.Xls.WorksheetVisibility.Hidden)
                    {
                        Console.Write("reject sheet hidden");
                        return;
                    }
                    if (worksheet.IsEmpty)
                    {
                        Console.Write("empty sheet");
                        return;
                    }
                    if (worksheet.IsPasswordProtected)
                    {
                        Console.Write("doc protected");
                        return;
                    }

                    // More than 3000 rows or more than 100 columns rejects the workbook. This
                    // prints the same text as the empty-sheet check above.
                    if (worksheet.Rows.Length > 3000 || worksheet.Columns.Length > 100)
                    {
                        Console.Write("empty sheet");
                        return;
                    }

                    // Hidden rows and columns throw instead of returning, so they reach the catch
                    // below. Indexes run from 1 to Length inclusive.
                    for (var i = 1; i <= worksheet.Rows.Length; i++)
                    {
                        if (worksheet.GetRowIsHide(i))
                        {
                            throw new Exception("reject row hidden");
                        }
                    }
                    for (var i = 1; i <= worksheet.Columns.Length; i++)
                    {
                        if (worksheet.GetColumnIsHide(i))
                        {
                            throw new Exception("reject column hidden");
                        }
                    }
                    // One entry is added per horizontal break, then a closing entry at the sheet's
                    // row count, so the rows after the last break still form a table. For example,
                    // breaks at 20 and 40 on a 60-row sheet give entries 20, 40 and 60. The
                    // splitting loop expects these entries in ascending order.
                    var hPageBreaks = worksheet.HPageBreaks;
                    if (hPageBreaks.Count > 0)
                    {
                        foreach (var b in hPageBreaks)
                        {
                            var htmlPageBreakEntity = new PageBreakEntity();
                            htmlPageBreakEntity.Index = worksheet.Index;
                            htmlPageBreakEntity.RowIndex = ((HPageBreak)b).Row;
                            pageBreakList.Add(htmlPageBreakEntity);
                        }

                        pageBreakList.Add(new PageBreakEntity()
                        {
                            Index = worksheet.Index,
                            RowIndex = worksheet.Rows.Length,
                        });
                    }
                    var pictures = worksheet.Pictures;
                    picCount += pictures.Count;
                }

                // The limit applies to the whole workbook: eleven pictures spread over several
                // sheets reject it just as eleven on one sheet would.
                if (picCount > 10)
                {
                    Console.Write("pic count exceeded");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Only exceptions thrown inside the try arrive here; the early returns above
                // bypass it. Password messages become "Invalid password". Both hidden-row and
                // hidden-column messages become "reject row hidden". Any other failure, including
                // a load error, becomes the generic format message. None of these is caught again,
                // so they leave ConverToHtml.
                if (ex.Message == "Invalid password." || ex.Message.Contains("provide password"))
                {
                    throw new Exception("Invalid password");
                }

                if (ex.Message.Contains("reject row hidden") || ex.Message.Contains("reject column hidden"))
                {
                    throw new Exception("reject row hidden");
                }
                throw new Exception("docment format is not support");
            }
        }

        // Starts as the input path and changes only when the workbook is re-saved as .xlsx; every
        // later load and the extraction read this variable.
        var fileExcelFullPath = fileExcelFullPath_excel;
        try
        {
            // The extension tests are case-sensitive. ".XLSX", ".xls" and ".XLS" are re-saved in
            // 2016 format under a lowercase .xlsx name. A lowercase ".xlsx" matches none of the
            // branches and is used as it is, as is any other casing such as ".Xls".
            if (fileExcelFullPath_excel.EndsWith(".XLSX"))
            {
                using (var workbook = new Workbook())
                {
                    try
                    {
                        workbook.LoadFromFile(fileExcelFullPath_excel, ExcelVersion.Version2007);
                        fileExcelFullPath = fileExcelFullPath_excel.Replace(".XLSX", ".xlsx");
                        workbook.SaveToFile(fileExcelFullPath, ExcelVersion.Version2016);
                    }
                    catch (Exception ex)
                    {
                        // The rethrow goes to the outer catch, which prints the message and stops.
                        throw;
                    }
                }
            }
            else if (fileExcelFullPath_excel.EndsWith(".xls"))
            {
                using (var workbook = new Workbook())
                {
                    try
                    {
                        workbook.LoadFromFile(fileExcelFullPath_excel, ExcelVersion.Version97to2003);
                        fileExcelFullPath = fileExcelFullPath_excel.Replace(".xls", ".xlsx");
                        workbook.SaveToFile(fileExcelFullPath, ExcelVersion.Version2016);
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }
            }
            else if (fileExcelFullPath_excel.EndsWith(".XLS"))
            {
                using (var workbook = new Workbook())
                {
                    try
                    {
                        workbook.LoadFromFile(fileExcelFullPath_excel, ExcelVersion.Version97to2003);
                        fileExcelFullPath = fileExcelFullPath_excel.Replace(".XLS", ".xlsx");
                        workbook.SaveToFile(fileExcelFullPath, ExcelVersion.Version2016);
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }
            }

            // Hands the workbook to ExcelUtils.ExtarctExcel with outputPath/judge as the target.
            // The check below looks for xl/media under that folder, which is where an .xlsx
            // package keeps embedded images.
            var extractPath = Path.Join(outputPath, "judge");
            ExcelUtils.ExtarctExcel(fileExcelFullPath, extractPath);

            var mediaFolderPath = Path.Join(extractPath, "xl", "media");
            if (Directory.Exists(mediaFolderPath))
            {
                DirectoryInfo root = new DirectoryInfo(mediaFolderPath);
                FileSystemInfo[] files = root.GetFileSystemInfos();
                bool acceptPic = true;
                foreach (FileSystemInfo file in files)
                {
                    // Each extension is tested with a case-sensitive Contains against jpg, emf,
                    // jpeg, png and bmp, so a file ending in ".PNG" is rejected. The first
                    // rejected file ends the method.
                    if (!file.Extension.Contains(".jpg") && !file.Extension.Contains(".emf") &&
                        !file.Extension.Contains(".jpeg") && !file.Extension.Contains(".png") &&
                        !file.Extension.Contains(".bmp"))
                    {
                        acceptPic = false;
                    }

                    if (!acceptPic)
                    {
                        Console.Write("pic type is not support");
                        return;
                    }

                    if (acceptPic)
                    {
                        FileInfo fileInfo = new FileInfo(file.FullName);
                        // The size is converted to mebibytes and rounded to two decimals before it
                        // is compared. For example, 2,100,000 bytes gives 2.00 and is accepted,
                        // while 2,200,000 bytes gives 2.10 and is rejected.
                        var filesize = Math.Round((Convert.ToDouble(fileInfo.Length) / Convert.ToDouble(1048576)), 2);
                        if (filesize > 2)
                        {
                            acceptPic = false;
                        }
                        
                         if (!acceptPic)
                        {
                            Console.Write("image size");
                            return;
                        }
                    }
                    if (!acceptPic)
                    {
                        break;
                    }
                }

                if (!acceptPic)
                {
                    Console.Write("pic type is not support");
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure during conversion, extraction or the media check is printed, and no HTML
            // is produced.
            Console.Write(ex.Message);
            return;
        }
        // template.html receives the merged page. htmlNew holds the temporary per-sheet files
        // 1.html, 2.html and so on, which are deleted at the end.
        var fileTemplatePath = Path.Join(outputPath, "template.html");
        var htmlNewFullPath = Path.Join(outputPath, "htmlNew");
        using (var workbook = new Workbook())
        {
            try
            {
                // Loads the path chosen above, so a converted workbook is read as .xlsx.
                workbook.LoadFromFile(fileExcelFullPath);
                var worksheets = workbook.Worksheets;
                // The same options are passed to SaveToHtml for every sheet: embedded images and
                // inline style definitions.
                var htmlOption = new HTMLOptions();
                htmlOption.ImageEmbedded = true;
                htmlOption.StyleDefine = HTMLOptions.StyleDefineType.Inline;
                var defaultSheet = workbook.Worksheets[0];
                /**
                 * 调整列宽
                 */
                for (int index=0;index<worksheets.Count;index++)
                {
                    var worksheet=workbook.Worksheets[index];
                    CellRange[] customWidthColumnRange = worksheet.Columns;
                    // Every column is widened by 2 width units before export. The change lives
                    // only in memory, because this workbook is never saved back.
                    foreach (var column in customWidthColumnRange)
                    {
                        var customColumnWidth = column.ColumnWidth;
                        column.ColumnWidth = customColumnWidth+2;
                    }
                    // Files are named by 1-based sheet position; the merge step sorts on that
                    // number.
                    var  htmlTempFullPath = Path.Join(htmlNewFullPath, (index+1) + ".html");
                    worksheet.SaveToHtml(htmlTempFullPath, htmlOption);
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
                return;
            }
        }

        DirectoryInfo htmlNewDirectory = new DirectoryInfo(htmlNewFullPath);
        // FileMode.Create truncates any template.html already in the output folder.
        using (FileStream fileStream = new FileStream(fileTemplatePath, FileMode.Create, FileAccess.Write))
        {
            // All output goes through sw. The Flush at the end of this block is what writes the
            // buffered text before the FileStream closes.
            StreamWriter sw = new StreamWriter(fileStream);
            sw.WriteLine(
                "<html lang=\"en\" xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:ix=\"http://www.xbrl.org/2013/inlineXBRL\">");
            sw.WriteLine("<head>");
            sw.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html;charset=utf-8\" />");
            sw.WriteLine("<title></title>");
            StringBuilder htmlSBuilder = new StringBuilder();
            // Sorting on the numeric file name puts 2.html before 10.html. Any file in htmlNew
            // whose name is not a whole number makes Convert.ToInt16 throw, and nothing here
            // catches that exception.
            List<FileInfo> fileList = (from x in htmlNewDirectory.GetFiles()
                    orderby Convert.ToInt16(x.Name.Replace(".html", ""))
                    select x)
                .ToList();
            // Maps each file's 0-based position to its total <tr> count. The image pass uses the
            // previous sheet's count to push later images down.
            Dictionary<int, int> fileRowDic = new Dictionary<int, int>();
            int findex = 0;
            foreach (var tempFileItem in fileList)
            {
                using (Stream fileStream2 = new FileStream(tempFileItem.FullName, FileMode.Open))
                {
                    HtmlDocument doc = new HtmlDocument();
                    doc.Load(fileStream2);
                    // Copies each sheet's <style> block into the shared head, so the class rules
                    // from every sheet apply in one document. A file with no <style> or no <tr>
                    // makes these lines throw.
                    HtmlNode node = doc.DocumentNode.SelectSingleNode("//style");
                    sw.WriteLine("<style type='text/css'>" + node.InnerHtml + "</style>");
                    HtmlNodeCollection rowCollection = doc.DocumentNode.SelectNodes("//tr");
                    fileRowDic.Add(findex, rowCollection.Count);
                }

                findex++;
            }

            sw.WriteLine("</head>");
            sw.WriteLine("<body>");

            int fileIndex = 0;
            sw.WriteLine("<div style='height:50px;'></div>");
            sw.WriteLine("<div class='Section1' style='line-height:1.25;'>");
            int tempFindex = 0;
            // imgIncrease holds the running pixel offset built up from all sheets before the
            // current one.
            int imgIncrease = 0;
            // Every sheet's images are written before any table. Each image has its class rule
            // inlined and, from the second sheet on, its margin-top increased. For example, if
            // sheet 1 has 30 rows and sheet 2's first cell is 20px high, sheet 2's images move
            // 600px. If sheet 2 has 40 rows and sheet 3's cell height is 18, sheet 3's images move
            // 40*18 + 600 = 1320px.
            foreach (var tempFileItem in fileList)
            {
                var tempOrginalRowNumber = 0;
                using (Stream fileStream2 = new FileStream(tempFileItem.FullName, FileMode.Open))
                {
                    HtmlDocument doc = new HtmlDocument();
                    doc.Load(fileStream2);
                    HtmlNode node = doc.DocumentNode.SelectSingleNode("//style");
                    // This height comes from the current sheet but is multiplied by the previous
                    // sheet's row count.
                    var tdHeight = GetTdHeight(doc);
                    HtmlNodeCollection imgCollection = doc.DocumentNode.SelectNodes("//img");
                    if (tempFindex != 0)
                    {
                        tempOrginalRowNumber = fileRowDic[tempFindex - 1];
                    }

                    if (imgCollection != null)
                    {
                        foreach (var image in imgCollection)
                        {
                            var tempClassName = image.GetAttributeValue("class", "");
                            // Looks up this image's class rule in the same file's <style> text. It
                            // yields an empty style when no rule is found.
                            var tempImgStyle = GetImageStyle(tempClassName, node.InnerHtml);
                            if (tempFindex != 0)
                            {
                                tempImgStyle = GetImageNewStyle(tempImgStyle, tempOrginalRowNumber * tdHeight + imgIncrease);
                            }

                            image.SetAttributeValue("style", tempImgStyle);
                            // Assumes each img carries a class attribute. Once the rule is
                            // inlined, the class is no longer needed.
                            image.Attributes["class"].Remove();
                            sw.WriteLine(image.OuterHtml);
                        }
                    }
                    if (tempFindex != 0)
                    {
                        // The offset is added after this sheet's images are written, so it applies
                        // only to the sheets that follow.
                        imgIncrease += tempOrginalRowNumber * tdHeight;
                    }
                }
                tempFindex++;
            }

            // Tables are emitted in the same file order. Sheets with no recorded break are copied
            // as whole tables; sheets with breaks are split into one table per segment.
            foreach (var tempFileItem in fileList)
            {
                // fileIndex is compared with the worksheet Index that was stored during
                // validation.
                var fileRowBreakList = pageBreakList.Where(a => a.Index == fileIndex);
                if (fileRowBreakList == null || fileRowBreakList.Count() == 0)
                {
                    using (Stream fileStream2 = new FileStream(tempFileItem.FullName, FileMode.Open))
                    {
                        HtmlDocument doc = new HtmlDocument();
                        doc.Load(fileStream2);
                        // Titled elements are turned into plain spans before any rows are copied.
                        HandleDisplayNode(doc);
                        HtmlNodeCollection tableCollection = doc.DocumentNode.SelectNodes("//table");
                        if (tableCollection != null)
                        {
                            foreach (var table in tableCollection)
                            {
                                // Each row is rebuilt rather than copied. A row with children
                                // keeps only its inner HTML, rewritten by GetReplaceValue, and
                                // loses its own attributes. An empty row becomes a single empty
                                // cell, keeping only its height attribute as an inline style.
                                HtmlNodeCollection rowCollection = table.SelectNodes(".//tr");
                                if (rowCollection != null)
                                {
                                    sw.WriteLine("<table cellspacing='0'>");
                                    HtmlNodeCollection colCollection = table.SelectNodes(".//col");
                                    if (colCollection != null)
                                    {
                                        foreach (var col in colCollection)
                                        {
                                            // Column definitions are copied so widths survive,
                                            // with a closing tag added to each.
                                            sw.WriteLine(col.OuterHtml.Replace("&nbsp;", " ") + "</col>");
                                        }
                                    }

                                    for (var rind = 0; rind < rowCollection.Count; rind++)
                                    {
                                        // A failure on one row is swallowed here, so the rest of
                                        // the table is still written.
                                        try
                                        {
                                            var rindexItem = rowCollection[rind];
                                            if (rindexItem.HasChildNodes)
                                            {
                                                sw.WriteLine("<tr>" + GetReplaceValue(rindexItem.InnerHtml) + "</tr>");
                                            }
                                            else
                                            {
                                                var attrList = rindexItem.Attributes;
                                                if (attrList != null && attrList.Count > 0)
                                                {
                                                    string styleVal = GetAttrValue(attrList);
                                                    if (string.IsNullOrEmpty(styleVal))
                                                    {
                                                        sw.WriteLine("<tr><td></td></tr>");
                                                    }
                                                    else
                                                    {
                                                        sw.WriteLine("<tr style='" + styleVal + "'><td></td></tr>");
                                                    }
                                                }
                                                else
                                                {
                                                    sw.WriteLine("<tr><td></td></tr>");
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                    }

                                    sw.WriteLine("</table>");
                                }
                            }
                        }
                    }
                }
                else
                {
                    using (Stream fileStream2 = new FileStream(tempFileItem.FullName, FileMode.Open))
                    {
                        HtmlDocument doc = new HtmlDocument();
                        doc.Load(fileStream2);
                        HandleDisplayNode(doc);
                        HtmlNodeCollection tableCollection = doc.DocumentNode.SelectNodes("//table");
                        if (tableCollection != null)
                        {
                            foreach (var table in tableCollection)
                            {
                                HtmlNodeCollection rowCollection = table.SelectNodes(".//tr");
                                int totalRow = rowCollection.Count();
                                int preIndex = 0;
                                // Each break entry closes a segment running from preIndex up to
                                // RowIndex minus one. Column definitions are repeated so every
                                // piece keeps its widths. With entries 20, 40 and 60, rows 0–19,
                                // 20–39 and 40–59 become three tables. The check on preIndex skips
                                // segments that start past the last row, and the check on rind
                                // skips rows beyond the HTML row count.
                                foreach (var fileRow in fileRowBreakList)
                                {
                                    if (preIndex <= totalRow)
                                    {
                                        sw.WriteLine("<table cellspacing='0'>");
                                        HtmlNodeCollection colCollection = table.SelectNodes(".//col");
                                        if (colCollection != null)
                                        {
                                            foreach (var col in colCollection)
                                            {
                                                sw.WriteLine(col.OuterHtml.Replace("&nbsp;", " ") + "</col>");
                                            }
                                        }

                                        for (var rind = preIndex; rind < fileRow.RowIndex; rind++)
                                        {
                                            try
                                            {
                                                if (rind < totalRow)
                                                {
                                                    var rindexItem = rowCollection[rind];
                                                    if (rindexItem.HasChildNodes)
                                                    {
                                                        sw.WriteLine("<tr>" + GetReplaceValue(rindexItem.InnerHtml) + "</tr>");
                                                    }
                                                    else
                                                    {
                                                        var attrList = rindexItem.Attributes;
                                                        if (attrList != null && attrList.Count > 0)
                                                        {
                                                            string styleVal = GetAttrValue(attrList);
                                                            if (string.IsNullOrEmpty(styleVal))
                                                            {
                                                                sw.WriteLine("<tr><td></td></tr>");
                                                            }
                                                            else
                                                            {
                                                                sw.WriteLine("<tr style='" + styleVal + "'><td></td></tr>");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            sw.WriteLine("<tr><td></td></tr>");
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // Unlike the unsplit path, a row failure here is
                                                // printed before the loop moves on.
                                                Console.WriteLine(ex.Message);
                                            }
                                        }

                                        // The next segment starts at this break's row.
                                        preIndex = fileRow.RowIndex;
                                        sw.WriteLine("</table>");
                                    }
                                }
                            }
                        }
                    }
                }

                fileIndex++;
            }

            sw.WriteLine("</div>");
            sw.WriteLine("</body>");
            sw.WriteLine("</html>");
            // Flushes before the using block closes the FileStream. sw itself is never disposed,
            // so without this flush text could be lost.
            sw.Flush();
        }

        // Removes every file in htmlNew, not only the sheet files. The folder itself and the judge
        // extraction stay in place.
        foreach (var fileitem in htmlNewDirectory.GetFiles())
        {
            fileitem.Delete();
        }
    }
    /// <summary>
    /// Rewrites row markup through chained replacements: &amp;nbsp; becomes a space, font tags
    /// become span, and u tags become underlined spans. Border widths of 1 and 2 written without a
    /// unit get px added, for example border-top-width:1 becomes border-top-width:1px.
    /// </summary>
    public static string GetReplaceValue(string original)
    {
        return original.Replace("&nbsp;", " ").Replace("<font", "<span")
                                    .Replace("</font>", "</span>")
                                    .Replace("<u>", "<span style='text-decoration: underline;'>")
                                    .Replace("</u>", "</span>")
                                    .Replace("border-bottom-width:1", "border-bottom-width:1px")
                                    .Replace("border-right-width:1", "border-right-width:1px")
                                    .Replace("border-top-width:1", "border-top-width:1px")
                                    .Replace("border-left-width:1", "border-left-width:1px")
                                    .Replace("border-bottom-width:2", "border-bottom-width:2px")
                                    .Replace("border-right-width:2", "border-right-width:2px")
                                    .Replace("border-top-width:2", "border-top-width:2px")
                                    .Replace("border-left-width:2", "border-left-width:2px");
    }

    /// <summary>
    /// Builds an inline style from the height attribute only, for example height="17" gives
    /// "height:17px". If several height attributes exist the last one wins. An empty string means
    /// none was found, and callers then write a bare row.
    /// </summary>
    public static string GetAttrValue(HtmlAttributeCollection attributes)
    {
        var styleVal = "";
        foreach (var attr in attributes)
        {
            if (attr.Name == "height")
            {
                styleVal = attr.Name + ":" + attr.Value + "px";
            }
        }

        return styleVal;
    }

    /// <summary>
    /// 有这个节点会自动调高表格
    /// </summary>
    /// <param name="doc"></param>
    public static void HandleDisplayNode(HtmlDocument doc)
    {
        // Each element with a title is replaced by a span holding the title's decoded and
        // re-encoded text. The span is appended at the end of the parent, after any siblings.
        HtmlNodeCollection divCollection = doc.DocumentNode.SelectNodes("//*[@title]");
        if (divCollection != null)
        {
            foreach (HtmlNode div in divCollection)
            {
                // 获取属性值
                HtmlAttribute titleAttribute = div.Attributes["title"];
                if (titleAttribute != null)
                {
                    // 获取父节点
                    HtmlNode parentNode = div.ParentNode;

                    // 创建一个新的节点
                    HtmlNode newSpan = doc.CreateElement("span");

                    // 设置新节点的内容为属性值
                    newSpan.AppendChild(doc.CreateTextNode(HtmlDocument.HtmlEncode(titleAttribute.DeEntitizeValue)));

                    // 将新节点添加到父节点
                    parentNode.AppendChild(newSpan);
                    div.Remove();
                    // The path starts with //, so it searches the whole document rather than only
                    // parentNode. Every element whose style contains the exact text display:none
                    // is removed; "display: none" with a space does not match.
                    HtmlNodeCollection hiddenCollection = parentNode.SelectNodes("//*[contains(@style, 'display:none')]");
                    if (hiddenCollection != null)
                    {
                        foreach (HtmlNode hidden in hiddenCollection)
                        {
                            hidden.Remove();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the height from the style of the first td, in the first tr, of the first table, with
    /// "px" stripped. For example, "height:17px;width:40px" gives 17. If any of those pieces is
    /// missing it returns 20. A fractional value such as 17.5px makes Convert.ToInt32 throw.
    /// </summary>
    public static int GetTdHeight(HtmlDocument doc)
    {
        HtmlNode table = doc.DocumentNode.SelectSingleNode("//table");
        if (table != null)
        {
            HtmlNode tr = table.SelectSingleNode(".//tr");
            if (tr != null)
            {
                HtmlNode td = tr.SelectSingleNode(".//td");
                if (td != null)
                {
                    var styleval = td.GetAttributeValue("style", "");
                    var stylehh = ExtractStyleValue(styleval, "height");
                    if (stylehh != null)
                    {
                        return Convert.ToInt32(stylehh.Replace("px", ""));
                    }
                    
                }
            }
        }
        return 20;
    }
    /// <summary>
    /// Finds the body of the CSS rule whose selector ends in ".className". If several rules match,
    /// the last one wins. For example, ".x3 { margin-top:40px }" gives " margin-top:40px ". With no
    /// match the result is an empty string.
    /// </summary>
    private static string GetImageStyle(string className, string styleContent)
    {
        string pattern = @"\." + Regex.Escape(className) + @"\s*{([^}]*)}";
        MatchCollection matchColl = Regex.Matches(styleContent, pattern);
        string imgStyle = "";
        foreach (Match match in matchColl)
        {
            imgStyle = match.Groups[1].Value ?? "";
        }

        return imgStyle;
    }

    /// <summary>
    /// Splits the declarations, trims each name and value, and adds height to margin-top parsed as
    /// an integer. Every declaration is rebuilt with a trailing semicolon. For example,
    /// "position:absolute; margin-top:40px" with height 600 gives
    /// "position:absolute;margin-top:640px;". A style without margin-top is not shifted, and a
    /// non-integer margin-top throws.
    /// </summary>
    private static string GetImageNewStyle(string styleString, int height)
    {
        string pattern = @"([^:;]+):([^;]+);?";

        Regex regex = new Regex(pattern);

        string styleAttibutes = "";

        MatchCollection matches = regex.Matches(styleString);

        foreach (Match match in matches)
        {
            if (match.Success)
            {
                string propertyName = match.Groups[1].Value.Trim();
                string propertyValue = match.Groups[2].Value.Trim();
                if (propertyName == "margin-top")
                {
                    styleAttibutes += propertyName + ":" + (Convert.ToInt32(propertyValue.Replace("px", "")) + height) +
                                      "px;";
                }
                else
                {
                    styleAttibutes += propertyName + ":" + propertyValue + ";";
                }
            }
        }

        return styleAttibutes;
    }
    
    /// <summary>
    /// Returns the trimmed value of the first declaration whose name matches propertyName, ignoring
    /// case in the name but keeping the value's case. For example, "Height: 20px; width:5px" with
    /// "height" gives "20px". It returns null for empty input or when nothing matches.
    /// </summary>
    public static string ExtractStyleValue(string styleString, string propertyName)
    {
        if (string.IsNullOrEmpty(styleString) || string.IsNullOrEmpty(propertyName))
        {
            return null;
        }

        // 转换为小写，避免大小写问题
        propertyName = propertyName.ToLower();

        // 按分号拆分样式串
        string[] properties = styleString.Split(';', StringSplitOptions.RemoveEmptyEntries);

        foreach (string p in properties)
        {
            // The limit of two parts keeps any colon inside the value; entries with no colon are
            // skipped.
            string[] keyValue = p.Split(':', 2, StringSplitOptions.RemoveEmptyEntries);

            if (keyValue.Length == 2)
            {
                // 去除前后的空格，并转换为小写
                string key = keyValue[0].Trim().ToLower();
                string value = keyValue[1].Trim();

                // 判断是否是目标属性
                if (key == propertyName)
                {
                    return value;
                }
            }
        }

        return null;
    }
}
