/*
 * Carries one tagged cell value with its sheet, row and column indexes, taxonomy element, axis and
 * member, and period, scale and currency attributes, all as plain settable properties.
 */
namespace SpireDemo01.Model
{
    public class AllTaxonomyValueDto
    {
        public string key { get; set; }
        public int sheetindex { get; set; }
        public int rowindex { get; set; }
        public int columnindex { get; set; }
        public string elementid { get; set; }
        public string cellvalue { get; set; }
        public string axis { get; set; }
        public string member { get; set; }
        public string heading { get; set; }
        public bool isdimension { get; set; }
        /// <summary>
        /// The period type is held twice, as the int newPeriodType and the string periodtype, and
        /// nothing here keeps them in step.
        /// </summary>
        public int newPeriodType { get; set; }
        public string periodtype { get; set; }
        public string scale { get; set; }
        public string decimals { get; set; }
        public string axisMemberInfo { get; set; }
        public string currency { get; set; }
        public string type { get; set; }
        public string pType { get; set; }
        public string durationYear { get; set; }
        public string durationMonth { get; set; }
        public string durationDay { get; set; }
        /// <summary>
        /// setZero starts false, like every bool property here, until a caller sets it.
        /// </summary>
        public bool setZero { get; set; }
        public string ukey { get; set; }
        public string fkey { get; set; }
        public string tagType { get; set; }
        public string nestedType { get; set; }
        public string originalAxisMember { get; set; }
    }
}
