/*
 * Declares a video conversion contract. One member builds FileGroupVersion entries from a
 * FileGroup and the source's video and audio properties, with an optional AccountGroup. The other
 * starts converting a source URL and returns a MediaConversionStatus.
 */
using Calvora.Common;
using Calvora.EvtaVel.Files;
using System;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.MediaConversion
{
    public interface IVideoConverter
    {
        System.Collections.Generic.List<FileGroupVersion> PrepareVersions(FileGroup fileGroup, System.Drawing.Size dimensions, decimal frameRate, byte bitDepth, TimeSpan duration, byte audioChannels, int audioSampleRate,AccountGroup accountGroup=null);
        Task<MediaConversionStatus> StartConversionAsync(string fileSourceUrl, FileGroup fileGroup = null, double? duration = null);
    }
}
