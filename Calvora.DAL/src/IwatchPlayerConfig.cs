/*
 * Holds per-player settings: for each check (commands, client status, health, screenshots, display
 * status) a nullable on/off flag paired with a nullable interval, plus a screenshot scale and
 * three daily log-sending flags. The Player navigation is keyed on this row's own Id, so the
 * config belongs to the player sharing that Id.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class IwatchPlayerConfig : NorleTroEntity, INorleTroEntityWithDates
{
    // Itemcheck Configuration
    public bool? CommandsTimer { get; set; }
    public int? CommandsInterval { get; set; }
    public bool? IclientStatusTimer { get; set; }
    public int? IclientStatusInterval { get; set; }
    public bool? HealthTimer { get; set; }
    public int? HealthInterval { get; set; }
    public bool? ScreenshotsTimer { get; set; }
    public int? ScreenshotsInterval { get; set; }
    public int? ScreenshotsScale { get; set; }
    public bool? DisplayStatusTimer { get; set; }
    public int? DisplayStatusInterval { get; set; }

    [CreationDate] public DateTimeOffset CreationDate { get; set; }
       
    [ModificationDate] public DateTimeOffset LastUpdate { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(Id), false)]
    public Player Player { get; set; }

    // IwatchPlayer Logs Sending configuartion
    public bool DailyLogSending { get; set; }
    public bool DailyHttpLogSending { get; set; }
    public bool DailyOtherLogSending { get; set; }
}
