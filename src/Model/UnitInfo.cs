/*
 * Pairs a currency and a unitID within a given taxonomyType.
 */
namespace SpireDemo01.Model
{
    public class UnitInfo
    {
        public string currency { get; set; }
        public string unitID { get; set; }

        public string taxonomyType { get; set; }
    }
}
