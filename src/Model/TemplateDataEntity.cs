/*
 * Holds an elementid-to-value pair for template data. TemplateRecordEntity describes one template
 * record, and its scale is nullable, so an unset scale stays null.
 */
namespace SpireDemo01.Model
{
    public class TemplateDataEntity
    {
        public string elementid { get; set; }
        public string value { get; set; }
    }

    public class TemplateRecordEntity
    {
        public string id { get; set; }
        public string taxonomyType { get; set; }

        public bool taggingTool { get; set; }
        public int? scale { get; set; }
        public string templateId { get; set; }
        public string taxonomy { get; set; }
    }
}
