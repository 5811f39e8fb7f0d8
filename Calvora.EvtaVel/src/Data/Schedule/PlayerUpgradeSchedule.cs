using Calvora.Common;
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.Data.Schedule
{
    /// <summary>
    /// When a player may upgrade its software.
    /// </summary>
    public class PlayerUpgradeSchedule : Schedule
    {
        public PlayerUpgradeSchedule()
        {
            EntityType = ScheduleTypes.PlayerUpgrade;
            Name = string.Empty;
        }

        public long PlayerId { get; set; }

        [RelatedEntity(RelationType.Parent, "PlayerId")]
        public PlayerDefinition Player { get; set; }

        /// <summary>
        /// The schedule used when a player has none: upgrades are allowed all day, every day.
        /// </summary>
        public static PlayerUpgradeSchedule GetDefault()
        {
            var schedule = new PlayerUpgradeSchedule();
            schedule.Entries.Add(new ScheduleEntry
            {
                Start = System.DateTime.MinValue.Date,
                End = System.DateTime.MinValue.Date.AddDays(1),
                IsAllday = true,
                RecurrenceRule = "FREQ=DAILY"
            });
            return schedule;
        }
    }
}
