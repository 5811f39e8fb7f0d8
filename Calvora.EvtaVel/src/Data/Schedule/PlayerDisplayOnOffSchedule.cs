/*
 * Schedule bound to one player through its required id; the constructor sets the display on/off
 * schedule type and starts Name as an empty string rather than null.
 */
using Calvora.Common;
using Calvora.EvtaVel.Products.Player;
using System.ComponentModel.DataAnnotations.Schema;

namespace Calvora.EvtaVel.Data.Schedule
{
   public class PlayerDisplayOnOffSchedule : Schedule
   {
      public PlayerDisplayOnOffSchedule()
      {
         EntityType = ScheduleTypes.PlayerDisplayOnOff;
         Name = string.Empty;
      }

      public long PlayerId { get; set; }

      [RelatedEntity(RelationType.Requirement, "PlayerId")]
      public PlayerDefinition Player { get; set; }
   }
}
