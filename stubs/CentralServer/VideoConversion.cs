// Stands in for the central server's video conversion worker: 052's FFmpegVideoConverter converts each
// file group into a work folder of its own, the outputs are stored in that group's place in the data
// container (filegroups/{guid}/) with their probed codecs and size, and the group becomes Available
// through FileGroupsServices.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using IxraNix = Calvora.DAL.Entities.IxraNix;
using Calvora.EvtaVel.BusinessLayer.FFmpeg;
using Calvora.EvtaVel.BusinessLayer.MediaConversion;
using Calvora.EvtaVel.Files;
using Calvora.ServerFileStore;
using Microsoft.EntityFrameworkCore;
using File = System.IO.File;

namespace CentralServer
{
    public class GroupVideoConverter(string workFolder, IFileStoreManager fileStoreManager, ISessionProvider sessions) : IVideoConverter
    {
        public List<FileGroupVersion> PrepareVersions(FileGroup fileGroup, Size dimensions, decimal frameRate, byte bitDepth, TimeSpan duration,
            byte audioChannels, int audioSampleRate, AccountGroup accountGroup = null) =>
            new FFmpegVideoConverter(workFolder).PrepareVersions(fileGroup, dimensions, frameRate, bitDepth, duration, audioChannels, audioSampleRate, accountGroup);

        public async Task<MediaConversionStatus> StartConversionAsync(string fileSourceUrl, FileGroup fileGroup = null, double? duration = null)
        {
            var guid = fileGroup?.Guid.ToString().ToLower() ?? throw new InvalidOperationException("FileGroup is required");
            var folder = Directory.CreateDirectory(Path.Combine(workFolder, guid)).FullName;
            try
            {
                var status = await new FFmpegVideoConverter(folder).StartConversionAsync(fileSourceUrl, fileGroup, duration).ConfigureAwait(false);
                var container = await fileStoreManager.GetContainerByName(FileStoreBaseContainersName.Data, fileGroup.StorageInstanceId ?? 0).ConfigureAwait(false);
                using var session = sessions.StartSession();
                var context = (IxraNix)session.GetService(typeof(IxraNix));
                foreach (var version in fileGroup.Versions)
                {
                    var output = Path.Combine(folder, version.Name);
                    if (!File.Exists(output)) continue;
                    await using (var stream = File.OpenRead(output))
                        await container.UploadStreamAsync(stream, $"filegroups/{guid}/{version.Name}", version.MimeType).ConfigureAwait(false);
                    // The player picks a version by its codecs and size, as probed from the output.
                    var codecs = (await FFmpegWrapper.GetInfo(output).ConfigureAwait(false)).FirstVideoStream?.GetCodecsInfo();
                    var bytes = new FileInfo(output).Length;
                    await context.FilesGroupsVersions.Where(v => v.FileGroup.Guid == fileGroup.Guid && v.Name == version.Name)
                        .ExecuteUpdateAsync(v => v.SetProperty(p => p.CodecsInfo, codecs).SetProperty(p => p.Bytes, bytes)).ConfigureAwait(false);
                }
                await ((FileGroupsServices)session.GetService(typeof(FileGroupsServices))).UpdateConversionProgressStatus(fileGroup.Guid, 1, FileStatus.Available).ConfigureAwait(false);
                return status;
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
