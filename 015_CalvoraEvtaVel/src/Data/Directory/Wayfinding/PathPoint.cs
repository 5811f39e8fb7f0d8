namespace Calvora.EvtaVel.Data.Directory.Wayfinding
{
    /// <summary>
    /// A point of a map's wayfinding paths; locations point at one by its id.
    /// </summary>
    public class PathPoint : BaseEntity
    {
        public long id { get; set; }
    }
}
