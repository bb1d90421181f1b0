/*
 * Describes one taxonomy entry: its identifiers, labels, a parent link through Parent and
 * ParentId, and a nested ChildTag holding the element's own attributes. Order is nullable, so an
 * entry without an order stays null.
 */
namespace SpireDemo01.Model
{
    public class OuterTag
    {
        public string BusinessIdentifier { get; set; }
        public string Definition { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// Labels标识
        /// </summary>
        public string Label { get; set; }
        public string LabelShort { get; set; }
        public string Name { get; set; }
        public int? Order { get; set; }
        public string Parent { get; set; }
        public string ParentId { get; set; }
        /// <summary>
        /// Labels描述
        /// </summary>
        public string PreferredLabel { get; set; }
        public string Prefix { get; set; }
        /// <summary>
        /// 标签详细
        /// </summary>
        public ChildTag Tag { get; set; }
        /// <summary>
        /// Elements标识
        /// </summary>
        public string TagIdentifier { get; set; }
        /// <summary>
        /// conceptName and conceptNameShort form a second long and short naming pair beside Label
        /// and LabelShort.
        /// </summary>
        public string conceptName { get; set; }
        public string conceptNameShort { get; set; }
        public string heading { get; set; }

    }


}
