namespace SpireDemo01.Model
{
    /// <summary>
    /// c and r default to 0, so a cell whose indexes were never set reads as row 0, column 0.
    /// </summary>
    public class LuckySheetCelData
    {
        /// <summary>
        /// 列标
        /// </summary>
        public int c { get; set; }
        /// <summary>
        /// 行标
        /// </summary>
        public int r { get; set; }
        /// <summary>
        /// 单元格具体信息 值 样式 属性
        /// </summary>
        public V v { get; set; }
    }
    /// <summary>
    /// 单元格具体信息 值 样式 属性
    /// </summary>
    public class V
    {
        /// <summary>
        /// 背景颜色
        /// </summary>
        public string bg { get; set; }
        public string fc { get; set; }
        /// <summary>
        /// 字体
        /// </summary>
        public string ff { get; set; }
        /// <summary>
        /// 值
        /// </summary>
        public string v { get; set; }
        /// <summary>
        /// 自动换行？2表示换行
        /// </summary>
        public int tb { get; set; }

        /// <summary>
        /// ht below starts at 1 when not set, unlike the other ints here, which start at 0.
        /// </summary>
        public string fs { get; set; }
        /// <summary>
        /// 行高
        /// </summary>
        public int ht { get; set; } = 1;

        /// <summary>
        /// 单元格内容
        /// </summary>
        public CT ct { get; set; }
        /// <summary>
        /// This stays null until assigned, so a cell carries a tag only when one is set.
        /// </summary>
        public OuterTag tag { get; set; }
    }
    /// <summary>
    /// 单元格内容
    /// </summary>
    public class CT
    {
        public string fa { get; set; }
        /// <summary>
        /// 值类型 "s","n"
        ///负数时括号显示还是-显示 n后边的s array
        /// </summary>
        public string t { get; set; }
        /// <summary>
        /// 单元格 值 
        /// </summary>
        public List<ChildV> s { get; set;}
    }
    /// <summary>
    /// 单元格 值 
    /// </summary>
    public class ChildV
    {
        public string v { get; set; }
    }

}
