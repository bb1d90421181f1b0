namespace SpireDemo01.Model
{
    public class EditTagAttributeEntity
    {
        /// <summary>
        /// 币种
        /// </summary>
        public string currency { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string scale { get; set; }
        /// <summary>
        /// 金额格式
        /// </summary>
        public string decimals { get; set; }
        /// <summary>
        /// contextRef使用
        /// 日期(Instant) or 时间段(duration)
        /// </summary>
        public string periodType { get; set; }
        /// <summary>
        /// 时间
        /// date 或者 时间段
        /// </summary>
        public string period { get; set; }
        /// <summary>
        /// true 收入items (符号＋)，false : 支出items (符号- ).
        /// </summary>
        public string reverse { get; set; }
        /// <summary>
        /// 步骤3和4步骤发send时间点存储的打标签id,
        /// 点保存是会根据步骤3和4页面数据 new draft data (从draft data中磨掉标签)
        /// 点发送时根据excel里的标签生成新的draft data
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 时间输出格式
        /// </summary>
        public string dateFormat { get; set; }

        public int sheetOrder { get; set;}
        public int row { get; set; }

        public int col { get; set; }
        public string tempUnitID { get; set; }
        public string tempContentID { get; set; }
        /// <summary>
        /// For "duration", only the text before the first '-' is parsed; other period types parse
        /// the whole period. Any failure, including a null period, falls back to the current year,
        /// so this getter never throws. Example: "2023/01/01-2023/12/31" as a duration gives 2023
        /// under a culture that accepts that date form.
        /// </summary>
        public int year
        {
            get
            {
                try
                {
                    if (periodType == "duration")
                    {
                        return Convert.ToDateTime(period.Split("-")[0]).Year;
                    }
                    else
                    {
                        return Convert.ToDateTime(period).Year;
                    }
                }
                catch (Exception)
                {

                    return DateTime.Now.Year;
                }
                    
            }
        }

        public string ukey { get; set; }
        public string tagKey { get; set; }
    }
}
