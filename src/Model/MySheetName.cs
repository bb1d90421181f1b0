/*
 * Pairs a sheet's name with a numeric id and order.
 */
namespace SpireDemo01.Model
{
    public class MySheetName
    {
        public int id { get; set; }

        public string sheetname { get; set; }

        public int order { get; set; }
    }
}
