using Calvora.Common.Hardware.Display;
using Calvora.EvtaVel.Display;

namespace Calvora.EvtaVel.Iwatch
{
    /// <summary>
    /// Numbering starts at 1. The name is the same as Microsoft.Extensions.Logging.LogLevel, so
    /// files importing both namespaces must qualify it.
    /// </summary>
    public enum LogLevel
    {
        Debug = 1,
        Info = 2,
        Warn = 3,
        Error = 4
    }

    public enum ImageFormat
    {
        JPG,
        PNG,
        WEBP
    }

    public enum IWatchEventSource
    {
        /// <summary> No se ha setteado el origen del evento </summary>
        Undefined,
        /// <summary> El evento proviene del Scheduler. Ej: puesto en marcha el dispositivo </summary>
        Scheduler,
        /// <summary> El evento se ha creado por petición del usuario. Ej: cambio de opción del menú</summary>
        OnDemand,
        /// <summary> El evento lo crea el propio iwatch (núcleo o plugin), sin petición externa </summary>
        Internal
    }
}
