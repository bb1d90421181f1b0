/*
 * Models a loaded taxonomy: calculation and definition relationships share the CalculationEntity
 * shape, while Tags lists element attributes as TagEntity. TaxonomyPackageEntity separately pairs
 * an identifier with a schema location.
 */
namespace SpireDemo01.Model
{
    public class TaxonomyEntity
    {
        public List<CalculationEntity> Calculation { get; set; }
        public List<CalculationEntity> Definition { get; set; }
        public List<TagEntity> Tags { get; set; }
    }
    public class TaxonomyPackageEntity
    {
        public string Identifier { get; set; }
        public string SchemaLocation { get; set; }
    }
    public class CalculationEntity
    {
        /// <summary>
        /// Unlike the other classes in this namespace, these members are public fields, not
        /// properties.
        /// </summary>
        public string Definition;
        public string Prefix;
        public string TagIdentifier;
        public string BusinessIdentifier;
        public string Label;
        public int? Depth;
        public string PreferredLabel;
        public int? Order;
        public string ParentId;
        public string Id;
        public string Parent;
        public string Name;//标志位 From/To
    }

    public class TagEntity
    {
        public string TagIdentifier { get; set; }
        public bool? Abstract { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Nillable is a plain bool here, whereas ChildTag.Nillable is bool?, so an absent value
        /// reads as false.
        /// </summary>
        public bool Nillable { get; set; }
        public string PeriodType { get; set; }
        public string Balance { get; set; }
        public string SubstitutionGroup { get; set; }
        public string Type { get; set; }
        public string Enumerations { get; set; }
        public string LabelName { get; set; }
        public string Prefix { get; set; }
    }

}
