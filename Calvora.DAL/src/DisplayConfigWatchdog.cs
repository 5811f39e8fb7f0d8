/*
 * Stores the watchdog limits for one display, meaning minimum and maximum bounds for external
 * temperature, humidity and dewpoint, along with a controller IP, and decides before tracking
 * whether it is an insert or an update. BeforeTrackAsync looks up a stored row with the same Id
 * and appends this instance to the changes list in both cases; only the state it carries differs.
 */
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EntityState = Calvora.Common.EntityState;

namespace Calvora.DAL.Entities
{
    public class DisplayConfigWatchdog : NorleTroEntity, INorleTroEntityWithDates
	{
		/// <summary>
		/// Nullable, unlike the DisplayId of the current-values entities, so a watchdog row can
		/// exist with no display attached.
		/// </summary>
		public long? DisplayId { get; set; }
        public decimal ExternalTemperatureMin { get; set; }
        public decimal ExternalTemperatureMax { get; set; }
        public decimal HumidityMin { get; set; }
        public decimal HumidityMax { get; set; }
        public decimal DewpointMin { get; set; }
        public decimal DewpointMax { get; set; }

        public string ControllerIp { get; set; }

        [CreationDate]
		public DateTimeOffset CreationDate { get; set; }
        [ModificationDate]
		public DateTimeOffset LastUpdate { get; set; }

        [RelatedEntity(Common.RelationType.Requirement, "DisplayId")]
        public PlayerDisplay Display { get; set; }

		public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            var exists = await context.DisplayConfigWatchdog.FirstOrDefaultAsync(m => m.Id == this.Id).ConfigureAwait(false);

            if (exists != null)
            {
                // The instance goes through context.Detach before its state is set to Modified,
                // and it is this object, not the loaded row, that is added to changes.
                context.Detach(this);
                Id = exists.Id;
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
