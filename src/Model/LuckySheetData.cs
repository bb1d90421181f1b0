namespace SpireDemo01.Model
{
    /// <summary>
    /// Index and Order are strings, not numbers, so parse them before numeric use. Celldata stays
    /// null until assigned.
    /// </summary>
    internal class LuckySheetData
    {
        /// <summary>
        /// 表格名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 当前第几个表格 下标
        /// </summary>
        public string Index { get; set; }
        /// <summary>
        /// 控制表格是否显示 1显示 0隐藏
        ///常用设置 Notes 隐藏
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 列顺序1,2,3,4,5,6,7,8,9,10,11
        /// </summary>
        public string Order { get; set; }
        /// <summary>
        /// 单元格集合
        /// </summary>
        public List<LuckySheetCelData> Celldata { get; set; }
    }
}
