/*
 * Pairs two templates by id, as a plain class outside the NorleTroEntity hierarchy with its own
 * Id.
 */
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities;

public class LinkedModel
{
    // PK
    public long Id { get; set; }
    public long Template1Id { get; set; }
    public long Template2Id { get; set; }

    // FK
    public Template Template1 { get; set; }
    public Template Template2 { get; set; }
}
