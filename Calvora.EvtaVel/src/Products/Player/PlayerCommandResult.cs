/*
 * Stores one outcome of a player command: a numeric result code and a timestamp, tied to its
 * parent command through PlayerCommandId. GetDescription turns the code into a localized text,
 * where codes 0 and 1 mean the same for every command type and codes 2 to 4 have a meaning only
 * for firmware updates.
 */
using System;

using Calvora.Common;

namespace Calvora.EvtaVel.Products.Player;

[Serializable]
[CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
public class PlayerCommandResult : BaseEntity
{
   public long PlayerCommandId { get; set; }

   [RelatedEntity(RelationType.Parent, "PlayerCommandId")]
   public PlayerCommand PlayerCommand { get; set; }

   public DateTimeOffset DateTime { get; set; }

   public long ResultCode { get; set; }

   public PlayerCommandResult() { }

   public PlayerCommandResult(long code)
   {
      ResultCode = code;
   }

   public PlayerCommandResult(long code, DateTimeOffset dateTime)
   {
      ResultCode = code;
      DateTime = dateTime;
   }

   public string GetDescription(string commandType)
   {
      if (ResultCode == 0) return Resources.PlayerCommandTypes_Result_Success;
      if (ResultCode == 1) return Resources.PlayerCommandTypes_Result_UnknownError;

      // For example, code 3 with "UpdateFirmware" gives the not-enough-space text, while code 3
      // with any other command type falls through to the generic unknown text.
      if (commandType == "UpdateFirmware")
      {
         return ResultCode switch
         {
            2 => Resources.PlayerCommandTypes_Result_UpdateFirmware_AlreadyInstalled,
            3 => Resources.PlayerCommandTypes_Result_UpdateFirmware_NotEnoughSpace,
            4 => Resources.PlayerCommandTypes_Result_UpdateFirmware_InstallationStarted,
            _ => Resources.PlayerCommandTypes_Result_Unknown
         };
      }

      return Resources.PlayerCommandTypes_Result_Unknown;
   }
}
