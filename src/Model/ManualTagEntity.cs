/*
 * Links a taxonomy element, named only by its TagIdentifier, to one cell located by sheetOrder,
 * row and col, with ukey and fkey strings kept alongside.
 */
namespace SpireDemo01.Model
{
    public class ManualTagEntity
    {
        public ManualTaxonomyEntity taxonomy { get; set; }
        public ManualCellEntity cell { get; set; }
        public string ukey { get; set; }
        public string fkey { get; set; }
    }

    public class ManualTaxonomyEntity
    {
        public string TagIdentifier { get; set; }
    }
    public class ManualCellEntity
    {
        public string itemId { get; set; }
        public int sheetOrder { get; set; }
        public int row { get; set; }
        public int col { get; set; }
    }

}
