/*
 * Holds a preview link for a display, keyed by a random LinkId. GenerateLinkIdAsync creates that
 * LinkId and checks the database to make sure no existing link already uses it.
 */
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Calvora.DAL.Entities;

public partial class PlayerDisplayPreviewLink : NorleTroEntity
{
    [Required]
    [StringLength(200)]
    public string Guid { get; set; }

    [StringLength(64)]
    public string LinkId { get; set; }

    public long? DisplayId { get; set; }
    public DateTimeOffset? ExpirationDate { get; set; }

    [RelatedEntityList(RelationType.Child, "DisplayId")]
    public virtual PlayerDisplay PlayerDisplay { get; set; }

    public static async Task<string> GenerateLinkIdAsync(IxraNix context)
    {
        // 54 characters; i, l, o, I, L, O, 0 and 1 are left out.
        var chars = "abcdefghjkmnpqrstuvwxyzABCDEFGHJKMNPQRSTUVWXYZ23456789".ToCharArray();
        string linkId;
        do
        {
            // 256 random bytes give exactly 4 bytes to each of the 64 characters.
            var data = new byte[256];
            using (var crypto = RandomNumberGenerator.Create())
                crypto.GetBytes(data);
            var result = new StringBuilder(64);
            // Capacity stays 64 because the builder never grows past it, so the loop runs 64
            // times.
            for (var i = 0; i < result.Capacity; i++)
            {
                // Reads bytes i*4 to i*4+3 as one number, and the remainder after dividing by 54
                // picks the character.
                var rnd = BitConverter.ToUInt32(data, i * 4);
                var idx = rnd % chars.Length;

                result.Append(chars[idx]);
            }

            linkId = result.ToString();
        }
        while (await context.PlayerDisplayPreviewLinks.AnyAsync(l => l.LinkId == linkId).ConfigureAwait(false));

        return linkId;
    }
}
