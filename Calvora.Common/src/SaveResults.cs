/*
 * Collects the entities a batch save produced, alongside its error messages; both collections
 * start empty so callers can add to them right away.
 */
namespace Calvora.Common
{
    public class SaveResults<EntityType> where EntityType : class, IBaseEntity
    {
        public ICollection<EntityType> Results { get; set; } = new List<EntityType>();
        public ICollection<SaveErrorMessage<EntityType>> Errors { get; set; } = new List<SaveErrorMessage<EntityType>>();

        public void AddResult(EntityType entity)
        {
            Results.Add(entity);
        }

        public void AddError(SaveErrorMessage<EntityType> errorMessage)
        {
            Errors.Add(errorMessage);
        }

        /// <summary>
        /// Builds the error record inline; entity defaults to null and index to zero when the
        /// caller has no position to report.
        /// </summary>
        public void AddError(string message, EntityType? entity = null, int index = 0)
        {
            var error = new SaveErrorMessage<EntityType>()
            {
                Message = message,
                Entity = entity,
                Index = index
            };
            Errors.Add(error);
        }
    }
}
