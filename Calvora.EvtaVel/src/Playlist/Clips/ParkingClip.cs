/*
 * Holds a parking clip's settings and builds the data object its template reads. ParkingClip keeps
 * linked parkings, either by id or by external id, status filters, availability thresholds and
 * what to do when data is missing. ParkingClipData receives a clip and a list of ParkingWithEntry,
 * each pairing a parking with an optional latest entry. It sums places across every parking but
 * takes key, name, address, timestamp and status from the first one only. The clip and its data
 * object build their identifier strings with identical expressions.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Parkings;
using Calvora.EvtaVel.Files;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Playlist.Clips
{
    [DataProviderInterface(typeof(IParkingClipDataProvider), PlaylistClipSubType.NoSubType, false)]
    [ClipType(PlaylistClipType.Parking)]
    public class ParkingClip : Clip, IEntityWithRefreshRate, INumericalId, IEntityWithExpectedRefreshRate, IClipWithData
    {
        public static bool ValidateType(PlaylistClipType clipType, string clipSubType = null)
        {
            return clipType == PlaylistClipType.Parking;
        }

        [RelatedEntityList(RelationType.Component, "Id")]
        public List<ParkingClipStatusFilter> ParkingStatusFilters { get; set; } = new List<ParkingClipStatusFilter>();
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<ParkingClipParking> ParkingClipParkings { get; set; } = new List<ParkingClipParking>();

        public ParkingClip() : base(PlaylistClipType.Parking) { }

		/// <summary>
		/// Parking id of the first link row; 0 when no parkings are linked.
		/// </summary>
		public long ParkingId => ParkingClipParkings.FirstOrDefault()?.ParkingId ?? 0;

		[StringLength(255)]
        public string ExternalParkingId { get; set; }
        public int? MinimumAvailablePlaces { get; set; }
        public double? MinimumAvailablePlacesPercent { get; set; }
        public int RefreshRate { get; set; }
        /// <summary>
        /// Unlike the calendar clip, a date change alone does not trigger a refresh.
        /// </summary>
        public bool RefreshOnDateChange => false;
        public int? ExpectedRefreshRate { get; set; }
        public override bool UseData => true;
        /// <summary>
        /// Example: provider null becomes 0; parkings with id 12 and external "X9" (id 0) give
        /// "12,External_X9". With expected rate 60, minimum 5, percent null and statuses of byte
        /// value 1 and 2, the result is "Parking_0_12,External_X9_60_5__1,2". The null percent
        /// leaves an empty segment.
        /// </summary>
        protected override string UniqueIdentifier => $"Parking_{DataProviderId.GetValueOrDefault()}_{String.Join(",", ParkingClipParkings.Select(p => p.ParkingId > 0 ? p.ParkingId.ToString() : "External_" + p.ExternalParkingId))}_{ExpectedRefreshRate}_{MinimumAvailablePlaces}_{MinimumAvailablePlacesPercent}_{String.Join(",", ParkingStatusFilters.Select(s => ((byte)s.Status).ToString()))}";

        public DataNotAvailableHandlingOption DataNotAvailableOption { get; set; }

        [FileId]
        public long? DataNotAvailableFileId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, "DataNotAvailableFileId")]
        public File DataNotAvailableFile { get; set; }

        public override IDictionary<string, ICollection<object>> GetEntitiesInUse()
        {
            IDictionary<string, ICollection<object>> entityUsage = base.GetEntitiesInUse();

            // The fallback file counts only when set, and only rows with a positive ParkingId
            // count; rows known only by external id are not reported.
            if (DataNotAvailableFileId.HasValue) AddEntityUsage(entityUsage, typeof(File).FullName, DataNotAvailableFileId);
            foreach (var parkingClipParking in ParkingClipParkings.Where(p => p.ParkingId > 0))
            {
                AddEntityUsage(entityUsage, typeof(Data.Parkings.Parking).FullName, parkingClipParking.ParkingId);
            }
            return entityUsage;
        }

        long INumericalId.Id { get => base.Id; set => base.Id = value; }
    }

    [CopyRestrictions(CopyRestriction.Always, MappingRestriction.NoRestriction)]
    public class ParkingClipStatusFilter : BaseEntity
    {
        public long ParkingClipId { get; set; }

        public ParkingStatus Status { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, "ParkingClipId")]
        public ParkingClip ParkingClip { get; set; }
    }

    /// <summary>
    /// A row refers either to a stored parking by a positive ParkingId or, with ParkingId 0, to an
    /// external parking by ExternalParkingId.
    /// </summary>
    [CopyRestrictions(CopyRestriction.Always, MappingRestriction.NoRestriction)]
    public class ParkingClipParking : BaseEntity
    {
        public long ParkingClipId { get; set; }

        public long ParkingId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, "ParkingClipId")]
        public ParkingClip ParkingClip { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent,"ParkingId")]
        public Data.Parkings.Parking Parking { get; set; }

        [StringLength(255)]
        public string ExternalParkingId { get; set; }
    }

	public class ParkingClipData : BaseDatasourceData, IDatasourceDataWithStatus
	{
        public List<ParkingWithEntry> Parkings { get; set; } = new List<ParkingWithEntry>();

        private ParkingClip parkingClip;
        /// <summary>
        /// Parkings starts empty and is filled afterwards through its public list; the clip
        /// reference supplies the identifier and entity usage.
        /// </summary>
        public ParkingClipData(ParkingClip parkingClip)
		{
            this.parkingClip = parkingClip;
        }

        /// <summary>
        /// Unlike the clip's version, this builds a fresh dictionary without base entries and
        /// reports every link row, including external ones with ParkingId 0.
        /// </summary>
        public override IDictionary<string, ICollection<object>> GetEntitiesInUse()
        {
            IDictionary<string, ICollection<object>> entityUsage = new Dictionary<string, ICollection<object>>();

            parkingClip.ParkingClipParkings.ForEach(e =>
            {
                AddEntityUsage(entityUsage, typeof(Data.Parkings.Parking).FullName, e.ParkingId);
            });

            return entityUsage;
        }

        /// <summary>
        /// The first parking's values only; null when the list is empty.
        /// </summary>
        public virtual string ParkingKey => Parkings.FirstOrDefault()?.ParkingKey;

        public virtual string Name => Parkings.FirstOrDefault()?.Name;

        public virtual string Address => Parkings.FirstOrDefault()?.Address;

        /// <summary>
        /// Both totals are summed again on every read, over all parkings in the list.
        /// </summary>
        public virtual int TotalPlaces => CalculateTotalPlaces();

        public virtual int AvailablePlaces => CalculateTotalAvailablePlaces();
        public virtual DateTime? Timestamp => Parkings.FirstOrDefault()?.Timestamp;
        /// <summary>
        /// Defaults to Available and is exposed to IDatasourceDataWithStatus through the explicit
        /// Status below, because the class's own Status is a byte.
        /// </summary>
        public DataSourceStatus DatasourceStatus { get; set; } = DataSourceStatus.Available;

        public override string UniqueIdentifier => $"Parking_{parkingClip.DataProviderId.GetValueOrDefault()}_{String.Join(",", parkingClip.ParkingClipParkings.Select(p => p.ParkingId > 0 ? p.ParkingId.ToString() : $"External_{p.ExternalParkingId}"))}_{parkingClip.ExpectedRefreshRate}_{parkingClip.MinimumAvailablePlaces}_{parkingClip.MinimumAvailablePlacesPercent}_{String.Join(",", parkingClip.ParkingStatusFilters.Select(s => ((byte)s.Status).ToString()))}";

        /// <summary>
        /// Byte value of the first parking's status, 0 when the list is empty; a first parking with
        /// no entry yields Open's byte value.
        /// </summary>
        public virtual byte Status => (byte?)Parkings.FirstOrDefault()?.Status ?? 0;

        /// <summary>
        /// Example: 30 available of 120 total gives 30 / 120 * 100 = 25; a total of 0 returns 0
        /// instead of dividing by zero.
        /// </summary>
        public virtual decimal PercentageAvailable => TotalPlaces > 0 ? Convert.ToDecimal(AvailablePlaces) / Convert.ToDecimal(TotalPlaces) * 100 : 0;

        [IgnoreDataMember]
        DataSourceStatus IDatasourceDataWithStatus.Status
        {
            get => DatasourceStatus;
            set => DatasourceStatus = value;
        }

        private int CalculateTotalPlaces()
        {
            int total = 0;
            foreach (ParkingWithEntry e in Parkings)
            {
                // Null list elements add 0 rather than throwing.
                total += e?.TotalPlaces ?? 0;
            }
            return total;
        }

        private int CalculateTotalAvailablePlaces()
        {
            int total = 0;
            foreach (ParkingWithEntry e in Parkings)
            {
                total += e?.AvailablePlaces ?? 0;
            }
            return total;
        }

        /// <summary>
        /// Pairs a stored parking with its latest entry; without an entry the counts are 0, the
        /// timestamp is null and the status is Open.
        /// </summary>
        public class ParkingWithEntry
		{
            private Data.Parkings.Parking parking;
            private ParkingEntry entry;

            public ParkingWithEntry(Data.Parkings.Parking parking, ParkingEntry entry = null)
            {
                this.parking = parking;
                this.entry = entry;
            }

            public virtual string ParkingKey => parking.ParkingKey;

            public virtual string Name => parking.Name;

            public virtual string Address => parking.Address;

            public virtual int TotalPlaces => entry?.TotalPlaces ?? 0;

            public virtual int AvailablePlaces => entry?.AvailablePlaces ?? 0;

            public virtual DateTime? Timestamp => entry?.Timestamp;

            public virtual decimal PercentageAvailable => TotalPlaces > 0 ? Convert.ToDecimal(AvailablePlaces) / Convert.ToDecimal(TotalPlaces) * 100 : 0;

			public virtual ParkingStatus Status => entry?.Status ?? ParkingStatus.Open;

			/// <summary>
			/// Uses the entry's creation time, else the parking's last update, each shifted to
			/// local time. Taking .DateTime drops the offset, and the implicit conversion back
			/// treats that unspecified value as local time.
			/// </summary>
			public virtual DateTimeOffset LastUpdate => entry?.CreationDate.ToLocalTime().DateTime ?? parking.LastUpdate.ToLocalTime().DateTime;
		}
    }
}
