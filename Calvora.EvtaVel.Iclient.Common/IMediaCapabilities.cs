using System.Threading.Tasks;
using Calvora.EvtaVel.Files;

namespace Calvora.EvtaVel.Iclient.Common;

/// <summary>
/// What the player's browser can play, after the browser's Media Capabilities API.
/// </summary>
public interface IMediaCapabilities
{
    Task<MediaCapabilitiesDecodingInfo> DecodingInfo(MediaDecodingConfiguration configuration);

    Task<MediaCapabilitiesEncodingInfo> EncodingInfo(MediaEncodingConfiguration configuration);

    /// <summary>
    /// Whether a version that is not a video (image, PDF, audio) can be shown.
    /// </summary>
    bool ValidateFileVersion(FileGroupVersion version);
}
