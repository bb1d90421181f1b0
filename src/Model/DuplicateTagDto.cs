/*
 * A tag name paired with an integer operation type.
 */
namespace SpireDemo01.Model
{
    public class DuplicateTagDto
    {
        public string tagname { get; set; }

        public int operationType { get; set; }
    }
}
