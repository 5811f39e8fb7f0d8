namespace Calvora.Common
{
    /// <summary>
    /// Implicitly numbered from 0; inserting a member changes the numbers of the ones after it.
    /// </summary>
    public enum SaveResultTypes
    {
        Created,
        Updated,
        Failed,
        Batch,
        Skipped
    }

    //used in security related entities
    public enum ObjectPermissionsObjectType
    {
        /// <summary>
        /// PLAYLIST = 4 leaves 3 unused. Later members continue from 5, so DATASOURCE is 13.
        /// </summary>
        NONE, PLAYER, FOLDER, PLAYLIST = 4, CLIP, MESSAGE_COLLECTION, FONTFAMILY, LOGINPROVIDER,
        TRANSPORT_MESSAGE_COLLECTION,
        TRANSPORTDATA_PROVIDER,
        THRESHOLDS_CONFIGURATION,
        ROLE,
        DATASOURCE,
        ACCOUNT_GROUP
    }

    // used in security related entities
    public enum SharePermissions
    {
        /** A share that gives no access. */
        NONE = 0,
        /** A share granting <code>READ</code> access. */
        READ = (1 << 2),
        /** A share granting <code>WRITE</code> access. */
        WRITE = (1 << 1) | READ,
        /** A share granting <code>DELETE</code> access. */
        DELETE = (1 << 0) | WRITE
    }

    /// <summary>
    /// Deleted is 0, the default value.
    /// </summary>
    public enum DeleteResultTypes
    {
        Deleted,
        Conflict,
        Failed,
        NotFound
    }
}
