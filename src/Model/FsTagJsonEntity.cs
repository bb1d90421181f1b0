/*
 * Describes one tagged item as flat string fields plus a list of AxisAndMemberInfo entries, each
 * pairing an axisId with a memberId and its own heading.
 */
namespace SpireDemo01.Model
{
    public class FsTagJsonEntity
    {
        public string id { get; set; }
        public string currency { get; set; }
        public string periodType { get; set; }
        public string period { get; set; }
        public string taxonomyType { get; set; }
        public string elementID { get; set; }
        public string unitID { get; set; }
        public string contentID { get; set; }
        /// <summary>
        /// year is a plain string here, unlike the int year that EditTagAttributeEntity derives
        /// from its period.
        /// </summary>
        public string year { get; set; }
        public string heading { get; set; }
        public string context { get; set; }
        public List<AxisAndMemberInfo> axisAndMembers { get; set; }
    }
    public class AxisAndMemberInfo
    {
        public string axisId { get; set; }
        public string memberId { get; set; }
        public string heading { get; set; }
    }
}
