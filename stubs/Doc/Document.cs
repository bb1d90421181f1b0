// Stands in for Spire.Doc, which no package registry here serves: only the members SpireDemo01 calls, handing on to NPOI's XWPF.
using System.Collections;
using NPOI.OpenXmlFormats.Wordprocessing;
using NPOI.POIFS.FileSystem;
using NPOI.XWPF.UserModel;
using Spire.Doc.Documents;

namespace Spire.Doc;

public enum FileFormat { Auto, Doc, Docx, Docx2010, Html }

public enum ProtectionType { NoProtection, AllowOnlyReading }

public enum CssStyleSheetType { External }

public enum FieldType { FieldHyperlink }

public class HtmlExportOptions
{
    public CssStyleSheetType CssStyleSheetType { get; set; }
    public bool ImageEmbedded { get; set; }
}

public class Document
{
    private const string Unsupported = "The file format cannot be supported.";

    /// <summary>Reads a .docx (the only format read: no served package reads the binary .doc).</summary>
    public Document(string fileName, FileFormat fileFormat)
    {
        var bytes = File.ReadAllBytes(fileName);
        bool encrypted;
        try
        {
            // A password-encrypted .docx is an OLE2 file holding EncryptionInfo; XWPF refuses other OLE2 files (.doc).
            encrypted = POIFSFileSystem.HasPOIFSHeader(bytes)
                && new POIFSFileSystem(new MemoryStream(bytes)).Root.HasEntry("EncryptionInfo");
            X = encrypted ? null : new XWPFDocument(new MemoryStream(bytes));
        }
        catch (Exception)
        {
            throw new Exception(Unsupported);
        }
        if (encrypted)
            throw new Exception("The document is encrypted with a password.");
        // XWPF opens any Office package; a Word document's main part is wordprocessingml or ms-word.
        if (!X.GetPackagePart().ContentType.Contains("word"))
            throw new Exception(Unsupported);
        Read();
    }

    internal XWPFDocument X { get; }
    public FileFormat DetectedFormatType => FileFormat.Docx;
    public ProtectionType ProtectionType =>
        X.IsEnforcedReadonlyProtection() ? ProtectionType.AllowOnlyReading : ProtectionType.NoProtection;
    public IReadOnlyList<Section> Sections { get; private set; }
    public HtmlExportOptions HtmlExportOptions { get; } = new();

    /// <summary>Nothing to do: the HTML export names fonts but embeds none.</summary>
    public void SetCustomFontsFolders(params string[] paths)
    {
    }

    /// <summary>Accepts the tracked insertions and deletions in the paragraphs.</summary>
    public void AcceptChanges()
    {
        foreach (var p in Sections.SelectMany(s => Paragraphs(s.Body.ChildObjects)))
        {
            var ctp = ((XWPFParagraph)p.Xml).GetCTP();
            for (var i = ctp.Items.Count - 1; i >= 0; i--)
            {
                var kind = ctp.ItemsElementName[i];
                if (kind is not (ParagraphItemsChoiceType.ins or ParagraphItemsChoiceType.moveTo
                    or ParagraphItemsChoiceType.del or ParagraphItemsChoiceType.moveFrom))
                    continue;
                var runs = kind is ParagraphItemsChoiceType.ins or ParagraphItemsChoiceType.moveTo
                    ? ((CT_RunTrackChange)ctp.Items[i]).GetRList()
                    : [];
                ctp.Items.RemoveAt(i);
                ctp.ItemsElementName.RemoveAt(i);
                ctp.Items.InsertRange(i, runs);
                ctp.ItemsElementName.InsertRange(i, runs.Select(_ => ParagraphItemsChoiceType.r));
            }
        }
        Read();
    }

    public void SaveToFile(string fileName, FileFormat fileFormat)
    {
        switch (fileFormat)
        {
            case FileFormat.Html:
                new HtmlExport(this).Save(fileName);
                break;
            case FileFormat.Docx2010:
                using (var fs = File.Create(fileName))
                    X.Write(fs);
                break;
            default:
                throw new NotSupportedException(fileFormat + " is not written.");
        }
    }

    /// <summary>Splits the body into sections: a paragraph holding section properties ends its section.</summary>
    private void Read()
    {
        var sections = new List<List<IBodyElement>> { new() };
        foreach (var e in X.BodyElements)
        {
            sections[^1].Add(e);
            if (e is XWPFParagraph p && p.GetCTP().pPr?.sectPr != null)
                sections.Add(new());
        }
        if (sections.Count > 1 && sections[^1].Count == 0)
            sections.RemoveAt(sections.Count - 1);
        Sections = sections.Select(s => new Section(s)).ToList();
    }

    private static IEnumerable<Paragraph> Paragraphs(IEnumerable objects) =>
        objects.Cast<DocumentObject>().SelectMany(o => o is Table t
            ? t.Rows.SelectMany(r => r.Cells).SelectMany(c => Paragraphs(c.ChildObjects))
            : [(Paragraph)o]);
}
