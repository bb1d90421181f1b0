// Stands in for Spire.Xls, which no registry serves: only the members SpireDemo01 calls, handing on to NPOI.
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Spire.Xls.Collections;

namespace Spire.Xls
{
    public enum ExcelVersion { Version97to2003, Version2007, Version2016 }
    public enum BordersLineType { EdgeBottom }
    public enum LineStyleType { Thin }
    public enum WorksheetVisibility { Visible, Hidden }
    public enum HorizontalAlignType { Left, Center, Right }

    public partial class Workbook : IDisposable
    {
        internal IWorkbook Book;
        private string fileName;
        private readonly Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();

        public WorksheetsCollection Worksheets { get; private set; }

        public void LoadFromFile(string fileName)
        {
            try
            {
                using (var stream = File.OpenRead(fileName))
                {
                    Book = WorkbookFactory.Create(stream);
                }
            }
            catch (NPOI.EncryptedDocumentException)
            {
                throw new Exception("Invalid password.");
            }
            catch (NPOI.POIFS.FileSystem.OfficeXmlFileException)
            {
                throw new Exception("Invalid password.");
            }
            catch (NotImplementedException)
            {
                // NPOI 2.7.2 cannot decrypt any .xls: it throws this when it meets the workbook's FilePass record.
                throw new Exception("Invalid password.");
            }
            this.fileName = fileName;
            styles.Clear();
            Worksheets = new WorksheetsCollection(this);
        }

        /// <summary>The version only names what the caller expects; the format is read from the file.</summary>
        public void LoadFromFile(string fileName, ExcelVersion version) => LoadFromFile(fileName);

        public void LoadFromFile(string fileName, string separator) => LoadFromFile(fileName);

        public void Save() => Write(Book, fileName);

        public void CalculateAllValue() => Book.GetCreationHelper().CreateFormulaEvaluator().EvaluateAll();

        public void Dispose() => Book?.Close();

        internal static void Write(IWorkbook book, string path)
        {
            var memory = new MemoryStream();
            book.Write(memory, true);
            File.WriteAllBytes(path, memory.ToArray());
        }

        /// <summary>Gives the cell a copy of its style with one change, shared by the cells that make the same change.</summary>
        internal void Restyle(ICell cell, string change, Action<ICellStyle> apply)
        {
            string key = cell.CellStyle.Index + "|" + change;
            if (!styles.TryGetValue(key, out ICellStyle style))
            {
                style = Book.CreateCellStyle();
                style.CloneStyleFrom(cell.CellStyle);
                apply(style);
                styles[key] = style;
            }
            cell.CellStyle = style;
        }

        /// <summary>A new font of the book, as the given one but for its colour.</summary>
        internal static IFont CopyFont(IWorkbook book, IFont font)
        {
            IFont copy = book.CreateFont();
            copy.FontName = font.FontName;
            copy.FontHeight = font.FontHeight;
            copy.IsBold = font.IsBold;
            copy.IsItalic = font.IsItalic;
            copy.IsStrikeout = font.IsStrikeout;
            copy.Underline = font.Underline;
            copy.TypeOffset = font.TypeOffset;
            return copy;
        }

        internal IFont CopyFont(IFont font, System.Drawing.Color color)
        {
            IFont copy = CopyFont(Book, font);
            if (copy is XSSFFont xssfFont)
            {
                xssfFont.SetColor(new XSSFColor(new byte[] { color.R, color.G, color.B }));
            }
            else
            {
                copy.Color = ColorIndex(color);
            }
            return copy;
        }

        internal short ColorIndex(System.Drawing.Color color)
        {
            return ((HSSFWorkbook)Book).GetCustomPalette().FindSimilarColor(color.R, color.G, color.B).Indexed;
        }
    }
}
