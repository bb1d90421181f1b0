/*
 * Checks the WordToHtml job on .docx files built in memory with NPOI. Run writes the document as
 * report.docx in a new temp folder, runs the job with an out folder and returns its standard
 * output, which is empty on success. Successful cases parse template.html with HtmlAgilityPack,
 * query the Section0 div by XPath, and find the unpacked package under judge. The other cases
 * expect a single rejection message for protection, embedded objects and equations, picture count,
 * type and size, and files that are not Word documents.
 */
using HtmlAgilityPack;
using NPOI.OpenXmlFormats.Wordprocessing;
using NPOI.POIFS.FileSystem;
using NPOI.XSSF.UserModel;
using NPOI.XWPF.UserModel;
using Xunit;

namespace SpireDemo01.Tests
{
    public class WordToHtmlTests
    {
        internal static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        /// <summary>Writes the document to report.docx in a new folder, runs the job on it and returns its output.</summary>
        private static string Run(XWPFDocument doc, out string outDir)
        {
            var dir = TestHelpers.NewFolder();
            var docx = Path.Join(dir, "report.docx");
            using (var fs = File.Create(docx))
                doc.Write(fs);
            outDir = Path.Join(dir, "out");
            return TestHelpers.Run("WordToHtml", docx, outDir);
        }

        private static string Run(XWPFDocument doc) => Run(doc, out _);

        /// <summary>
        /// Builds an OLE2 compound file with one stream per name, each given the same fixed filler,
        /// so these files differ only in their stream names.
        /// </summary>
        private static string Ole2(string path, params string[] streams)
        {
            var fs = new POIFSFileSystem();
            foreach (var name in streams)
                fs.CreateDocument(new MemoryStream(new byte[4096]), name);
            using (var file = File.Create(path))
                fs.WriteFileSystem(file);
            return path;
        }

        internal static XWPFDocument WithPictures(int count, PictureType type, byte[] data)
        {
            var doc = new XWPFDocument();
            for (var i = 0; i < count; i++)
                doc.CreateParagraph().CreateRun().AddPicture(new MemoryStream(data), (int)type, "p", 9525, 9525);
            return doc;
        }

        [Fact]
        public void WordToHtml_WritesTemplateWithHeadingsTableLinkAndPicture()
        {
            var doc = WithPictures(1, PictureType.PNG, Png);
            foreach (var (style, text) in new[] { ("Heading1", "Annual Report"), ("Heading2", "Figures") })
            {
                var h = doc.CreateParagraph();
                h.Style = style;
                h.CreateRun().SetText(text);
            }
            // The external relationship is registered first and its id is then set on the
            // hyperlink run, so the link resolves to a target.
            var rel = doc.GetPackagePart().AddExternalRelationship("https://example.com", XWPFRelation.HYPERLINK.Relation);
            var link = doc.CreateParagraph().CreateHyperlinkRun("https://example.com");
            link.GetCTHyperlink().id = rel.Id;
            link.SetText("our website");
            link.Underline = UnderlinePatterns.Single;
            // Row 2, cell 2 holds 1,200, which is read below as tr[2]/td[2].
            doc.CreateTable(2, 2).GetRow(1).GetCell(1).SetText("1,200");

            Assert.Equal("", Run(doc, out var outDir));
            var html = File.ReadAllText(Path.Join(outDir, "template.html"));
            Assert.StartsWith("<html lang=\"en\" xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:ix=", html);
            var page = new HtmlDocument();
            page.LoadHtml(html);
            var section = page.DocumentNode.SelectSingleNode("/html/body/div[@class='Section0']");
            Assert.Equal("Annual Report", section.SelectSingleNode("h1").InnerText);
            Assert.Equal("Figures", section.SelectSingleNode("h2").InnerText);
            Assert.Equal("1,200", section.SelectSingleNode("table/tr[2]/td[2]").InnerText.Trim());
            Assert.StartsWith("data:image/png;base64,", section.SelectSingleNode("p/img").GetAttributeValue("src", ""));
            // The link text appears once, black and without underline, and no <a> element is
            // written for it.
            var linkText = Assert.Single(section.SelectNodes("//*[text()='our website']"));
            Assert.Contains("color:#000000", linkText.GetAttributeValue("style", ""));
            Assert.Contains("text-decoration:none", linkText.GetAttributeValue("style", ""));
            Assert.Null(section.SelectSingleNode("//a"));
            Assert.True(File.Exists(Path.Join(outDir, "judge", "word", "document.xml")));
        }

        [Fact]
        public void WordToHtml_KeepsContentControlsSimpleFieldsAndVerticalMerges()
        {
            static CT_R Text(string text)
            {
                var r = new CT_R();
                r.AddNewT().Value = text;
                return r;
            }
            var doc = new XWPFDocument();
            // A content control at body level holding one paragraph.
            doc.Document.body.AddNewSdt().AddNewSdtContent().AddNewP().AddNewR().AddNewT().Value = "Contents";
            var p = doc.CreateParagraph();
            p.CreateRun().SetText("Dated ");
            // A simple field keeps its last result as a run. Items and ItemsElementName are
            // parallel lists, so each item needs its matching kind added with it.
            var date = p.GetCTP().AddNewFldSimple();
            date.instr = " DATE ";
            date.Items.Add(Text("1 May 2025"));
            date.ItemsElementName.Add(ItemsChoiceType13.r);
            // A content control holding a run and a link: the job replaces the link inside the control.
            var link = new CT_Hyperlink1 { anchor = "acme", Items = { Text("ACME") }, ItemsElementName = { ItemsChoiceType12.r } };
            p.GetCTP().AddNewSdt().sdtContent = new CT_SdtContentRun
            {
                Items = { Text(" for "), link }, ItemsElementName = { ItemsChoiceType18.r, ItemsChoiceType18.hyperlink }
            };
            // Across two columns, then down two rows: the merge's column counts the span before it.
            var table = doc.CreateTable(2, 3);
            // After the merge, row 0 has two cells: cell 0 spans grid columns 0 and 1, and cell 1
            // sits in grid column 2. That is why Down's vertical merge continues in row 1's third
            // cell.
            table.GetRow(0).MergeCells(0, 1);
            table.GetRow(0).GetCell(0).SetText("Across");
            table.GetRow(0).GetCell(1).SetText("Down");
            table.GetRow(0).GetCell(1).GetCTTc().AddNewTcPr().AddNewVMerge().val = ST_Merge.restart;
            table.GetRow(1).GetCell(0).SetText("b2");
            table.GetRow(1).GetCell(1).SetText("c2");
            table.GetRow(1).GetCell(2).GetCTTc().AddNewTcPr().AddNewVMerge();

            Assert.Equal("", Run(doc, out var outDir));
            var page = new HtmlDocument();
            page.Load(Path.Join(outDir, "template.html"));
            var section = page.DocumentNode.SelectSingleNode("/html/body/div[@class='Section0']");
            // All text in document order, including the field's result and the run and link text
            // inside the control.
            Assert.Equal("ContentsDated 1 May 2025 for ACMEAcrossDownb2c2", section.InnerText.Replace("\n", ""));
            Assert.Equal("2", section.SelectSingleNode("table/tr[1]/td[normalize-space()='Down']").GetAttributeValue("rowspan", ""));
            // Grid column 2 of the second row is covered by the rowspan, leaving two cells there.
            Assert.Equal(2, section.SelectNodes("table/tr[2]/td").Count);
        }

        [Fact]
        public void WordToHtml_RefusesReadOnlyAndPasswordProtectedDocuments()
        {
            var doc = new XWPFDocument();
            doc.CreateParagraph().CreateRun().SetText("secret");
            // Read-only enforcement without a password is enough for the rejection.
            doc.EnforceReadonlyProtection();
            Assert.Equal("doc protected", Run(doc));

            // An encrypted .docx is an OLE2 file holding the encryption info and the encrypted package.
            var dir = TestHelpers.NewFolder();
            var encrypted = Ole2(Path.Join(dir, "locked.docx"), "EncryptionInfo", "EncryptedPackage");
            Assert.Equal("doc protected", TestHelpers.Run("WordToHtml", encrypted, Path.Join(dir, "out")));
        }

        [Fact]
        public void WordToHtml_RefusesOleObjectsAndEquations()
        {
            var ole = new XWPFDocument();
            // An embedded object inside a run and an equation paragraph get the same rejection.
            ole.CreateParagraph().CreateRun().GetCTR().AddNewObject();
            Assert.Equal("unsupport word ole", Run(ole));

            var math = new XWPFDocument();
            math.CreateParagraph().CreateOMath();
            Assert.Equal("unsupport word ole", Run(math));
        }

        [Fact]
        public void WordToHtml_AllowsTenPicturesButNotEleven()
        {
            // Ten pictures pass; the eleventh triggers the limit.
            Assert.Equal("", Run(WithPictures(10, PictureType.PNG, Png)));
            Assert.Equal("pic count exceeded", Run(WithPictures(11, PictureType.PNG, Png)));
        }

        [Fact]
        public void WordToHtml_RefusesPictureOfOtherTypeOrOverTwoMegabytes()
        {
            // The picture is registered as GIF though its bytes are the PNG's, so the declared
            // type decides.
            Assert.Equal("pic type is not support", Run(WithPictures(1, PictureType.GIF, Png)));
            // 2200 KB is 2,252,800 bytes, above 2 MB of 2,097,152 bytes.
            Assert.Equal("image size", Run(WithPictures(1, PictureType.PNG, new byte[2200 * 1024])));
        }

        [Fact]
        public void WordToHtml_RefusesFilesThatAreNoWordDocument()
        {
            var dir = TestHelpers.NewFolder();
            var text = Path.Join(dir, "notes.docx");
            File.WriteAllText(text, "not a document");
            var workbook = Path.Join(dir, "book.xlsx");
            var book = new XSSFWorkbook();
            book.CreateSheet("Sheet1");
            using (var fs = File.Create(workbook))
                book.Write(fs);
            // An OLE2 file with a WordDocument stream, as a binary .doc has, is refused like the
            // plain text file and the workbook.
            var binaryDoc = Ole2(Path.Join(dir, "old.doc"), "WordDocument");

            foreach (var file in new[] { text, workbook, binaryDoc })
                Assert.Equal("docment format is not support", TestHelpers.Run("WordToHtml", file, Path.Join(dir, "out")));
        }
    }
}
