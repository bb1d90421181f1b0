/*
 * Wraps the list of LuckySheetData sheets in one data property.
 */
namespace SpireDemo01.Model
{
    internal class LuckySheetContainer
    {
        /// <summary>
        /// 表格集合
        /// </summary>
        public List<LuckySheetData> data { get; set; }
    }
}
