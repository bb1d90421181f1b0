/*
 * Maps one ContentID to the period string it stands for.
 */
namespace SpireDemo01.Model
{
    public class TaggingPeriodEntity
    {
        public string ContentID { get; set; }
        public string period { get; set; }
    }
}
