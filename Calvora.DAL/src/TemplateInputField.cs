/*
 * Defines an input field of a template, with its type, name, labels, number, properties and
 * default value, plus the child collections of values and select options that refer to it. Before
 * the entity is tracked, BeforeTrackAsync compares the field's select options with the copy
 * already stored and appends entries to the shared change list. Stored options missing from the
 * field become deletions, options with no stored match become additions, and options that match a
 * stored row are detached from the context. A field with no stored row is queued as an addition
 * together with all its options.
 */
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using EntityState = Calvora.Common.EntityState;

namespace Calvora.DAL.Entities
{
    public class TemplateInputField : NorleTroEntity
    {
        /// <summary>
        /// Starts every child collection empty, so a new field can be filled and iterated without
        /// null checks.
        /// </summary>
        public TemplateInputField()
        {
            ClipDynamicInputValues = new HashSet<ClipDynamicInputValue>();
            MessageInputValues = new HashSet<MessageItemInputValue>();
            TemplateInputFieldSelectValues = new HashSet<TemplateInputFieldSelectValue>();
            PlayerDisplayModelDynamicInputValues = new HashSet<PlayerDisplayTemplateDynamicInputValue>();
            PlayerUrgentMessageConfigInputValues = new HashSet<PlayerUrgentMessageConfigInputValue>();
        }

        public long TemplateId { get; set; }
        public byte FieldType { get; set; }
        public string FieldName { get; set; }
        public string FieldLabelEn { get; set; }
        public string FieldLabelFr { get; set; }
        public int FieldNumber { get; set; }
        public string FieldProperties { get; set; }
        public string DefaultValue { get; set; }
        public long? WebPermissionId { get; set; }
        public byte? Generated { get; set; }

        [RelatedEntity(RelationType.Parent, nameof(TemplateId))]
        public Template Template { get; set; }
        public WebPermission WebPermission { get; set; }
        [RelatedEntityList(RelationType.Child, nameof(Id))]
        public ICollection<ClipDynamicInputValue> ClipDynamicInputValues { get; set; }
        [RelatedEntityList(RelationType.Child, nameof(Id))]
        public ICollection<MessageItemInputValue> MessageInputValues { get; set; }
        public ICollection<TemplateInputFieldSelectValue> TemplateInputFieldSelectValues { get; set; }
        [RelatedEntityList(RelationType.Child, nameof(Id))]
        public ICollection<PlayerDisplayTemplateDynamicInputValue> PlayerDisplayModelDynamicInputValues { get; set; }
        public ICollection<PlayerUrgentMessageConfigInputValue> PlayerUrgentMessageConfigInputValues { get; set; }

        /// <summary>
        /// Records changes only through entity states, the caller's change list and context
        /// detaching; it does not save anything itself.
        /// </summary>
        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // Loads the stored row and its options without tracking; a null result means the field
            // is new.
            var itemFromDb = await context.TemplateInputFields.AsNoTracking().Include(p => p.TemplateInputFieldSelectValues).FirstOrDefaultAsync(m => m.Id == Id).ConfigureAwait(false);
            if (itemFromDb != null)
            {
                var changed = new List<TemplateInputFieldSelectValue>();
                // For example, stored option Ids {1, 2} against current Ids {2, 3} mark 1 Deleted
                // and 3 Added, and detach 2.
                foreach (var dbItem in itemFromDb.TemplateInputFieldSelectValues.Where(db => !TemplateInputFieldSelectValues.Any(i => i.Id == db.Id)))
                {
                    dbItem.EntityState = EntityState.Deleted;
                    changes.Add(dbItem);
                    changed.Add(dbItem);
                }
                foreach (var editedDbItem in TemplateInputFieldSelectValues.ToList())
                {
                    if (!itemFromDb.TemplateInputFieldSelectValues.Any(db => db.Id == editedDbItem.Id))
                    {
                        editedDbItem.EntityState = EntityState.Added;
                        changes.Add(editedDbItem);
                    }
                    else if (!changed.Contains(editedDbItem))
                    {
                        // An option that matches a stored row is neither added nor deleted, and
                        // detaching it stops the context from tracking this instance.
                        context.Entry(editedDbItem).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    }
                }
            }
            else
            {
                EntityState = EntityState.Added;
                changes.Add(this);
                foreach (var selectValue in TemplateInputFieldSelectValues)
                {
                    selectValue.EntityState = EntityState.Added;
                    changes.Add(selectValue);
                }
            }
        }
    }
}
