/*
 * Holds one language code, at most 16 non-Unicode characters, for a group account;
 * GroupAccount.BeforeTrackAsync matches these rows by LanguageCode.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities;

public class GroupAccountLanguage : LinkNorleTroEntity
{
    [Unicode(false)]
    [Required]
    [StringLength(16)]
    public string LanguageCode { get; set; } = null!;
    public bool IsMain { get; set; }

    public long GroupAccountId { get; set; }
    public GroupAccount GroupAccount { get; set; } = null!;
}
