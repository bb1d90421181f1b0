// Stands in for Spire.Xls, which no registry serves: only the members SpireDemo01 calls, handing on to NPOI.
using System.Collections;
using NPOI.SS.UserModel;

namespace Spire.Xls.Collections
{
    public class WorksheetsCollection : IEnumerable
    {
        private readonly Workbook workbook;
        private readonly List<Worksheet> sheets = new List<Worksheet>();

        internal WorksheetsCollection(Workbook workbook)
        {
            this.workbook = workbook;
            for (int i = 0; i < workbook.Book.NumberOfSheets; i++)
            {
                sheets.Add(new Worksheet(workbook, workbook.Book.GetSheetAt(i)));
            }
        }

        public int Count => sheets.Count;

        public Worksheet this[int index] => sheets[index];

        public void RemoveAt(int index)
        {
            workbook.Book.RemoveSheetAt(index);
            sheets.RemoveAt(index);
        }

        public IEnumerator GetEnumerator() => sheets.GetEnumerator();
    }
}

namespace Spire.Xls
{
    public class HPageBreak
    {
        /// <summary>The number of sheet rows above the break.</summary>
        public int Row { get; internal set; }
    }

    public class HPageBreaksCollection : IEnumerable
    {
        private readonly List<HPageBreak> breaks;

        internal HPageBreaksCollection(ISheet sheet)
        {
            breaks = sheet.RowBreaks.Select(r => new HPageBreak { Row = r + 1 }).ToList();
        }

        public int Count => breaks.Count;

        public IEnumerator GetEnumerator() => breaks.GetEnumerator();
    }

    public class VPageBreaksCollection
    {
        private readonly ISheet sheet;

        internal VPageBreaksCollection(ISheet sheet) => this.sheet = sheet;

        public int Count => sheet.ColumnBreaks.Length;
    }

    public class PicturesCollection
    {
        private readonly Worksheet sheet;

        internal PicturesCollection(Worksheet sheet) => this.sheet = sheet;

        public int Count => sheet.GetPictures().Count;
    }

    public class HyperLinksCollection
    {
        private readonly ISheet sheet;

        internal HyperLinksCollection(ISheet sheet) => this.sheet = sheet;

        public int Count => sheet.GetHyperlinkList().Count;

        public void RemoveAt(int index)
        {
            IHyperlink link = sheet.GetHyperlinkList()[index];
            sheet.GetRow(link.FirstRow).GetCell(link.FirstColumn).RemoveHyperlink();
        }
    }

    public class BordersCollection
    {
        private readonly CellRange range;

        internal BordersCollection(CellRange range) => this.range = range;

        public CellBorder this[BordersLineType type] => new CellBorder(range, type);
    }

    public class CellBorder
    {
        private readonly CellRange range;
        private readonly BordersLineType type;

        internal CellBorder(CellRange range, BordersLineType type)
        {
            this.range = range;
            this.type = type;
        }

        public LineStyleType LineStyle
        {
            set => range.Restyle("border" + type + value, s => s.BorderBottom = BorderStyle.Thin);
        }
    }
}
