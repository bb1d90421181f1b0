/*
 * Couples a data ID with an HtmlAgilityPack HtmlNode and one attribute value.
 */
using HtmlAgilityPack;

namespace SpireDemo01.Model
{
    public class TagDataInfo
    {
        public string dataID { get; set; }
        public HtmlNode hNode { get; set; }
        public string attributeValue { get; set; }
    }
}
