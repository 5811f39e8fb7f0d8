using System;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Playlist.Clips;

namespace Calvora.EvtaVel.Data
{
    /// <summary>
    /// A data provider. The data methods are found by reflection on the provider's type.
    /// </summary>
    public interface IDataProvider
    {
        void SetConfiguration(DataProviderConfiguration configuration);

        void SetOverrideCurrentTime(DateTimeOffset overrideCurrentTime);
    }

    /// <summary>
    /// A provider of TData for clips of type TClip.
    /// </summary>
    public interface IClipDataProvider<TClip, TData> : IDataProvider where TClip : Clip
    {
    }

    /// <summary>
    /// A provider of TData for template components of type TComponent.
    /// </summary>
    public interface IComponentDataProvider<TComponent, TData> : IDataProvider where TComponent : TemplateComponentConfiguration
    {
    }
}
