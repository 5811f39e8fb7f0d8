/*
 * Entity row for one alert: a numeric code and optional sub-code, a status byte, start, refresh,
 * acknowledgement, resolution and expiry times, a measured value set against two thresholds, and
 * optional links to a player, a group account and the user who acknowledged it. It derives from
 * NorleTroEntity, whose create and update hooks act only when the context's
 * ManageDatesAutomaticaly flag is set.
 */
using Calvora.Common;
using System;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities
{
    public class Alert : NorleTroEntity
    {

        public int AlertCode { get; set; }
        public int? SubCode { get; set; }
        public byte AlertStatus { get; set; }
        public DateTimeOffset LocalStartDate { get; set; }
        public DateTimeOffset? CriticalStartDate { get; set; }
        public DateTimeOffset LastRefresh { get; set; }
        /// <summary>
        /// new hides the inherited member of the same name, so code holding an Alert through its
        /// base type reads the base property, not this one.
        /// </summary>
        [CreationDate]
        public new DateTimeOffset CreationDate { get; set; }
        [ModificationDate]
        public new DateTimeOffset LastUpdate { get; set; }
        public DateTimeOffset? AcknowledgedDate { get; set; }
        public DateTimeOffset? ResolvedDate { get; set; }
        public DateTimeOffset? Expiration { get; set; }
        public long? Value { get; set; }
        public long? Threshold { get; set; }
        public long? CriticalThreshold { get; set; }
        [StringLength(40)]
        public string? UniqueIdentifier { get; set; }
        [StringLength(4000)]
        public string? Details { get; set; }
        public long? ResourceId { get; set; }
        public byte ResourceType { get; set; }
        public long? PlayerId { get; set; }
        public Player? Player { get; set; }
        public long? GroupAccountId { get; set; }
        public GroupAccount? GroupAccount { get; set; }
        public long? AcknowledgedByUserId { get; set; }
        public Iuser? AcknowledgedByUser { get; set; }
    }
}
