// Stands in for Spire.Doc, which no package registry here serves: only the members SpireDemo01 calls, handing on to NPOI's XWPF.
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
        ChildObjects = new DocumentObjectCollection(Read(p), p.GetCTP());
    }

    public DocumentObjectCollection ChildObjects { get; }

    /// <summary>A hyperlink reads as a field, a separator, the runs it shows and an end mark.</summary>
    private static IEnumerable<DocumentObject> Read(XWPFParagraph p)
    {
        foreach (var item in p.GetCTP().Items)
        {
            if (item is CT_R r)
                yield return Run(r, p);
            else if (item is Shared.CT_OMath or Shared.CT_OMathPara)
                yield return new OfficeMath(item);
            else if (item is CT_Hyperlink1 h)
            {
                var runs = h.GetRList().ToList();
                var url = p.Document.GetHyperlinkByID(h.id)?.URL ?? "#" + h.anchor;
                var field = new Field(h, url, string.Concat(runs.Select(x => new XWPFRun(x, (IRunBody)p).Text)));
                yield return field;
                yield return new DocumentObject(DocumentObjectType.FieldMark, null);
                foreach (var x in runs)
                    yield return Run(x, p);
                yield return field.End;
            }
        }
    }

    private static DocumentObject Run(CT_R r, XWPFParagraph p)
    {
        if (r.GetObjectList().Count > 0)
            return new DocumentObject(DocumentObjectType.OleObject, r);
        return new XWPFRun(r, (IRunBody)p).GetEmbeddedPictures().Count > 0 ? new DocPicture(r) : new TextRange(r);
    }
}
