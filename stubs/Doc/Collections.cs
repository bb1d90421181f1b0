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
        var k = o.In.Items?.IndexOf(o.Xml) ?? -1;
        if (paragraph != null && k < 0)
            throw new NotSupportedException("Only whole runs, fields and equations are removed from a paragraph.");
        var count = o is Field f ? items.IndexOf(f.End) - index + 1 : 1;
        items.GetRange(index, count).ForEach(r => r.Owner = null);
        items.RemoveRange(index, count);
        if (k < 0)
            return;
        o.In.Items.RemoveAt(k);
        o.In.Names.RemoveAt(k);
    }

    public void Insert(int index, DocumentObject o)
    {
        if (paragraph != null && o.Xml is not CT_R)
            throw new NotSupportedException("Only text ranges and pictures are inserted into a paragraph.");
        items.Insert(index, o);
        o.Owner = this;
        if (paragraph == null)
            return;
        // The run goes before the XML of the next object that stands in the paragraph or a content control or simple
        // field in it, among that object's items (each has its own enum of element names, all naming a run "r").
        var next = items.Skip(index + 1).FirstOrDefault(n => n.In.Items?.Contains(n.Xml) == true);
        o.In = next?.In ?? (paragraph.Items, paragraph.ItemsElementName);
        var k = next == null ? o.In.Items.Count : o.In.Items.IndexOf(next.Xml);
        o.In.Items.Insert(k, o.Xml);
        o.In.Names.Insert(k, Enum.Parse(o.In.Names.GetType().GenericTypeArguments[0], "r"));
    }
}
