namespace Calvora.DAL.Entities
{
    /// <summary>
    /// Stop filter of a transport component, the component counterpart of <see cref="TransportClipStopFilter"/>.
    /// </summary>
    public class TransportComponentStopFilter : NorleTroEntity
    {
        public long TransportComponentId { get; set; }

        public string Stopkey { get; set; }
    }
}
