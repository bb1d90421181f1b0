namespace SpireDemo01.Model
{
    /// <summary>
    /// MergeCounts stays null until assigned, so check it before iterating.
    /// </summary>
    internal class Template
    {
        /// <summary>
        /// id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 合并单元格集合
        /// </summary>
        public List<CellMerge> MergeCounts { get; set; }
    }
}
