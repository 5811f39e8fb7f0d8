/*
 * Models a playlist that belongs to a data group. It holds a name, transition settings, a
 * preferred display size, a play length, a control server URL, clips and tag links, plus an
 * equality comparer keyed on Id. Count, Add, Clear, Contains and Remove all act directly on the
 * Clips list, so they share its state and order. Clips and Tags start as empty lists. Clips, Tags,
 * DataGroup and IgnoreTags are left out of data-member serialization. PlaylistDefinitionComparer
 * treats two definitions as equal when both are non-null and carry the same Id.
 */
using Calvora.Common;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Playlist.Tag;
using Calvora.EvtaVel.Playlist.Transitions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Playlist
{
    public class PlaylistDefinition : BaseEntity, IBaseEntityWithDates
    {

        public long DataGroupId { get; set; }

        /// <summary>
        /// Navigation to the owning data group, bound through the attribute to DataGroupId; it is
        /// left out of serialization, so only the Id travels with a serialized playlist.
        /// </summary>
        [RelatedEntity(Common.RelationType.Requirement, "DataGroupId")]
        [IgnoreDataMember]
        public DataGroup DataGroup { get; set; }


        /// <summary>
        /// Datum och tid då produkten senast uppdaterades.
        /// </summary>
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        /// <summary>
        /// Datum och tid då produkten skapades.
        /// </summary>
        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }




        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        [StringLength(256)]
        [Name]
        public string Name { get; set; }

        public decimal TransitionLength { get; set; }

        public TransitionType TransitionType { get; set; }

        public bool UseAnalytics { get; set; }

        /// <summary>
        /// Preferred width of display. May be 0.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = "Width")]
        public int PreferredWidth { get; set; }

        /// <summary>
        /// Preferred height of display. May be 0.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = "Height")]
        public int PreferredHeight { get; set; }


        /// <summary>
        /// If the length of the playlist, needs storage
        /// </summary>
        public int Playlength { get; set; }

        [StringLength(500)]
        public string ControlServerUrl { get; set; }




        [IgnoreDataMember]
        [RelatedEntityList(Common.RelationType.Component, "Id")]
        public List<Clip> Clips { get; set; } = new List<Clip>();

        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Link, "Id")]
        public List<PlaylistDefinitionTag> Tags { get; set; } = new List<PlaylistDefinitionTag>();



        [IgnoreDataMember]
        public bool IgnoreTags { get; set; }


        public int Count
        {
            get
            {
                return this.Clips.Count;
            }
        }

        /// <summary>
        /// Appends only when Contains reports false, so adding the same clip twice leaves one
        /// entry; the check is a linear scan that relies on Clip's own equality.
        /// </summary>
        public void Add(Clip item)
        {
            if (!this.Clips.Contains(item))
            {
                this.Clips.Add(item);
            }
        }

        public void Clear()
        {
            this.Clips.Clear();
        }

        public bool Contains(Clip item)
        {
            return this.Clips.Contains(item);
        }


        public void Remove(Clip item)
        {
            this.Clips.Remove(item);
        }
    


        public override string ToString()
        {
            return this.Name;
        }
    }

    public class PlaylistDefinitionComparer : IEqualityComparer<PlaylistDefinition>
    {
        public bool Equals(PlaylistDefinition x, PlaylistDefinition y)
        {
            // Reference equality covers both the same-instance and the both-null cases, so the
            // check below only rejects pairs where exactly one side is null.
            if (ReferenceEquals(x, y)) return true;

            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                return false;

            return x.Id == y.Id;
        }

        public int GetHashCode(PlaylistDefinition obj)
        {
            // Null hashes to 0, consistent with Equals treating null as equal only to null;
            // otherwise the hash is the Id's, matching the Id comparison in Equals.
            if (ReferenceEquals(obj, null)) return 0;

            return obj.Id.GetHashCode();
        }
    }
}
