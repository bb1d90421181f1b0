/*
 * A taxonomy answer as a string, with data type, visibility and lock flags.
 */
namespace SpireDemo01.Utils
{
    public class TaxReturnFormDto
    {
        public string taxonomy { get; set; }

        public string dataType { get; set; }

        public bool show { get; set; }

        public bool isLock { get; set; }

        public string answer { get; set; }
    }
}
