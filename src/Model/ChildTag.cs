/*
 * Plain property bag for one taxonomy element's attributes, carried by OuterTag.Tag; Abstract and
 * Nillable are bool?, so a missing value stays null instead of reading as false.
 */
namespace SpireDemo01.Model
{
    public class ChildTag
    {
        public string TagIdentifier { get; set; }
        public bool? Abstract { get; set; }
        public string Name { get; set; }
        public bool? Nillable { get; set; }
        public string PeriodType { get; set; }
        public string Balance { get; set; }
        public string SubstitutionGroup { get; set; }
        public string Type { get; set; }
        public string Href { get; set; }
        public string LabelName { get; set; }
    }
}
