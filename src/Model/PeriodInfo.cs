/*
 * Ties a periodType and period string to a contentID and axisMember.
 */
namespace SpireDemo01.Model
{
    public class PeriodInfo
    {
        public string periodType { get; set; }
        public string period { get; set; }
        public string contentID { get; set; }
        public string axisMember { get; set; }
    }
}
