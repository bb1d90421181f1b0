/*
 * Pairs a raw string value with the key it belongs to.
 */
namespace SpireDemo01.Model
{
    public class OriginalValue
    {
        public string originalValue { get; set; }
        public string key { get; set; }
    }
}
