/*
 * Pairs a sheet name with its merge information as text.
 */
namespace SpireDemo01.Model
{
    internal class sheetMergeInfo
    {
        public string sheetName { get; set; }
        public string mergeInfo { get; set; }
    }
}
