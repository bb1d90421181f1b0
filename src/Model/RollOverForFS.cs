/*
 * Holds one value keyed by an element id and an axis member.
 */
namespace SpireDemo01.Model
{
    public class RollOverForFS
    {
        public string axisMember { get; set; }
        public string elementid { get; set; }
        public string value { get; set; }
    }
}
