/*
 * Required attributes of one taxonomy element, all held as strings, including currency, period
 * type and axis-member info.
 */
namespace SpireDemo01.Model
{
    public class MandatoryInfo
    {
        public string elementid { get; set; }
        public string currency { get; set; }
        public string periodtype { get; set; }
        public string type { get; set; }
        public string pType { get; set; }
        public string axisMemberInfo { get; set; }
    }
}
