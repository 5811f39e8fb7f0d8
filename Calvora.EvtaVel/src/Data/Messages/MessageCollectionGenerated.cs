namespace Calvora.EvtaVel.Data.Messages
{
    /// <summary>
    /// Whether a message collection was made by hand (0) or generated for an instant message.
    /// </summary>
    public enum MessageCollectionGenerated
    {
        NotGenerated = 0,
        InstantMessageGenerated = 1
    }
}
