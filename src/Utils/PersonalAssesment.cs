/*
 * A key and a display label, both strings.
 */
namespace SpireDemo01.Utils
{
    public class PersonalAssesment
    {
        public string key { get; set; }

        public string label { get; set; }
    }
}
