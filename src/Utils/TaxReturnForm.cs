/*
 * A taxonomy name with an answer typed as object, so any value shape fits.
 */
namespace SpireDemo01.Utils
{
    public class TaxReturnForm
    {
        public string taxonomy { get; set; }

        public object answer { get; set; }
    }
}
