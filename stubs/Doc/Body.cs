// Stands in for Spire.Doc, which no package registry here serves: only the members SpireDemo01 calls, handing on to NPOI's XWPF.
using NPOI.XWPF.UserModel;
using Spire.Doc.Collections;
using Spire.Doc.Documents;

namespace Spire.Doc;

public class DocumentObject
{
    internal DocumentObject(DocumentObjectType type, object xml)
    {
        DocumentObjectType = type;
        Xml = xml;
    }

    /// <summary>The XWPF paragraph or table, or the run, hyperlink or equation in a paragraph, that this object is.</summary>
    internal object Xml { get; }
    internal DocumentObjectCollection Owner { get; set; }
    public DocumentObjectType DocumentObjectType { get; }
    public DocumentObject NextSibling => Owner?.After(this);
}

public class Section
{
    internal Section(IEnumerable<IBodyElement> elements)
    {
        Body = new Body(elements);
        Paragraphs = Body.ChildObjects.OfType<Paragraph>().ToList();
    }

    public Body Body { get; }
    public IReadOnlyList<Paragraph> Paragraphs { get; }
}

public class Body
{
    internal Body(IEnumerable<IBodyElement> elements)
    {
        ChildObjects = Read(elements);
    }

    public DocumentObjectCollection ChildObjects { get; }

    /// <summary>The paragraphs and tables of a body or a cell (content controls are left out).</summary>
    internal static DocumentObjectCollection Read(IEnumerable<IBodyElement> elements) =>
        new(elements.Select(e => e switch
        {
            XWPFParagraph p => new Paragraph(p),
            XWPFTable t => new Table(t),
            _ => (DocumentObject)null
        }).Where(o => o != null));
}

public class Table : DocumentObject
{
    internal Table(XWPFTable table) : base(DocumentObjectType.Table, table)
    {
        Rows = table.Rows.Select(r => new TableRow(r)).ToList();
    }

    public IReadOnlyList<TableRow> Rows { get; }
}

public class TableRow
{
    internal TableRow(XWPFTableRow row)
    {
        Cells = row.GetTableCells().Select(c => new TableCell(c)).ToList();
    }

    public IReadOnlyList<TableCell> Cells { get; }
}

public class TableCell
{
    internal TableCell(XWPFTableCell cell)
    {
        Cell = cell;
        ChildObjects = Body.Read(cell.BodyElements);
    }

    internal XWPFTableCell Cell { get; }
    public DocumentObjectCollection ChildObjects { get; }
}
