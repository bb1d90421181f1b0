// Stands in for Spire.Doc, which no package registry here serves: only the members SpireDemo01 calls, handing on to NPOI's XWPF.
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using NPOI.OpenXmlFormats.Wordprocessing;
using NPOI.XWPF.UserModel;
using Spire.Doc.Collections;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using static System.FormattableString;

namespace Spire.Doc;

/// <summary>
/// Writes a document as HTML: a div.SectionN per section holding its paragraphs (headings as h1-h6), tables and
/// pictures, with direct formatting inline and the document's styles in an external .css beside the HTML.
/// </summary>
internal class HtmlExport
{
    private readonly Document doc;
    private readonly XWPFStyles styles;
    private readonly StringBuilder html = new();

    internal HtmlExport(Document doc)
    {
        this.doc = doc;
        styles = doc.X.GetStyles();
    }

    internal void Save(string fileName)
    {
        if (!doc.HtmlExportOptions.ImageEmbedded)
            throw new NotSupportedException("Pictures are only exported embedded.");
        var css = Path.ChangeExtension(fileName, null) + "_styles.css";
        var rules = (styles?.listOfStyles ?? []).Select(s => (s.StyleId, Css: Css(s.GetCTStyle().rPr, s.GetCTStyle().pPr?.jc)));
        File.WriteAllLines(css, rules.Where(r => r.Css != null).Select(r => $"[class=\"{r.StyleId}\"] {{ {r.Css} }}"));
        html.Append("<html>\n<head>\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />\n");
        html.Append($"<link href=\"{Path.GetFileName(css)}\" type=\"text/css\" rel=\"stylesheet\" />\n</head>\n<body>\n");
        for (var i = 0; i < doc.Sections.Count; i++)
        {
            html.Append($"<div class=\"Section{i}\">\n");
            Write(doc.Sections[i].Body.ChildObjects);
            html.Append("</div>\n");
        }
        html.Append("</body>\n</html>\n");
        File.WriteAllText(fileName, html.ToString());
    }

    private void Write(DocumentObjectCollection objects)
    {
        foreach (DocumentObject o in objects)
        {
            if (o is Table t)
                Write(t);
            else
                Write((Paragraph)o);
        }
    }

    private void Write(Paragraph p)
    {
        var xp = (XWPFParagraph)p.Xml;
        var name = styles?.GetStyle(xp.StyleID)?.Name ?? xp.StyleID ?? "";
        var heading = Regex.Match(name, @"^heading\s*([1-6])$", RegexOptions.IgnoreCase);
        var tag = heading.Success ? "h" + heading.Groups[1].Value : "p";
        // Every paragraph has a class: FSTagging drops a p with neither text nor attributes, and a picture with it.
        html.Append($"<{tag}{Attr("class", xp.StyleID ?? "Normal")}{Attr("style", Css(null, xp.GetCTP().pPr?.jc))}>");
        var start = html.Length;
        DocumentObject end = null;
        foreach (DocumentObject o in p.ChildObjects)
        {
            if (o is Field f)
            {
                html.Append($"<a{Attr("href", f.Url)}>");
                end = f.End;
            }
            else if (o == end)
                html.Append("</a>");
            else if (o.Xml is CT_R r)
                Write(new XWPFRun(r, (IRunBody)xp));
        }
        if (html.Length == start)
            html.Append("&nbsp;");
        html.Append($"</{tag}>\n");
    }

    private void Write(XWPFRun run)
    {
        if (run.Text.Length > 0)
        {
            var text = WebUtility.HtmlEncode(run.Text).Replace("\t", "&#8195;").Replace("\n", "<br />"); // an em space: XML knows no &emsp;
            html.Append($"<span{Attr("style", Css(run.GetCTR().rPr))}>{text}</span>");
        }
        foreach (var pic in run.GetEmbeddedPictures())
        {
            var data = pic.GetPictureData();
            html.Append(Invariant($"<img src=\"data:{data.GetPackagePart().ContentType};base64,"));
            html.Append(Invariant($"{Convert.ToBase64String(data.Data)}\" width=\"{pic.Width / 9525}\" height=\"{pic.Height / 9525}\" alt=\"\" />"));
        }
    }

    private void Write(Table t)
    {
        var x = (XWPFTable)t.Xml;
        var borders = x.GetCTTbl().tblPr?.tblBorders ?? styles?.GetStyle(x.StyleID)?.GetCTStyle().tblPr?.tblBorders;
        var lined = Lined(borders?.insideH) || Lined(borders?.top) ? " style=\"border:1px solid #000\"" : "";
        html.Append("<table style=\"border-collapse:collapse\">\n");
        // Each row's cells with their first grid columns; a cell continuing a vertical merge is left out, the cell
        // above spanning its row.
        var rows = t.Rows.Select((r, i) => r.Cells
            .Select((c, j) => (Cell: c, Col: Before(x.Rows[i]) + r.Cells.Take(j).Sum(Span))).ToList()).ToList();
        for (var i = 0; i < rows.Count; i++)
        {
            html.Append("<tr>");
            foreach (var (cell, col) in rows[i].Where(c => !Continues(c.Cell)))
            {
                var below = rows.Skip(i + 1).TakeWhile(r => r.Any(c => c.Col == col && Continues(c.Cell))).Count();
                var rowspan = below > 0 ? (below + 1).ToString() : null;
                html.Append($"<td{Attr("colspan", cell.Cell.GetCTTc().tcPr?.gridSpan?.val)}{Attr("rowspan", rowspan)}{lined}>");
                Write(cell.ChildObjects);
                html.Append("</td>");
            }
            html.Append("</tr>\n");
        }
        html.Append("</table>\n");
    }

    private static bool Continues(TableCell c) => c.Cell.GetCTTc().tcPr?.vMerge is { } v && v.val != ST_Merge.restart;

    /// <summary>The grid columns a cell spans, and those a row skips before its first cell.</summary>
    private static int Span(TableCell c) => int.Parse(c.Cell.GetCTTc().tcPr?.gridSpan?.val ?? "1");

    private static int Before(XWPFTableRow r) => int.Parse(r.GetCTRow().trPr?.GetGridBeforeList().FirstOrDefault()?.val ?? "0");

    private static bool Lined(CT_Border b) => b != null && b.val != ST_Border.none && b.val != ST_Border.nil;

    private static string Attr(string name, string value) =>
        value == null ? "" : $" {name}=\"{WebUtility.HtmlEncode(value)}\"";

    /// <summary>The CSS for run properties and a paragraph alignment, or null when there is none.</summary>
    private static string Css(CT_RPr r, CT_Jc jc = null)
    {
        var css = new List<string>();
        if ((r?.rFonts?.ascii ?? r?.rFonts?.eastAsia) is { } font)
            css.Add($"font-family:'{font}'");
        if (r?.sz != null)
            css.Add(Invariant($"font-size:{r.sz.val / 2.0}pt"));
        if (r?.b != null)
            css.Add("font-weight:" + (r.b.val ? "bold" : "normal"));
        if (r?.i != null)
            css.Add("font-style:" + (r.i.val ? "italic" : "normal"));
        if (r?.u != null)
            css.Add("text-decoration:" + (r.u.val == ST_Underline.none ? "none" : "underline"));
        if (r?.color?.val is { } color && color != "auto")
            css.Add("color:#" + color);
        if (jc?.val is ST_Jc.center or ST_Jc.right or ST_Jc.both)
            css.Add("text-align:" + (jc.val == ST_Jc.both ? "justify" : jc.val.ToString()));
        return css.Count == 0 ? null : string.Join(";", css);
    }
}
