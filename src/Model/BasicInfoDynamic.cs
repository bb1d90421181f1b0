/*
 * One dynamic answer keyed by taxonomy id, with its data type, visibility, lock flag and string
 * answer.
 */
namespace SpireDemo01.Model
{
    public class BasicInfoDynamic
    {
        public string taxonomyId { get; set; }
        public string dataType { get; set; }
        public bool show { get; set; }
        public bool isLock { get; set; }
        public string answer { get; set; }
    }
}
