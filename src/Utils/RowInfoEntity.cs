/*
 * A sheet index and row index pair.
 */
namespace SpireDemo01.Utils
{
    public class RowInfoEntity
    {
        public int SheetIndex { get; set; }
        public int RowIndex { get; set; }
    }
}
