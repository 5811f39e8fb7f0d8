using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Runtime.Serialization;

using Calvora.Common;
using Calvora.EvtaVel.Display;

namespace Calvora.EvtaVel.Products.Player;

[CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
public class PlayerDisplayScreenshot : BaseEntity
{
   /// <summary>
   /// This Guid forms the stored file name. Two screenshots with the same Guid and extension map to
   /// the same file.
   /// </summary>
   public Guid Guid { get; set; }

   /// <summary>
   /// Player associated with the screenshot
   /// </summary>
   public long PlayerId { get; set; }
   /// <summary>
   /// Excluded from serialization. PlayerId carries the relation.
   /// </summary>
   [IgnoreDataMember]
   [RelatedEntity(RelationType.Parent, "PlayerId")]
   public PlayerDefinition Player { get; set; }

   /// <summary>
   /// Display associated with the screenshot
   /// </summary>
   public long? PlayerDisplayId { get; set; }
   /// <summary>
   /// Excluded from serialization. It stays null when PlayerDisplayId is null.
   /// </summary>
   [IgnoreDataMember]
   [RelatedEntity(RelationType.Parent, "PlayerDisplayId")]
   public DisplayDefinition PlayerDisplay { get; set; }

   /// <summary>
   /// Screenshot date
   /// </summary>
   public DateTimeOffset DateTime { get; set; }

   public DateTimeOffset ServerTime { get; set; }

   /// <summary>
   /// File extension
   /// </summary>
   [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
   [StringLength(16)]
   public string FileExtension { get; set; }

   /// <summary>
   /// Rotation in degrees
   /// </summary>
   [Range(0, 359)]
   public int Rotation { get; set; }

   /// <summary>
   /// Content of the screenshot
   /// </summary>
   public byte[] Content { get; set; }

   /// <summary>
   /// Content of the screenshot, not a database field
   /// </summary>
   [IgnoreDataMember]
   public Stream ContentStream { get; set; }

   /// <summary>
   /// Site name, not a database field
   /// </summary>
   [ReadOnly(true)]
   public string SiteName { get; set; }

   /// <summary>
   /// Player description, not a database field
   /// </summary>
   [ReadOnly(true)]
   public string PlayerDescription { get; set; }

   /// <summary>
   /// Relative URL path to the file
   /// </summary>
   [ReadOnly(true)]
   public string ContentUrl { get; set; }

   /// <summary>
   /// Identifies the instance of the server that stored the screenshot
   /// </summary>
   public byte StorageInstanceId { get; set; }

   public byte[] Hash { get; set; }

   /// <summary>
   /// Identifies a screenshot requested on demand
   /// </summary>
   public bool OnDemand { get; set; }

   public string GetFileName()
   {
      return GetFileName(Guid, FileExtension);
   }

   /// <summary>
   /// Joins the Guid in its default hyphenated form, a dot and the extension. For example,
   /// "3f2504e0-4f89-11d3-9a0c-0305e82c3301" and "png" give
   /// "3f2504e0-4f89-11d3-9a0c-0305e82c3301.png". An extension that already starts with a dot gives
   /// two dots. A null extension leaves a trailing dot.
   /// </summary>
   public static string GetFileName(Guid guid, string fileExtension)
   {
      return guid.ToString() + "." + fileExtension;
   }
}
