/*
 * Read model for one player's bandwidth statistics over a period, mapping prefixed database column
 * names onto plain property names.
 */
using System;
using DataAnnotations = System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Views
{
    public class StatisticsDataPlayer
    {
        /// <summary>
        /// Precision(0) maps both date columns with no fractional seconds.
        /// </summary>
        [Microsoft.EntityFrameworkCore.Precision(0)]
        [DataAnnotations.Schema.Column("dtStartDate")]
        public DateTime StartDate { get; set; }
        [Microsoft.EntityFrameworkCore.Precision(0)]
        [DataAnnotations.Schema.Column("dtEndDate")]
        public DateTime EndDate { get; set; }
        /// <summary>
        /// The column is typed int in the database but read into a long property.
        /// </summary>
        [DataAnnotations.Schema.Column("iAccountGroupId", TypeName = "int")]
        public long AccountGroupId { get; set; }
        /// <summary>
        /// No Column attribute, so this maps by the property name itself.
        /// </summary>
        [DataAnnotations.StringLength(256)]
        public string? AccountGroupName { get; set; }
        [DataAnnotations.StringLength(256)]
        [DataAnnotations.Schema.Column("nvPeriodicityName")]
        public string? PeriodicityName { get; set; }
        [DataAnnotations.Schema.Column("biPlayerId")]
        public long PlayerId { get; set; }
        [DataAnnotations.StringLength(256)]
        [DataAnnotations.Schema.Column("nvPlayerName")]
        public string? PlayerName { get; set; }
        [DataAnnotations.StringLength(256)]
        [DataAnnotations.Schema.Column("nvPlayerReference")]
        public string? PlayerReference { get; set; }
        /// <summary>
        /// The three bandwidth values are read straight from the _KB columns, with no unit
        /// conversion in this class.
        /// </summary>
        [DataAnnotations.Schema.Column("biBandwidth_Inbound_KB")]
        public long BandwidthInboundBytes { get; set; }
        [DataAnnotations.Schema.Column("biBandwidth_Outbound_KB")]
        public long BandwidthOutboundBytes { get; set; }
        [DataAnnotations.Schema.Column("biBandwidth_Total_KB")]
        public long BandwidthTotalBytes { get; set; }
    }
}
