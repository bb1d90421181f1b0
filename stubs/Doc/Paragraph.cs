// Stands in for Spire.Doc, which no package registry here serves: only the members SpireDemo01 calls, handing on to NPOI's XWPF.
using System.Collections;
using NPOI.OpenXmlFormats.Wordprocessing;
using NPOI.XWPF.UserModel;
using Spire.Doc.Collections;
using Spire.Doc.Fields;
using Spire.Doc.Fields.OMath;
using Shared = NPOI.OpenXmlFormats.Shared;

namespace Spire.Doc.Documents;

public enum DocumentObjectType { Paragraph, Table, TextRange, Picture, OleObject, Field, FieldMark, OfficeMath }

public enum UnderlineStyle { None }

public class Paragraph : DocumentObject
{
    internal Paragraph(XWPFParagraph p) : base(DocumentObjectType.Paragraph, p)
    {
        ChildObjects = new DocumentObjectCollection(Read(p, p.GetCTP().Items, p.GetCTP().ItemsElementName), p.GetCTP());
    }

    public DocumentObjectCollection ChildObjects { get; }

    /// <summary>
    /// A hyperlink reads as a field, a separator, the runs it shows and an end mark; a content control's content and
    /// a simple field's result read as if they stood in the paragraph.
    /// </summary>
    private static IEnumerable<DocumentObject> Read(XWPFParagraph p, ArrayList items, IList names)
    {
        // Items not matched below, such as bookmark marks, yield nothing here, while Spire.Doc
        // lists them as objects of their own, such as BookmarkStart.
        foreach (var item in items)
        {
            if (item is CT_R r)
                yield return In(Run(r, p));
            else if (item is Shared.CT_OMath or Shared.CT_OMathPara)
                yield return In(new OfficeMath(item));
            else if (item is CT_Hyperlink1 h)
            {
                var runs = h.GetRList().ToList();
                var url = p.Document.GetHyperlinkByID(h.id)?.URL ?? "#" + h.anchor;
                var field = new Field(h, url, string.Concat(runs.Select(x => new XWPFRun(x, (IRunBody)p).Text)));
                yield return In(field);
                yield return new DocumentObject(DocumentObjectType.FieldMark, null);
                foreach (var x in runs)
                    yield return Run(x, p);
                yield return field.End;
            }
            else if (item is CT_SdtRun { sdtContent: { } c })
            {
                foreach (var o in Read(p, c.Items, c.ItemsElementName))
                    yield return o;
            }
            else if (item is CT_SimpleField f)
            {
                foreach (var o in Read(p, f.Items, f.ItemsElementName))
                    yield return o;
            }
        }

        DocumentObject In(DocumentObject o)
        {
            o.In = (items, names);
            return o;
        }
    }

    private static DocumentObject Run(CT_R r, XWPFParagraph p)
    {
        if (r.GetObjectList().Count > 0)
            return new DocumentObject(DocumentObjectType.OleObject, r);
        return new XWPFRun(r, (IRunBody)p).GetEmbeddedPictures().Count > 0 ? new DocPicture(r) : new TextRange(r);
    }
}
