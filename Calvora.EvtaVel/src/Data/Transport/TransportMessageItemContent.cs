/*
 * One language version of a message item: title up to 255 characters, text, language code up to 16
 * characters and an optional media file.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Files;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Transport
{
   public class TransportMessageItemContent : BaseEntity
   {
		[StringLength(16)]
		public string LanguageCode { get; set; }
      public long TransportMessageItemId { get; set; }
      [StringLength(255)]
      public string Title { get; set; }
      public string Text { get; set; }
      /// <summary>
      /// Optional; a null FileId means no media, and the File navigation is resolved from this id
      /// and not serialized.
      /// </summary>
      [FileId]
      [Display(ResourceType = typeof(Resources), Name = "MediaFile")]
      public long? FileId { get; set; }

      [IgnoreDataMember]
      [RelatedEntity(RelationType.Requirement, "FileId")]
      public File File { get; set; }

      [IgnoreDataMember]
      [RelatedEntity(RelationType.Requirement, "TransportMessageItemId")]
      public TransportMessageItem TransportMessageItem { get; set; }
   }
}
