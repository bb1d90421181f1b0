// Stands in for Spire.Doc, which no package registry here serves: only the members SpireDemo01 calls, handing on to NPOI's XWPF.
using System.Collections;
using System.Reflection;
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
    /// <summary>
    /// The XML items (with their element names) a paragraph's object stands in: the paragraph's, or a content control's
    /// or simple field's in it.
    /// </summary>
    internal (IList Items, IList Names) In { get; set; }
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

    // NPOI reads a content control's paragraphs and tables but keeps them private.
    private static readonly FieldInfo SdtElements =
        typeof(XWPFSDTContent).GetField("bodyElements", BindingFlags.Instance | BindingFlags.NonPublic);

    /// <summary>The paragraphs and tables of a body or a cell; a content control's read as if they stood in its place.</summary>
    internal static DocumentObjectCollection Read(IEnumerable<IBodyElement> elements) => new(Objects(elements));

    /// <summary>
    /// Spire.Doc gives a content control as one StructureDocumentTag object, but here the control
    /// yields no object of its own.
    /// </summary>
    private static IEnumerable<DocumentObject> Objects(IEnumerable<IBodyElement> elements) =>
        elements.SelectMany<IBodyElement, DocumentObject>(e => e switch
        {
            XWPFParagraph p => [new Paragraph(p)],
            XWPFTable t => [new Table(t)],
            XWPFSDT s => Objects(((IEnumerable)SdtElements.GetValue(s.Content)).OfType<IBodyElement>()),
            _ => []
        });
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
