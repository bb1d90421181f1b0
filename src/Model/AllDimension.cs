/*
 * Holds one dimension entry: heading, an integer period type, axis and member names, element and
 * content ids, and a dimension flag, with no logic.
 */
namespace SpireDemo01.Model
{
    public class AllDimension
    {
        public string heading { get; set; }

        public int periodtype { get; set; }

        public string axis { get; set; }

        public string member { get; set; }

        public bool isdimension { get; set; }

        public string elementid { get; set; }

        public string ContentID { get; set; }
        public string axisMember { get; set; }
        public string originalAxisMember { get; set; }
    }
}
