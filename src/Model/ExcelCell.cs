namespace SpireDemo01.Model
{
    internal class ExcelCell
    {
        /// <summary>
        /// 模板ID ID标识这条数据属于哪个模板的
        /// </summary>
        public int TemplateId { get; set; }

        /// <summary>
        /// 表格下标
        /// </summary>
        public int SheetIndex { get; set; }

        /// <summary>
        /// 行标 行下标
        ///  主要用于小数行控制 加行或者减行
        /// </summary>
        public int RowIndex { get; set; }
        /// <summary>
        /// Excel模板实际行下标
        /// aspose 插入行后 会改变 行下标值 
        /// 用于aspose 标签在插入的行上识别不出来的问题控制
        /// </summary>
        public int RowIndexActual { get; set; }

        /// <summary>
        /// 列标
        /// </summary>
        public int ColumnIndex { get; set; }

        /// <summary>
        /// 控件类型 1 设值 2加行 3减行 4减到最后的行 显示下边线
        /// </summary>
        public ControlType ControlType { get; set; }

        /// <summary>
        /// 数据类型 1字符 2数值
        /// </summary>
        public DataType DataType { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// 控制开关
        /// 防止 带公式控件 重复 带数值控件 等等
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 合并单元格 合并列数 14列 =》1   15列以上=》2
        /// </summary>
        public int MergeCount { get; set; }
    }
    /// <summary>
    /// Numbering starts at 1, so an unset ControlType holds 0, which matches no member.
    /// </summary>
    enum ControlType
    {
        /// <summary>
        /// 设置数值
        /// </summary>
        SetValue=1,
        /// <summary>
        /// 插入行
        /// </summary>
        InertRow,
        /// <summary>
        /// 删除行
        /// </summary>
        DeleteRow,
        /// <summary>
        /// 下边线
        /// </summary>
        BorderBottom,
    }
    /// <summary>
    /// Numbering starts at 1, so an unset DataType holds 0, which is neither String nor Number.
    /// </summary>
    enum DataType
    {
        String=1,
        Number,
    }
}
