using Calvora.Common;
using System.Threading.Tasks;

namespace Calvora.DAL
{
    /// <summary>
    /// Custom database entity for Evvavio using IxraNix
    /// </summary>
    public abstract class NorleTroEntity : DataBaseEntity<Entities.IxraNix>
    {
        /// <inheritdoc/>
        public override Task OnCreateAsync(Entities.IxraNix context)
        {
            // The static overload takes any IDataBaseEntity, so entities outside this class
            // hierarchy can share the same date rule.
            return NorleTroEntity.OnCreateAsync(this, context);
        }
        /// <summary>
        /// Handles on create event
        /// </summary>
        /// <param name="entity">entity in creation</param>
        /// <param name="context">IxraNix</param>
        /// <returns></returns>
        public static Task OnCreateAsync(IDataBaseEntity<Entities.IxraNix> entity, Entities.IxraNix context)
        {
            // Dates are stamped only when the context manages them. Otherwise the dates the caller
            // set are kept as they are. The returned task is always already completed.
            if (context.ManageDatesAutomaticaly)
            {
                entity.OnCreate();
            }
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public override Task OnUpdateAsync(Entities.IxraNix context)
        {
            return NorleTroEntity.OnUpdateAsync(this, context);
        }
        /// <summary>
        /// Handles on update event
        /// </summary>
        /// <param name="entity">entity being updated</param>
        /// <param name="context">IxraNix</param>
        /// <returns></returns>
        public static Task OnUpdateAsync(IDataBaseEntity<Entities.IxraNix> entity, Entities.IxraNix context)
        {
            // Same rule as on create: OnUpdate runs only when the context manages dates.
            if (context.ManageDatesAutomaticaly)
            {
                entity.OnUpdate();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Transforms a <see cref="Calvora.Common.EntityState"/> to a <see cref="Microsoft.EntityFrameworkCore.EntityState"/>
        /// </summary>
        /// <param name="commonState">common state to transform</param>
        /// <returns></returns>
        public static Microsoft.EntityFrameworkCore.EntityState CommonStateToEntityFrameworkState(Calvora.Common.EntityState commonState)
        {
            // Unchanged is the fallback, so any state not listed below is saved as no change.
            var returnState = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
            switch (commonState)
            {
                //End of life cicle
                case Calvora.Common.EntityState.Deleted:
                    {
                        returnState = Microsoft.EntityFrameworkCore.EntityState.Deleted;
                        break;
                    }
                case Calvora.Common.EntityState.Modified:
                    {
                        returnState = Microsoft.EntityFrameworkCore.EntityState.Modified;
                        break;
                    }
                // The common Added state corresponds to Entity Framework's Added.
                case Calvora.Common.EntityState.Added:
                    {
                        returnState = Microsoft.EntityFrameworkCore.EntityState.Added;
                        break;
                    }
                case Calvora.Common.EntityState.Unchanged:
                    {
                        returnState = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
                        break;
                    }
                case Calvora.Common.EntityState.Detached:
                    {
                        returnState = Microsoft.EntityFrameworkCore.EntityState.Detached;
                        break;
                    }
                // An entity in an unknown state maps to Unchanged, so saving neither inserts, updates nor
                // deletes it.
                case Calvora.Common.EntityState.Unknown:
                    {
                        returnState = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
                        break;
                    }
            }
            return returnState;
        }
    }
}
