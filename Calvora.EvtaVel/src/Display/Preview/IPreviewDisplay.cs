using System;

namespace Calvora.EvtaVel.Display.Preview
{
    /// <summary>
    /// Something shown in a preview through a dummy display built around it.
    /// </summary>
    public interface IPreviewDisplay
    {
        long DummyDisplayId { get; }

        DateTimeOffset LastUpdate { get; }

        DisplayDefinition GetDisplayDefinition();
    }
}
