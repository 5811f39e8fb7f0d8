using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

using Calvora.Common;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Calvora.EvtaVel.Products.Player;

[Serializable]
[CopyRestrictions(CopyRestriction.NoRestriction, MappingRestriction.NoRestriction)]
public class PlayerCommand : BaseEntity, IBaseEntityWithDates, IValidatableObject
{
   /// <summary>
   /// These flags record whether the setters have run, so Validate can tell a caller-supplied value
   /// from the field defaults. Assigning a value equal to the default still counts as set.
   /// </summary>
   private bool _startDateHasBeenSet;
   private bool _useUtcTimeHasBeenSet;

   /// <summary>
   /// Status of the command
   /// </summary>
   [JsonConverter(typeof(StringEnumConverter))]
   public PlayerCommandState CommandState { get; set; }

   /// <summary>
   /// The default is the construction time in UTC and does not mark StartDate as set.
   /// </summary>
   private DateTime _startDate = DateTime.UtcNow;

   public DateTimeOffset? LastExecuted { get; set; }

   /// <summary>
   /// Type of the command
   /// </summary>
   [StringLength(255)]
   public string CommandType { get; set; }

   /// <summary>
   /// Execute the command in the specified date
   /// </summary>
   public DateTime StartDate {
      get => _startDate;
      // Any assignment marks StartDate as provided, including one made by a deserializer.
      set {
         _startDate = value;
         _startDateHasBeenSet = true;
      }
   }

   /// <summary>
   /// Creation date
   /// </summary>
   [CreationDate]
   public DateTimeOffset CreationDate { get; set; }

   /// <summary>
   /// Modification date
   /// </summary>
   [ModificationDate]
   public DateTimeOffset LastUpdate { get; set; }

   /// <summary>
   /// Parameters in JSON format
   /// </summary>
   [StringLength(2000)]
   public string Parameters { get; set; }

   /// <summary>
   /// Command recurrence in iCalendar format
   /// </summary>
   [StringLength(500)]
   public string Recurrence { get; set; }

   public long PlayerId { get; set; }

   /// <summary>
   /// Excluded from serialization. PlayerId is what carries the relation.
   /// </summary>
   [IgnoreDataMember]
   [RelatedEntity(RelationType.Parent, "PlayerId")]
   public PlayerDefinition Player { get; set; }

   /// <summary>
   /// Results of the command
   /// </summary>
   [IgnoreDataMember]
   [RelatedEntityList(RelationType.Component, "Id", false)]
   public List<PlayerCommandResult> Results { get; set; } = new();

   /// <summary>
   /// The default is true, but it does not mark UseUtcTime as set.
   /// </summary>
   private bool _useUtcTime = true;

   /// <summary>
   /// True if the StartDate specified is in UTC time, otherwise it is in the player timezone
   /// </summary>
   public bool UseUtcTime {
      get => _useUtcTime;
      set {
         _useUtcTime = value;
         _useUtcTimeHasBeenSet = true;
      }
   }

   /// <summary>
   /// StartDate and UseUtcTime must be given together or not at all. Neither or both yields no
   /// errors. Setting only StartDate reports UseUtcTime, and setting only UseUtcTime reports
   /// StartDate.
   /// </summary>
   public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
   {
      if (_startDateHasBeenSet && !_useUtcTimeHasBeenSet)
      {
         yield return new ValidationResult("UseUtcTime must be specified if StartDate is provided", new[] { nameof(UseUtcTime) });
      }

      if (!_startDateHasBeenSet && _useUtcTimeHasBeenSet)
      {
         yield return new ValidationResult("StartDate must be specified if UseUtcTime is provided", new[] { nameof(StartDate) });
      }
   }
}

public class PlayerCommandFirmwareInfo
{
   public string Url { get; set; }
   public string Version { get; set; }
   public long Size { get; set; }
   public long FileId { get; set; }
   public string Filename { get; set; }
}
