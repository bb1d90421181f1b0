// Stands in for Spire.Doc, which no package registry here serves: only the members SpireDemo01 calls, handing on to NPOI's XWPF.
using System.Collections;
using NPOI.OpenXmlFormats.Wordprocessing;
using Spire.Doc.Fields;

namespace Spire.Doc.Collections;

/// <summary>The objects of a body, a cell or a paragraph; a paragraph's edits are made in its XML too.</summary>
public class DocumentObjectCollection : IEnumerable
{
    private readonly List<DocumentObject> items;
    private readonly CT_P paragraph;

    internal DocumentObjectCollection(IEnumerable<DocumentObject> objects, CT_P paragraph = null)
    {
        items = objects.ToList();
        items.ForEach(o => o.Owner = this);
        this.paragraph = paragraph;
    }

    public int Count => items.Count;
    public DocumentObject this[int index] => items[index];
    public IEnumerator GetEnumerator() => items.GetEnumerator();

    internal DocumentObject After(DocumentObject o)
    {
        var i = items.IndexOf(o) + 1;
        return i < items.Count ? items[i] : null;
    }

    /// <summary>Removes an object; a field goes with its separator, result and end mark.</summary>
    public void RemoveAt(int index)
    {
        var o = items[index];
        var k = paragraph?.Items.IndexOf(o.Xml) ?? -1;
        if (paragraph != null && k < 0)
            throw new NotSupportedException("Only whole runs, fields and equations are removed from a paragraph.");
        var count = o is Field f ? items.IndexOf(f.End) - index + 1 : 1;
        items.GetRange(index, count).ForEach(r => r.Owner = null);
        items.RemoveRange(index, count);
        if (k < 0)
            return;
        paragraph.Items.RemoveAt(k);
        paragraph.ItemsElementName.RemoveAt(k);
    }

    public void Insert(int index, DocumentObject o)
    {
        if (paragraph != null && o.Xml is not CT_R)
            throw new NotSupportedException("Only text ranges and pictures are inserted into a paragraph.");
        items.Insert(index, o);
        o.Owner = this;
        if (paragraph == null)
            return;
        // The run goes before the XML of the next object that stands directly in the paragraph.
        var k = items.Skip(index + 1).Select(n => paragraph.Items.IndexOf(n.Xml))
            .FirstOrDefault(i => i >= 0, paragraph.Items.Count);
        paragraph.Items.Insert(k, o.Xml);
        paragraph.ItemsElementName.Insert(k, ParagraphItemsChoiceType.r);
    }
}
