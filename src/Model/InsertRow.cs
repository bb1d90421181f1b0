namespace SpireDemo01.Model
{
    /// <summary>
    /// position is free text and nothing limits it to up or down. groupID takes any int, not only
    /// 1, 5 or 10.
    /// </summary>
    public class InsertRow
    {
        public int sheetIndex { get; set; }
        /// <summary>
        /// 行下标
        /// </summary>
        public int rowIndex { get; set; }
        /// <summary>
        /// 负列下标
        /// </summary>
        public int minusColumnIndex { get; set; }
        /// <summary>
        /// 是往上还是往下加行 up or down
        /// </summary>
        public string position { get; set; }
        /// <summary>
        /// 1 instant or duration
        /// 5 type
        /// 10 numeric
        /// 
        /// </summary>
        public int groupID { get; set; }
        public string key { get; set; }
        public string value { get; set; }
        /// <summary>
        /// This stays null until assigned, so create it before adding items.
        /// </summary>
        public List<SubItem> valueList { get; set; }
        public string cfValue { get; set; }
        /// <summary>
        /// 是否计算过 Revenue、GrossProfit、ProfitLossForTheYear
        /// </summary>
        public bool isPlus { get; set; } = false;
        /// <summary>
        /// 后边是否有(Plus and Minus: the plus one/ Plus and Minus: the minus one/ Plus and Minus: the minus one and the last total payable/Total Loss: -)
        /// 有(-)
        /// </summary>
        public int useSiged { get; set; } =0;
    }
    public class SubItem
    {
        public int tagColumnIndex { get; set; }
        public string value { get; set; }
        public OuterTag tag { get; set; }
        public bool hasTag { get; set; } = false;
        /// <summary>
        /// -1 means no position is set, so 0 can be told apart from unset. The same holds for
        /// endPos.
        /// </summary>
        public int startPos { get; set; } = -1;
        public int endPos { get; set; } = -1;
    }
}
