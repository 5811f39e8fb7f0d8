/*
 * Holds one selectable option of an input field: its stored value, English and French labels, and
 * the owning field's key.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class TemplateInputFieldSelectValue : NorleTroEntity
    {
        public long TemplateInputFieldId { get; set; }
        public string FieldValue { get; set; }
        public string LabelEn { get; set; }
        public string LabelFr { get; set; }
        public TemplateInputField TemplateInputField { get; set; }
    }
}
