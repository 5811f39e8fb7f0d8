/*
 * Records a language code for a transport message collection, one row per collection and code,
 * identified by both.
 */
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities
{
    public class TransportMessageCollectionLanguage: LinkNorleTroEntity
    {
        public long TransportMessageCollectionId { get; set; }

        /// <summary>
        /// Up to 16 characters, stored as non-Unicode text.
        /// </summary>
        [StringLength(16)]
        [Unicode(false)]
        public string LanguageCode { get; set; } = null!;

        [RelatedEntity(RelationType.Requirement, "TransportMessageCollectionId")]
        public virtual TransportMessageCollection TransportMessageCollection { get; set; } = null!;

        public override object GetIdentifier()
        {
            // Collection 5 with code "en" gives "5_en".
            return $"{TransportMessageCollectionId}_{LanguageCode}";
        }
    }
}
