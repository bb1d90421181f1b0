/*
 * Carries only the year of assessment, kept as a string.
 */
namespace SpireDemo01.Model
{
    public class WorkSpaceEntity
    {
        public string Yearofassessment { get; set; }
    }
}
