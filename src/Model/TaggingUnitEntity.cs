/*
 * Maps a temporary unit ID to the currency it denotes.
 */
namespace SpireDemo01.Model
{
    public class TaggingUnitEntity
    {
        public string tempUnitID { get; set; }

        public string currency { get; set; }
    }
}
