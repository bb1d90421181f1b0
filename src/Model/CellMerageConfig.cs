namespace SpireDemo01.Model
{
    /// <summary>
    /// Merge count for one sheet index, used in Constant's template table.
    /// </summary>
    internal class CellMerge
    {
        public int SheetIndex { get; set; }
        public int MergeCount { get; set; }
    }
}
