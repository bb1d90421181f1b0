/*
 * Checks a Word document against a set of content limits and, if it passes, exports it to HTML and
 * rewrites that HTML into a simplified template page. ConvertWordToHtml runs every step in a fixed
 * order: format, revision and protection checks, an object scan, link flattening through
 * RemoveLinks and RemoveLinksInPara, a picture count, a check of the unpacked package's media
 * folder, and then the HTML export and rewrite. Each rejection writes a short message to the
 * console and returns. The console text and the files written under savePath are the only results
 * a caller gets.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using HtmlAgilityPack;
using Spire.Doc;
using Spire.Doc.Documents;
using Convert = System.Convert;

namespace SpireDemo01.Utils;

public static class AnalysisWord
{
    /// <summary>
    /// The method returns void, so a rejection or failure is reported only as console text. The
    /// early returns run in order and stop at the first failing check, so later checks never run
    /// for a document that is already rejected. Exceptions from loading or saving land in the outer
    /// catch, which maps a few library messages onto the same console texts that the explicit
    /// checks use.
    /// </summary>
    public static void ConvertWordToHtml(string filePath, string savePath, string judgeDocPath)
    {
        try
        {
            var document = new Document(filePath, FileFormat.Auto);


            //linux环境下必须设置字体文件目录,字体文件目录可以是绝对路径,也可以是相对路径
            document.SetCustomFontsFolders("/Library/Fonts");
            //建议开启这行代码,解决记录修订功能产生的乱码问题
            document.AcceptChanges();

            //文档格式是否支持
            if (document.DetectedFormatType != FileFormat.Doc &&
                document.DetectedFormatType != FileFormat.Docx)
            {
                Console.Write("docment format is not support");
                return;
            }

            var judgeDoc = judgeDocPath;
            // When judgeDocPath ends in ".doc", a .docx copy is written beside the source and used
            // for the later media check, because that check unpacks the file as a package. Replace
            // acts on every ".doc" in filePath, so "/a/b.doc" becomes "/a/b.docx".
            if (judgeDoc.EndsWith(".doc"))
            {
                judgeDoc = filePath.Replace(".doc", ".docx");
                document.SaveToFile(judgeDoc, FileFormat.Docx2010);
            }

            // 文档保护类型
            if (document.ProtectionType == ProtectionType.AllowOnlyReading)
            {
                Console.Write("doc protected");
                return;
            }

            //是否含有ole对象或公式
            for (var i = 0; i < document.Sections.Count; i++)
            {
                // Only paragraphs placed directly in each section are scanned, so objects inside
                // table cells are not checked by this loop.
                var sec = document.Sections[i];
                for (var j = 0; j < sec.Paragraphs.Count; j++)
                {
                    var para = sec.Paragraphs[j];
                    for (var k = 0; k < para.ChildObjects.Count; k++)
                    {
                        if (para.ChildObjects[k].DocumentObjectType == DocumentObjectType.OleObject)
                        {
                            Console.Write("unsupport word ole");
                            return;
                        }

                        // A math object is rejected with the same message as an OLE object.
                        if (para.ChildObjects[k] is Spire.Doc.Fields.OMath.OfficeMath officeMath)
                        {
                            Console.Write("unsupport word ole");
                            return;
                        }
                    }
                }
            }

            // RemoveLinks rewrites hyperlinks in the loaded document before export, so the
            // exported HTML shows plain text in their place.
            var imageCount = 0;
            foreach (Section section in document.Sections)
            {
                foreach (DocumentObject obj in section.Body.ChildObjects)
                {
                    RemoveLinks(obj, document);
                }

                foreach (Paragraph para in section.Paragraphs)
                {
                    foreach (DocumentObject obj in para.ChildObjects)
                    {
                        if (obj.DocumentObjectType == DocumentObjectType.Picture)
                        {
                            imageCount++;
                        }
                    }
                }
            }

            // The limit is strict: 10 pictures pass and 11 are rejected. The count covers only
            // pictures that are direct children of section paragraphs.
            if (imageCount > 10)
            {
                Console.Write("pic count exceeded");
                return;
            }

            //是否含有视频文件,解压后检查media目录
            try
            {
                // The document is unpacked into a "judge" folder under savePath, and its
                // word/media folder is inspected. If that folder is absent, this whole check is
                // skipped.
                var judgeFile = Path.Join(savePath, "judge");
                ExcelUtils.ExtarctExcel(judgeDoc, judgeFile);
                var videoPath = Path.Join(judgeFile, "word", "media"); //media目录下是视频文件的话，读取下面的视频文件进行验证

                if (Directory.Exists(videoPath))
                {
                    var dir = new DirectoryInfo(videoPath);
                    var mediaFiles = dir.GetFileSystemInfos();
                    var acceptPic = true;
                    foreach (var fileInfo in mediaFiles)
                    {
                        // The extension test uses a case-sensitive Contains, so a file ending in
                        // ".PNG" does not match and is rejected as an unsupported type.
                        if (!fileInfo.Extension.Contains(".jpg") && !fileInfo.Extension.Contains(".emf") &&
                            !fileInfo.Extension.Contains(".jpeg") && !fileInfo.Extension.Contains(".png") &&
                            !fileInfo.Extension.Contains(".bmp"))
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
                            var fi = new FileInfo(fileInfo.FullName);
                            // The size is converted to MB and rounded to two decimals before the
                            // comparison. 2,100,000 bytes gives 2.0027, which rounds to 2.0 and
                            // passes. 2,200,000 bytes gives 2.098, which rounds to 2.1, is above
                            // 2, and is rejected.
                            var mb = Math.Round(Convert.ToDouble(fi.Length) / Convert.ToDouble(1024) / 1024, 2);
                            if (mb > 2)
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
            }

            // An external stylesheet with embedded images means the images travel inside the HTML
            // file itself and do not need a separate folder.
            document.HtmlExportOptions.CssStyleSheetType = CssStyleSheetType.External;
            document.HtmlExportOptions.ImageEmbedded = true;
            var templatePath = Path.Join(savePath, "template.html");
            var htmlPath = Path.Join(savePath, "templateConvet.html");
            try
            {
                // The raw export goes to templateConvet.html. The cleaned page is written to
                // template.html from that file, so the export has to succeed first.
                document.SaveToFile(htmlPath, FileFormat.Html);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return;
            }

            // The template is rebuilt by hand with a fixed head, the style blocks copied from the
            // export, and the export's body content.
            using (var fs = new FileStream(templatePath, FileMode.Create, FileAccess.Write))
            {
                var wr = new StreamWriter(fs);

                wr.WriteLine("<html lang=\"en\" xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:ix=\"http://www.xbrl.org/2013/inlineXBRL\">");
                wr.WriteLine("<head>");
                wr.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html;charset=utf-8\" />");
                wr.WriteLine("<title></title>");
                using (Stream htmlStream = new FileStream(htmlPath, FileMode.Open))
                {
                    var htmlDoc = new HtmlDocument();
                    htmlDoc.Load(htmlStream);

                    //去掉a链接
                    var nodes = htmlDoc.DocumentNode.SelectNodes("//*[@href]");
                    // Every href except one whose value is "tagged tooltip" is replaced with "#!",
                    // so links stay in the markup but lead nowhere.
                    if (nodes != null)
                    {
                        foreach (var node in nodes)
                        {
                            var attribute = node.Attributes["href"];
                            if (attribute == null || attribute.Value != "tagged tooltip")
                            {
                                attribute.Value = "#!";
                            }
                        }
                    }

                    //去掉id属性
                    var divNodes = htmlDoc.DocumentNode.SelectNodes("//*[@id]");
                    if (divNodes != null)
                    {
                        foreach (var node in divNodes)
                        {
                            // The loop stops right after removing the id attribute, because it
                            // must not keep enumerating an attribute collection it has just
                            // changed.
                            foreach (var att in node.Attributes)
                            {
                                if (att.Name == "id")
                                {
                                    att.Remove();
                                    break;
                                }
                            }
                        }
                    }

                    // Each style element of the export is copied into its own style block in the
                    // new head, in document order.
                    var headNodes = htmlDoc.DocumentNode.SelectNodes("//style");
                    if (headNodes != null)
                    {
                        foreach (var node in headNodes)
                        {
                            wr.WriteLine("<style type=\"text/css\">");
                            wr.WriteLine(node.InnerHtml);
                            wr.WriteLine("</style>");
                        }
                    }

                    wr.WriteLine("</head>");
                    wr.WriteLine("<body>");

                    var bodyNode = htmlDoc.DocumentNode.SelectSingleNode("//body");

                    wr.WriteLine(bodyNode.InnerHtml);
                }

                wr.WriteLine("</body>");
                wr.WriteLine("</html>");
                // The StreamWriter is never disposed, so this Flush is what pushes the buffered
                // text into the file before the using block closes the FileStream.
                wr.Flush();
            }
        }
        catch (Exception e)
        {
            // Library exceptions are told apart only by their message text. An unknown format and
            // a password error reuse the same console texts as the explicit checks, and any other
            // message is printed as it is.
            if (e.Message == "The file format cannot be supported.")
            {
                Console.Write("docment format is not support");
            }
            else if (e.Message.Contains("password"))
            {
                Console.Write("doc protected");
            }
            else
                Console.Write(e.Message);
        }
    }

    /// <summary>
    /// Paragraphs are handled directly. For a table, each object placed directly in a cell is
    /// passed on, which covers cell paragraphs but does not go into tables nested inside cells.
    /// </summary>
    private static void RemoveLinks(DocumentObject? obj, Document document)
    {
        RemoveLinksInPara(obj, document);

        if (obj.DocumentObjectType == DocumentObjectType.Table)
        {
            foreach (Spire.Doc.TableRow row in (obj as Spire.Doc.Table).Rows)
            {
                foreach (Spire.Doc.TableCell cell in row.Cells)
                {
                    foreach (DocumentObject cellObject in cell.ChildObjects)
                    {
                        RemoveLinksInPara(cellObject, document);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only a Paragraph is changed; any other object type falls through untouched.
    /// </summary>
    private static void RemoveLinksInPara(DocumentObject? obj, Document document)
    {
        if (obj.DocumentObjectType == DocumentObjectType.Paragraph)
        {
            var paraChildObjects = (obj as Paragraph).ChildObjects;

            for (var i = 0; i < paraChildObjects.Count; i++)
            {
                if (paraChildObjects[i].DocumentObjectType == DocumentObjectType.Field)
                {
                    // Each hyperlink field is replaced in place at index i. The object two
                    // positions after the field decides what takes its slot.
                    var field = paraChildObjects[i] as Spire.Doc.Fields.Field;

                    if (field.Type == FieldType.FieldHyperlink)
                    {
                        var currObj = (DocumentObject)field.NextSibling.NextSibling;
                        if (currObj is Spire.Doc.Fields.TextRange)
                        {
                            // The format is taken from the existing text range and changed in
                            // place, so that range also loses its underline and turns black.
                            var charFormat = (currObj as Spire.Doc.Fields.TextRange).CharacterFormat;
                            charFormat.UnderlineStyle = UnderlineStyle.None;
                            charFormat.TextColor = Color.Black;

                            // A new text range carries the field's own text with the adjusted
                            // format and is put into the field's slot.
                            var tr = new Spire.Doc.Fields.TextRange(document);
                            tr.Text = field.FieldText;
                            tr.ApplyCharacterFormat(charFormat);

                            paraChildObjects.RemoveAt(i);
                            paraChildObjects.Insert(i, tr);
                        }

                        // For a linked picture, the picture object itself is moved into the
                        // field's slot.
                        if (currObj is Spire.Doc.Fields.DocPicture)
                        {
                            paraChildObjects.RemoveAt(i);
                            paraChildObjects.Insert(i, currObj);
                        }
                    }
                }
            }
        }
    }
}
