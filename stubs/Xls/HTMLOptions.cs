// Stands in for Spire.Xls, which no registry serves: only the members SpireDemo01 calls.
namespace Spire.Xls.Core.Spreadsheet
{
    /// <summary>How Worksheet.SaveToHtml writes a sheet.</summary>
    public class HTMLOptions
    {
        public enum StyleDefineType { Inline, Link }

        /// <summary>Pictures are written into the HTML as data URIs.</summary>
        public bool ImageEmbedded { get; set; }

        public StyleDefineType StyleDefine { get; set; }
    }
}
