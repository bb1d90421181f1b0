/*
 * Holds a static ConvertWordToHtml method taking a type string and file path.
 */
namespace SpireDemo01.Utils
{
    public static class NewConvertDocToDocx
    {
        public static void ConvertWordToHtml(string type, string filePath)
        {
        }
    }
}
