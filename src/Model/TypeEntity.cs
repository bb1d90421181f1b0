/*
 * Records a Type string per ContentID with an int Year.
 */
namespace SpireDemo01.Model
{
    public class TypeEntity
    {
        public string Type { get; set; }
        public string ContentID { get; set; }
        public int Year { get; set; }
    }
}
