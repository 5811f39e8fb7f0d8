/*
 * Stores the value a message item gives to one template input field, with an optional file link
 * when that field takes an upload. Before tracking, an entity whose state is still Unknown is
 * looked up by Id and queued into the shared change list as modified or added.
 */
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
using Calvora.DAL;
using Microsoft.EntityFrameworkCore;
namespace Calvora.DAL.Entities
{
    public class MessageItemInputValue : NorleTroEntity
    {
        public long InputFieldId { get; set; }
        public long MessageItemId { get; set; }
        public string InputValue { get; set; }
        /// <summary>
        /// In case the InputField is a file, the file Id of the uploaded file
        /// </summary>
        public long? FileId { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(InputFieldId))]
        public TemplateInputField InputField { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(MessageItemId))]
        public MessageItem MessageItem { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(FileId))]
        public File? File { get; set; }

        public async override Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // A state already set by the caller is left as it is, and this method then queues
            // nothing.
            if (EntityState == EntityState.Unknown)
            {
                // Only whether a row with this Id exists matters here; the stored row's values are
                // not read.
                if (await context.MessageInputValues.Where(m => m.Id == Id).FirstOrDefaultAsync().ConfigureAwait(false) != null)
                {
                    EntityState = EntityState.Modified;
                    changes.Add(this);
                }
                else
                {
                    EntityState = EntityState.Added;
                    changes.Add(this);
                }
            }
        }
    }
}
