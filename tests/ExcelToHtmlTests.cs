/*
 * Checks the ExcelToHtml job. Book puts the same two-sheet layout into an XSSF or HSSF workbook,
 * and the test saves it, runs the job with an output folder and reads template.html back. Tables
 * and RowCount cut the HTML into tables and count their rows, which shows where a page break
 * splits a sheet. The rejection cases make one change to the Notes sheet and expect the job's
 * message and no template. The encrypted case builds an .xls by splicing an extra record into the
 * workbook stream.
 */
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using Xunit;

namespace SpireDemo01.Tests
{
    public class ExcelToHtmlTests
    {
        /// <summary>
        /// Image bytes handed to AddPicture as PNG here and as GIF below; the GIF only serves the
        /// unsupported-type case.
        /// </summary>
        private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
        private static readonly byte[] Gif = Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7");

        /// <summary>Two sheets: a merged heading over A1:C1, five rows of figures with a page break after row 3 and a picture on the first.</summary>
        private static IWorkbook Book(IWorkbook wb)
        {
            foreach (string name in new[] { "Accounts", "Notes" })
            {
                ISheet sheet = wb.CreateSheet(name);
                sheet.CreateRow(0).CreateCell(0).SetCellValue(name + " heading");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, 2));
                // Rows 1 to 4 fill columns A and C and leave B empty, so with the heading each
                // sheet has five rows.
                for (int r = 1; r < 5; r++)
                {
                    IRow row = sheet.CreateRow(r);
                    row.CreateCell(0).SetCellValue("Item " + r + "罐");
                    row.CreateCell(2).SetCellValue(r * 100);
                }
            }
            // The break after row index 2 splits Accounts into tables of 3 and 2 rows, while Notes
            // stays whole at 5, giving the 3, 2, 5 checked below.
            wb.GetSheetAt(0).SetRowBreak(2);
            AddPicture(wb.GetSheetAt(0), Png, PictureType.PNG);
            return wb;
        }

        private static void AddPicture(ISheet sheet, byte[] data, PictureType type)
        {
            IDrawing drawing = sheet.CreateDrawingPatriarch();
            // Anchor columns 1 to 2 and rows 1 to 3 with zero offsets place the picture from B2 to
            // C4.
            drawing.CreatePicture(drawing.CreateAnchor(0, 0, 0, 0, 1, 1, 2, 3), sheet.Workbook.AddPicture(data, type));
        }

        private static string Save(IWorkbook wb, string folder, string name) => TestHelpers.Save(wb, folder, name);

        /// <summary>
        /// Singleline lets .* run across line breaks, and the lazy match stops at the first closing
        /// tag, giving one entry per table.
        /// </summary>
        private static string[] Tables(string html) => Regex.Matches(html, "<table.*?</table>", RegexOptions.Singleline).Select(m => m.Value).ToArray();

        /// <summary>
        /// Only bare &lt;tr&gt; tags are counted, not ones written with attributes.
        /// </summary>
        private static int RowCount(string table) => Regex.Matches(table, "<tr>").Count;

        [Fact]
        public void ExcelToHtml_WritesTemplateOfBothSheetsSplitAtPageBreak()
        {
            string dir = TestHelpers.NewFolder(), outDir = Path.Combine(dir, "out");
            string book = Save(Book(new XSSFWorkbook()), dir, "book.xlsx");

            Assert.Equal("", TestHelpers.Run("ExcelToHtml", book, outDir));

            string html = File.ReadAllText(Path.Combine(outDir, "template.html"));
            Assert.Contains("xmlns:ix=\"http://www.xbrl.org/2013/inlineXBRL\"", html);
            Assert.Contains("<div class='Section1'", html);
            Assert.Contains("<img src=\"data:image/png;base64,", html);
            Assert.Matches("<img [^>]*style=\"[^\"]*margin-top:20px", html);
            Assert.Contains("colspan=\"3\"", html);
            Assert.Contains("Item 1罐", html);
            Assert.Equal(new[] { 3, 2, 5 }, Tables(html).Select(RowCount));
            // htmlNew is created but stays empty.
            Assert.Empty(Directory.GetFiles(Path.Combine(outDir, "htmlNew")));
            // The xlsx package is unpacked under judge, so the picture shows up as a file at this
            // path.
            Assert.True(File.Exists(Path.Combine(outDir, "judge", "xl", "media", "image1.png")));
        }

        [Fact]
        public void ExcelToHtml_ConvertsXlsToXlsxFirst()
        {
            string dir = TestHelpers.NewFolder(), outDir = Path.Combine(dir, "out");
            string book = Save(Book(new HSSFWorkbook()), dir, "old.xls");

            Assert.Equal("", TestHelpers.Run("ExcelToHtml", book, outDir));

            // The .xls is converted to an .xlsx beside it under the same base name.
            using (var file = File.OpenRead(Path.Combine(dir, "old.xlsx")))
            {
                var xlsx = new XSSFWorkbook(file);
                Assert.Equal("Notes", xlsx.GetSheetAt(1).SheetName);
                Assert.Equal("A1:C1", xlsx.GetSheetAt(0).GetMergedRegion(0).FormatAsString());
                Assert.Equal(new[] { 2 }, xlsx.GetSheetAt(0).RowBreaks);
            }
            string html = File.ReadAllText(Path.Combine(outDir, "template.html"));
            Assert.Contains("Accounts heading", html);
            Assert.Contains("data:image/png;base64,", html);
            Assert.Equal(new[] { 3, 2, 5 }, Tables(html).Select(RowCount));
            Assert.True(File.Exists(Path.Combine(outDir, "judge", "xl", "media", "image1.png")));
        }

        [Theory]
        [InlineData("hidden sheet", "reject sheet hidden")]
        [InlineData("protected sheet", "doc protected")]
        [InlineData("vertical page break", "reject page break")]
        [InlineData("hidden row", "reject row hidden")]
        [InlineData("eleven pictures", "pic count exceeded")]
        [InlineData("gif picture", "pic type is not support")]
        public void ExcelToHtml_RejectsWorkbook(string fault, string message)
        {
            string dir = TestHelpers.NewFolder();
            IWorkbook wb = Book(new XSSFWorkbook());
            ISheet notes = wb.GetSheetAt(1);
            switch (fault)
            {
                case "hidden sheet": wb.SetSheetHidden(1, SheetState.Hidden); break;
                case "protected sheet": notes.ProtectSheet("secret"); break;
                case "vertical page break": notes.SetColumnBreak(1); break;
                case "hidden row": notes.GetRow(3).ZeroHeight = true; break;
                // Ten more pictures on Notes plus the one on Accounts make eleven.
                case "eleven pictures": for (int i = 0; i < 10; i++) AddPicture(notes, Png, PictureType.PNG); break;
                case "gif picture": AddPicture(notes, Gif, PictureType.GIF); break;
            }
            string book = Save(wb, dir, "book.xlsx");

            Assert.Equal(message, TestHelpers.Run("ExcelToHtml", book, Path.Combine(dir, "out")));
            // A rejected workbook leaves no template behind.
            Assert.False(File.Exists(Path.Combine(dir, "out", "template.html")));
        }

        [Fact]
        public void ExcelToHtml_EncryptedXlsAsksForPassword()
        {
            // An .xls whose workbook stream has a FilePass record after its first BOF, as Excel writes a password-protected file.
            string dir = TestHelpers.NewFolder();
            var plain = new MemoryStream();
            Book(new HSSFWorkbook()).Write(plain);
            byte[] stream;
            using (var reader = new POIFSFileSystem(new MemoryStream(plain.ToArray())).CreateDocumentInputStream("Workbook"))
            {
                var copy = new MemoryStream();
                reader.CopyTo(copy);
                stream = copy.ToArray();
            }
            // BIFF records start with a 2-byte type and a 2-byte length, so the first record, the
            // BOF, ends 4 bytes past the length read at offset 2.
            int bof = BitConverter.ToUInt16(stream, 2) + 4;
            byte[] filePass = new byte[] { 0x2F, 0, 54, 0, 1, 0, 1, 0, 1, 0 }.Concat(new byte[48]).ToArray();
            var encrypted = new POIFSFileSystem();
            // The workbook stream is rebuilt with the new record spliced in directly after the
            // BOF, then written as a new compound file.
            encrypted.CreateDocument(new MemoryStream(stream.Take(bof).Concat(filePass).Concat(stream.Skip(bof)).ToArray()), "Workbook");
            string book = Path.Combine(dir, "locked.xls");
            using (var file = File.Create(book))
            {
                encrypted.WriteFileSystem(file);
            }

            // The job answers the encrypted file with this message instead of converting it.
            Assert.Equal("Invalid password", TestHelpers.Run("ExcelToHtml", book, Path.Combine(dir, "out")));
        }
    }
}
