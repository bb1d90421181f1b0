/*
 * Records a period type per ContentID, with an int Year and a periodInfo string.
 */
namespace SpireDemo01.Model
{
    public class PeriodTypeEntity
    {
        public string PeriodType { get; set; }
        public string ContentID { get; set; }
        public int Year { get; set; }
        public string periodInfo { get; set; }
    }
}
