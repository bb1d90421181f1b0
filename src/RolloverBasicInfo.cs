using System;

namespace SpireDemo01
{
    /// <summary>
    /// Plain data holder. filetype and scale carry the integer codes listed in their summaries, and
    /// year is kept as text. Nothing here rejects values outside those codes.
    /// </summary>
    public class RolloverBasicInfo
    {
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime lastModifyDate { get; set; }
        /// <summary>
        /// 文件类型，0：TSP,1:FRF,2:IRD
        /// </summary>
        public int filetype { get; set; }
        /// <summary>
        /// 报告截止日
        /// </summary>
        public string year { get; set; }
        /// <summary>
        /// 包名
        /// </summary>
        public string packageName { get; set; }
        /// <summary>
        /// 模板名
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 量纲（1:个，2:千，3:百万）
        /// </summary>
        public int scale { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public int rounding { get; set; }
        /// <summary>
        /// TSPid
        /// </summary>
        public string templateId { get; set; }

        /// <summary>
        /// 语言
        /// </summary>
        public string language { get; set; }
        /// <summary>
        /// IRDid
        /// </summary>
        public string irdnumber { get; set; }

        public string fsTaxonomyType { get; set; }

        public string isFsExcel { get; set; }
    }
}
