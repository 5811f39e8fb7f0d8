namespace Calvora.DAL.Entities
{
    using System;
    using System.Linq;
    using Microsoft.EntityFrameworkCore;
    using System.Threading.Tasks;
    using Calvora.Common;
    using EntityState = Calvora.Common.EntityState;
    using System.Collections.Generic;

    /// <summary>
    ///     Determina los parámetros de monitoreo del display
    /// </summary>
    public class DisplayConfigCzled : NorleTroEntity, INorleTroEntityWithDates
    {

        /// <summary>
        ///     Foreign key display
        /// </summary>
        public long? DisplayId { get; set; }

        /// <summary>
        ///     Minimum internal temperature for display
        /// </summary>
        public int InternalTemperatureMin { get; set; }

        /// <summary>
        ///     Maximum internal temperature for display
        /// </summary>
        public int InternalTemperatureMax { get; set; }

        /// <summary>
        ///     Minimum external temperature for display
        /// </summary>
        public int ExternalTemperatureMin { get; set; }

        /// <summary>
        ///     Maximum external temperature for display
        /// </summary>
        public int ExternalTemperatureMax { get; set; }

        /// <summary>
        ///     Minimum humidity percentage for display
        /// </summary>
        public int HumidityMin { get; set; }

        /// <summary>
        ///     Maximum humidity percentage for display
        /// </summary>
        public int HumidityMax { get; set; }

        /// <summary>
        ///     Controller's IP address
        /// </summary>
        public string ControllerIp { get; set; }

        /// <summary>
        ///     Date of creation.
        /// </summary>
        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        /// <summary>
        ///     Date of last modification.
        /// </summary>
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        /// <summary>
        ///     Navigation property between display notifications configurations
        /// </summary>
        [RelatedEntity(RelationType.Parent, nameof(DisplayId), false, false)]
        public PlayerDisplay Display { get; set; }

        /// <summary>
        /// Evalúa el cambio de entidad agregada, modificada o borrada
        /// </summary>
        /// <param name="context">DataContext</param>
        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // Only Id is compared, not DisplayId, so a record with a different Id for the same
            // display is inserted as another row.
            DisplayConfigCzled samesave = await context.DisplayConfigCzled.FirstOrDefaultAsync(m => m.Id == Id).ConfigureAwait(false);
            if (samesave != null)
            {
                // The lookup has just loaded a row with the same key into the context, so this
                // instance is detached before it is queued.
                context.Detach(this);
                Id = samesave.Id;
                // The whole record is marked Modified, so every column is written over the stored
                // values.
                EntityState = EntityState.Modified;
                changes.Add(this);
            }
            else
            {
                // No stored row with this Id, for example a fresh record whose Id has not been
                // assigned, so it is inserted.
                EntityState = EntityState.Added;
                changes.Add(this);
            }
        }
    }
}
