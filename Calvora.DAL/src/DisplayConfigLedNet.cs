namespace Calvora.DAL.Entities
{
    using System;
    using System.Collections.Generic;
    using Microsoft.EntityFrameworkCore;
    using System.Threading.Tasks;
    using Calvora.Common;
    using EntityState = Calvora.Common.EntityState;

    /// <summary>
    ///     Determina los parámetros de monitoreo del display
    /// </summary>
    public class DisplayConfigLedNet : NorleTroEntity, INorleTroEntityWithDates
    {

        /// <summary>
        ///     Foreign key display
        /// </summary>
        public long? DisplayId { get; set; }

        /// <summary>
        ///     Minimum CPU temperature for display
        /// </summary>
        public decimal CpuTemperatureMin { get; set; }

        /// <summary>
        ///     Maximum CPU temperature for display
        /// </summary>
        public decimal CpuTemperatureMax { get; set; }

        /// <summary>
        ///     Minimum Battery temperature for display
        /// </summary>
        public decimal BatteryTemperatureMin { get; set; }

        /// <summary>
        ///     Maximum Battery temperature for display
        /// </summary>
        public decimal BatteryTemperatureMax { get; set; }

        /// <summary>
        ///     Minimum battery percentagefor display
        /// </summary>
        public decimal BatteryPercentageMin { get; set; }

        /// <summary>
        ///     Maximum battery percentage for display
        /// </summary>
        public decimal BatteryPercentageMax { get; set; }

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
            // The match is on Id alone; DisplayId is not checked, so another Id for the same
            // display adds a second row.
            DisplayConfigLedNet samesave = await context.DisplayConfigLedNet.FirstOrDefaultAsync(m => m.Id == Id).ConfigureAwait(false);
            if (samesave != null)
            {
                // A row with the same key was just loaded into the context, so this instance is
                // detached before being queued.
                context.Detach(this);
                Id = samesave.Id;
                // Every column is written, replacing all stored alarm ranges.
                EntityState = EntityState.Modified;
                changes.Add(this);
            }
            else
            {
                // No stored row has this Id, so the record is inserted.
                EntityState = EntityState.Added;
                changes.Add(this);
            }
        }
    }
}
