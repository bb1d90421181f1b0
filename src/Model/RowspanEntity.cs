namespace SpireDemo01.Model
{
    /// <summary>
    /// Nothing here checks that StartRow is not after EndRow, and both default to 0.
    /// </summary>
    public class RowspanEntity
    {
        /// <summary>
        /// 开始行号
        /// </summary>
        public int StartRow { get; set; }
        /// <summary>
        /// 结束行号
        /// </summary>
        public int EndRow { get; set; }
    }
}
