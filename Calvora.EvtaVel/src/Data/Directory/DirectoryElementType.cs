namespace Calvora.EvtaVel.Data.Directory
{
    /// <summary>
    /// The kind of a directory entry, stored as a number.
    /// </summary>
    public enum DirectoryElementType
    {
        Building,
        Category,
        Dock,
        Location,
        Map,
        Offer,
        Partner,
        Person,
        Room,
        Status,
        Supplier,
        Tenant
    }
}
