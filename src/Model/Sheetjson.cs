namespace SpireDemo01.Model
{
    /// <summary>
    /// startPos and endPos start at -1 to mean no position set, so 0 can be told apart from unset.
    /// The indexes and colstatus start at 0.
    /// </summary>
    public class Sheetjson
    {
        /// <summary>
        /// 小表格
        /// </summary>
        public int sheetindex { get; set; }
        /// <summary>
        /// 行
        /// </summary>
        public int rowindex { get; set; }
        /// <summary>
        /// 列
        /// </summary>
        public int columnindex { get; set; }
        /// <summary>
        /// 状态监控
        /// </summary>
        public int colstatus { get; set; }
        /// <summary>
        /// 标签标识
        /// </summary>
        public string elementid { get; set; }
        /// <summary>
        /// 单元格
        /// </summary>
        public string cellname { get; set; }
        /// <summary>
        /// 开始位置
        /// </summary>
        public int startPos { get; set; } = -1;
        /// <summary>
        /// 结束位置
        /// </summary>
        public int endPos { get; set; } = -1;

    }
}
