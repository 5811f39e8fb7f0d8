/*
 * Describes one stored media file as an entity: its names, byte size, resolution, audio and play
 * data, conversion and storage fields, and optional links to a data group, a file group and a
 * user. Besides these scalar fields it exposes many collections of other entities that refer back
 * to the file, from directory floors, rooms, tenants and partners to clips, templates, input
 * values and component configurations. The constructor starts most of these collections empty.
 * Attributes from Calvora.Common tag the two date fields and several navigations with their
 * relation kind and key property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class File: NorleTroEntity, INorleTroEntityWithDates
{
    /// <summary>
    /// Each collection assigned here starts as an empty HashSet, so callers can add related rows at
    /// once without first testing for null.
    /// </summary>
    public File()
    {
        // The plain floor set and the three rotated floor sets hold the same element type but are
        // filled independently; nothing in this class keeps them in step.
        this.DirectoryFloors = new HashSet<DirectoryFloor>();
        this.DirectoryFloorsRotated90 = new HashSet<DirectoryFloor>();
        this.DirectoryFloorsRotated180 = new HashSet<DirectoryFloor>();
        this.DirectoryFloorsRotated270 = new HashSet<DirectoryFloor>();
        this.DirectoryRooms = new HashSet<DirectoryRoom>();
        this.ExternalDataClips = new HashSet<ExternalDataClip>();
        this.ExternalDataClipsDataNa = new HashSet<ExternalDataClip>();
        this.FileClips = new HashSet<FileClip>();
        this.TemplateDatasources = new HashSet<TemplateDatasource>();
        this.TemplateFiles = new HashSet<TemplateFile>();
        this.WebComponentConfigs = new HashSet<WebComponentConfig>();
        this.MessageInputValues = new HashSet<MessageItemInputValue>();
        this.ClipDynamicInputValues = new HashSet<ClipDynamicInputValue>();
        this.PlayerDisplayModelDynamicInputValues = new HashSet<PlayerDisplayTemplateDynamicInputValue>();
        this.PlayerUrgentMessageConfigInputValues = new HashSet<PlayerUrgentMessageConfigInputValue>();
        this.DirectoryOffers = new HashSet<DirectoryOffer>();
        this.DirectoryPartnersLogoEnFiles = new HashSet<DirectoryPartner>();
        this.DirectoryPartnersLogoFrFiles = new HashSet<DirectoryPartner>();
        this.DirectoryDirections = new HashSet<DirectoryDirection>();
        this.DirectoryTenantsLogoEnFiles = new HashSet<DirectoryTenant>();
        this.DirectoryTenantsLogoFrFiles = new HashSet<DirectoryTenant>();
        this.DirectoryPartnersImageEnFiles = new HashSet<DirectoryPartner>();
        this.DirectoryPartnersImageFrFiles = new HashSet<DirectoryPartner>();
        this.ParkingClips = new HashSet<ParkingClip>();
        this.Office365Clips = new HashSet<Office365Clip>();
        this.ExternalDataComponentConfigs = new HashSet<ExternalDataComponentConfig>();
        this.TransportMessageItemContents = new HashSet<TransportMessageItemContent>();
        this.TextToSpeechComponentConfigs = new HashSet<TextToSpeechComponentConfig>();
    }

        /// <summary>
        /// DateTimeOffset keeps the offset together with each stored moment; the attribute marks
        /// this field as the modification time, as CreationDate below marks the creation time.
        /// </summary>
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        public string Filename { get; set; }

        public string ThumbnailFilename { get; set; }

        /// <summary>
        /// Foreign key for DataGroup, where null means the file has no data group; the
        /// RelatedEntity attribute on DataGroup names this property as the key of a Parent
        /// relation.
        /// </summary>
        public Nullable<long> DataGroupId { get; set; }

        /// <summary>
        /// Navigation that goes with IuserId below; unlike DataGroup it carries no relation
        /// attribute.
        /// </summary>
        public Iuser Iuser { get; set; }

        [RelatedEntity(RelationType.Parent, "DataGroupId", false, false)]
        public DataGroup DataGroup { get; set; }

        public int FileType { get; set; }

        /// <summary>
        /// Every nullable field here can be left unset; PlayLength is a double, while Framerate and
        /// ConversionProgress are decimal and so hold exact decimal fractions.
        /// </summary>
        public System.Nullable<double> PlayLength { get; set; }
        public Nullable<long> Bytes { get; set; }
        public Nullable<int> ResolutionWidth { get; set; }
        public Nullable<int> ResolutionHeight { get; set; }
        public Nullable<int> LastUserId { get; set; }
        public Nullable<long> IuserId { get; set; }
        public byte Status { get; set; }
        public string SourceFilename { get; set; }
        public Nullable<decimal> Framerate { get; set; }
        public Nullable<byte> AudioChannels { get; set; }
        public Nullable<int> AudioSampleRate { get; set; }
        public Nullable<decimal> ConversionProgress { get; set; }
        public string SourceUrl { get; set; }
        /// <summary>
        /// FileGroupId is the optional key behind the FileGroup navigation, and FileGroup has its
        /// own Files collection of File entities on the other side.
        /// </summary>
        public Nullable<byte> StorageInstanceId { get; set; }
        public Nullable<long> FileGroupId { get; set; }

        public FileGroup FileGroup { get; set; }
        public ICollection<DirectoryFloor> DirectoryFloors { get; set; }
        public ICollection<DirectoryFloor> DirectoryFloorsRotated90 { get; set; }
        public ICollection<DirectoryFloor> DirectoryFloorsRotated180 { get; set; }
        public ICollection<DirectoryFloor> DirectoryFloorsRotated270 { get; set; }
        public ICollection<DirectoryRoom> DirectoryRooms { get; set; }
        /// <summary>
        /// Collections tagged RelatedEntityList give Id, this file's key, as the matching property
        /// and mark the relation as Parent; untagged ones such as DirectoryFloors, DirectoryRooms,
        /// WebComponentConfigs and ParkingClips carry no such mark.
        /// </summary>
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<DirectoryDirection> DirectoryDirections { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<DirectoryOffer> DirectoryOffers { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<DirectoryPartner> DirectoryPartnersLogoEnFiles { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<DirectoryPartner> DirectoryPartnersLogoFrFiles { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<DirectoryPartner> DirectoryPartnersContactEnFiles { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<DirectoryPartner> DirectoryPartnersContactFrFiles { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<ExternalDataClip> ExternalDataClips { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<ExternalDataClip> ExternalDataClipsDataNa { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<FileClip> FileClips { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<TemplateDatasource> TemplateDatasources { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<TemplateFile> TemplateFiles { get; set; }
        public ICollection<WebComponentConfig> WebComponentConfigs { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<MessageItemInputValue> MessageInputValues { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<ClipDynamicInputValue> ClipDynamicInputValues { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<PlayerDisplayTemplateDynamicInputValue> PlayerDisplayModelDynamicInputValues { get; set; }
        public ICollection<PlayerUrgentMessageConfigInputValue> PlayerUrgentMessageConfigInputValues { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<DirectoryTenant> DirectoryTenantsLogoEnFiles { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<DirectoryTenant> DirectoryTenantsLogoFrFiles { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<DirectoryPartner> DirectoryPartnersImageEnFiles { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<DirectoryPartner> DirectoryPartnersImageFrFiles { get; set; }
        public ICollection<ParkingClip> ParkingClips { get; set; }
        [RelatedEntityList(RelationType.Parent, "Id", false)]
        public ICollection<Office365Clip> Office365Clips { get; set; }
        /// <summary>
        /// This is the only collection here marked Child rather than Parent, so its relation
        /// direction differs from all the tagged collections around it.
        /// </summary>
        [RelatedEntityList(RelationType.Child, "Id", false)]
        public ICollection<ExternalDataComponentConfig> ExternalDataComponentConfigs { get; set; }
        /// <summary>
        /// TransportMessageItemContents and TextToSpeechComponentConfigs carry no relation
        /// attribute and are both started empty by the constructor.
        /// </summary>
        public ICollection<TransportMessageItemContent> TransportMessageItemContents { get; set; }
        public ICollection<TextToSpeechComponentConfig> TextToSpeechComponentConfigs { get; set; }
}
