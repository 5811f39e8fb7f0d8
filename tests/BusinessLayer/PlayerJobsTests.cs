/*
 * Covers player-side jobs of the business layer. These include building a display's definition
 * from the local database and keeping it current while an update is saved, and listing player
 * commands until their results mark them done. Other tests cover picking entity updates since a
 * date, uploading and copying files with conversions, finding a template data group, and storing a
 * sanitised template icon. Each test gets a fresh BusinessLayerFixture whose container also
 * registers the FFmpeg video converter, the LibVips image converter and the FFmpeg thumbnail
 * provider. SeedPlayerAsync lays down the rows the player and file tests build on, and
 * SeedDisplayAsync adds a display wired through a template zone to a playlist. The static
 * FileRepository.UseIdAsFileName switch is read when the instance is built and put back in
 * Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Files;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.MediaConversion;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.BusinessLayer.Repositories;
using Calvora.EvtaVel.BusinessLayer.Templates;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Iplayer.ModelDefinition;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Products.Player;
using Calvora.ServerFileStore;
using Calvora.ServerFileStore.FileSystem;
using Calvora.EvtaVel.Template;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using DalEntities = Calvora.DAL.Entities;
using EntityState = Calvora.Common.EntityState;
using File = System.IO.File;
using PlayerCommand = Calvora.EvtaVel.Products.Player.PlayerCommand;

namespace Program.Tests.BusinessLayer
{
    public class PlayerJobsTests : IDisposable
    {
        /// <summary>
        /// Static, so one temp folder serves every instance; a video upload writes its HD version
        /// here, and the upload test looks for it.
        /// </summary>
        private static readonly string conversions = Directory.CreateTempSubdirectory("conversions").FullName;
        /// <summary>
        /// The converters registered here are the real ones, so the upload tests run actual image
        /// and video conversions.
        /// </summary>
        private readonly BusinessLayerFixture fixture = new BusinessLayerFixture(s => s
            .AddSingleton<IVideoConverter>(new FFmpegVideoConverter(conversions))
            .AddSingleton<IImageConverter, LibVipsImageConverter>()
            .AddSingleton<IVideoThumbnailProvider, Calvora.EvtaVel.BusinessLayer.FFmpeg.FFmpegWrapper>());

        /// <summary>
        /// UseIdAsFileName is static and the csv copy test changes it. The value read here when the
        /// instance is built is restored in Dispose, so later tests see it unchanged.
        /// </summary>
        private readonly bool naming = FileRepository.UseIdAsFileName;

        public void Dispose()
        {
            FileRepository.UseIdAsFileName = naming;
            fixture.Dispose();
        }

        /// <summary>
        /// The ids are fixed because later seeds and calls refer to them: player 1 for commands and
        /// updates, and data group 4 for files, playlists and templates.
        /// </summary>
        private Task SeedPlayerAsync() => fixture.SeedAsync(new DalEntities.GroupAccount { Id = 3, Name = "Account" }, new DalEntities.Site { Id = 2, GroupAccountId = 3, Name = "Site" },
            new DalEntities.Player { Id = 1, SiteId = 2, Description = "Player" }, new DalEntities.DataGroup { Id = 4, GroupAccountId = 3, Name = "Media", GroupType = "OTHER" });

        /// <summary>
        /// Fails the test with the save's exception text when the result is Failed; any other
        /// result type passes.
        /// </summary>
        private static async Task Saved(Task<SaveResult> save)
        {
            var result = await save;
            Assert.True(result.Result != SaveResultTypes.Failed, result.Exception?.ToString());
        }

        /// <summary>
        /// Display "Left" of player 1, its template's zone playing playlist "Lobby" of a video and a web page.
        /// </summary>
        private async Task<(DisplayDefinition, PlaylistDefinition)> SeedDisplayAsync(IServiceProvider sp)
        {
            await SeedPlayerAsync();
            // File 7 is seeded as a raw video row in group 4 so that the MediaClip below can point
            // at it by FileId.
            await fixture.SeedAsync(new DalEntities.File { Id = 7, DataGroupId = 4, Filename = "video.mp4", SourceFilename = "video.mp4", FileType = (int)FileType.Video });
            var players = sp.GetRequiredService<PlayersServices>();
            var templates = sp.GetRequiredService<TemplatesServices>();
            var playlists = sp.GetRequiredService<PlaylistServices>();
            var display = new DisplayDefinition { Name = "Left", PlayerId = 1 };
            // The definition's Playlist element has the id Zone, the same name the
            // TemplateComponent below gets.
            var template = new TemplateDefinition { Name = "Full", Width = 1920, Height = 1080, DataGroupId = 4, Definition = "<Model><Playlist><Id>Zone</Id><Depth>1</Depth></Playlist></Model>" };
            // The display and the template are saved first because the component and the link
            // below take their ids.
            await Saved(players.SaveDisplayAsync(display));
            await Saved(templates.SaveTemplateAsync(template));
            var zone = new TemplateComponent { Name = "Zone", TemplateId = template.Id };
            var playlist = new PlaylistDefinition { Name = "Lobby", DataGroupId = 4 };
            await Saved(templates.SaveTemplateComponentAsync(zone));
            await Saved(playlists.SavePlaylistAsync(playlist));
            await Saved(playlists.SaveClipAsync(new MediaClip { PlaylistId = playlist.Id, ClipTitle = "Video", FileId = 7, PlayLength = 10 }));
            await Saved(playlists.SaveClipAsync(new WebPageClip { PlaylistId = playlist.Id, ClipTitle = "Menu", Url = "http://127.0.0.1/menu", PlayLength = 10 }));
            // The link ties the display to the template, and the link playlist then places the
            // playlist in the template's zone. The definition test relies on this chain to reach
            // both clips.
            var link = new DisplayTemplateLink { DisplayId = display.Id, TemplateId = template.Id };
            await Saved(players.SaveDisplayTemplateLinkAsync(link));
            await Saved(players.SaveDisplayTemplateLinkPlaylistAsync(new DisplayTemplateLinkPlaylist { DisplayLinkId = link.Id, TemplateComponentId = zone.Id, PlaylistId = playlist.Id }));
            return (display, playlist);
        }

        [Fact]
        public async Task Display_definition_is_built_from_the_local_database_with_its_clips()
        {
            using var scope = fixture.Container.CreateScope();
            var sp = scope.ServiceProvider;
            var (display, _) = await SeedDisplayAsync(sp);

            // CreateInstance resolves the constructor's services from sp and takes the PlayerInfo
            // from the extra argument.
            var provider = ActivatorUtilities.CreateInstance<DefinitionProvider>(sp, new PlayerInfo());
            var definition = await provider.GetPlayerDefinitionAsync(display.Id, new IplayerFilePath());
            var json = new StringWriter();
            // The definition is checked as JSON text: the web clip's title and URL and the video's
            // file name must all appear in it.
            definition.SerializeToJsonStream(json);
            Assert.Contains("\"Menu\"", json.ToString());
            Assert.Contains("http://127.0.0.1/menu", json.ToString());
            Assert.Contains("video.mp4", json.ToString());
            Assert.NotNull(await provider.GetPlayerDataAsync(display.Id, false, new IplayerFilePath()));
        }

        /// <summary>
        /// The player's definition provider, whose read of a display, once done, waits until the test lets it go.
        /// </summary>
        public sealed class HeldDefinitionProvider(IRepositoryProvider repositories, IFilenameProvider filenames, PlayerInfo playerInfo, IServiceProvider services, PlayersServices players, PlayerCommandsServices commands)
            : DefinitionProvider(repositories, filenames, playerInfo, services, players, commands)
        {
            /// <summary>
            /// Read completes once the base read of the display is done. Release holds that read
            /// until the test completes it, so the test can save an update while a definition is
            /// mid-build.
            /// </summary>
            public readonly TaskCompletionSource Read = new(), Release = new();

            protected override async Task<DisplayDefinition> GetDisplayAsync(long displayId)
            {
                var display = await base.GetDisplayAsync(displayId);
                // TrySetResult does not throw when Read is already complete, so reads after the
                // first one pass; by then Release is complete too and they return at once.
                Read.TrySetResult();
                await Release.Task;
                return display;
            }
        }

        [Fact]
        public async Task Definition_built_while_an_update_is_saved_shows_the_update_once_it_is_saved()
        {
            using var scope = fixture.Container.CreateScope();
            var sp = scope.ServiceProvider;
            var (display, playlist) = await SeedDisplayAsync(sp);
            var provider = ActivatorUtilities.CreateInstance<HeldDefinitionProvider>(sp, new PlayerInfo());

            // A page asks for the definition; while it is built from what was read, the playlist's update is saved and
            // its notification clears the cache.
            var building = provider.GetPlayerDefinitionAsync(display.Id, new IplayerFilePath());
            // The rename below is saved only after the display has been read and while the
            // definition is still held.
            await provider.Read.Task;
            (playlist.Name, playlist.EntityState) = ("Lobby, renamed", EntityState.Modified);
            await Saved(sp.GetRequiredService<PlaylistServices>().SavePlaylistAsync(playlist));
            // Invalidation starts while the build is still held; the build is then released, and
            // both are awaited together. The later request must show the renamed playlist, not a
            // definition built from the earlier read.
            var invalidation = provider.InvalidateCacheAsync();
            provider.Release.SetResult();
            await Task.WhenAll(building, invalidation);

            var json = new StringWriter();
            (await provider.GetPlayerDefinitionAsync(display.Id, new IplayerFilePath())).SerializeToJsonStream(json);
            Assert.Contains("\"Lobby, renamed\"", json.ToString());
        }

        [Fact]
        public async Task Command_for_a_player_is_listed_until_its_result_marks_it_done()
        {
            await SeedPlayerAsync();
            using var scope = fixture.Container.CreateScope();
            var commands = scope.ServiceProvider.GetRequiredService<PlayerCommandsServices>();
            // Added marks the command as new, so the save reports Created.
            var command = new PlayerCommand { PlayerId = 1, CommandType = "Reboot", EntityState = EntityState.Added };
            Assert.Equal(SaveResultTypes.Created, (await commands.SavePlayerCommandAsync(command)).Result);
            Assert.Equal("Reboot", Assert.Single(await commands.GetIwatchCommandsForPlayerAsync(1, true)).CommandType);

            var result = new PlayerCommandResult { PlayerCommandId = command.Id, DateTime = DateTimeOffset.UtcNow, ResultCode = 0, EntityState = EntityState.Added };
            await Saved(commands.SaveCommandResultAsync(result, PlayerCommandState.Done));
            // With true, the list drops the command once its result marks it Done; without the
            // flag, the command is still returned with its one result.
            Assert.Empty(await commands.GetIwatchCommandsForPlayerAsync(1, true));
            Assert.Single(Assert.Single(await commands.GetIwatchCommandsForPlayerAsync(1)).Results);
        }

        [Fact]
        public async Task Updates_since_a_date_include_deletions_and_those_stamped_up_to_an_hour_before_it()
        {
            await SeedPlayerAsync();
            // Update 5 is stamped 10 minutes before since, 6 is a deletion one minute after, and 7
            // is two hours before. The test expects 5 and 6 only: a stamp within the hour before
            // since counts, and two hours before does not.
            var since = new DateTimeOffset(2030, 1, 7, 12, 0, 0, TimeSpan.Zero);
            // Each update carries a PlayerEntityUpdate for player 1 with the same stamp, tying it
            // to that player.
            DalEntities.EntityUpdate Update(string id, DateTimeOffset at, EntityState operation) => new() { Name = typeof(PlaylistDefinition).FullName, Identifier = id,
                LastUpdate = at, Operation = (byte)operation, PlayerEntityUpdates = { new DalEntities.PlayerEntityUpdate { PlayerId = 1, LastUpdate = at } } };
            await fixture.SeedAsync(Update("5", since.AddMinutes(-10), EntityState.Modified), Update("6", since.AddMinutes(1), EntityState.Deleted), Update("7", since.AddHours(-2), EntityState.Modified));
            using var scope = fixture.Container.CreateScope();

            var updates = await scope.ServiceProvider.GetRequiredService<PlayersServices>().GetLastEntityUpdatesForPlayerAsync(1, since);
            Assert.Equal(new[] { "5", "6" }, updates.Select(u => u.Identifier.ToString()).OrderBy(i => i));
        }

        [Fact]
        public async Task Uploaded_image_and_video_are_stored_with_their_converted_versions()
        {
            await SeedPlayerAsync();
            var video = Path.Combine(fixture.Dir, "clip.mp4");
            // ffmpeg must be on the path. Its lavfi sources make a one-second 160x120 test video
            // with a sine tone, so the width the assert expects is known.
            var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", $"-loglevel error -y -f lavfi -i testsrc=duration=1:size=160x120:rate=10 -f lavfi -i sine=duration=1 -pix_fmt yuv420p -c:a aac {video}"));
            // The wait lets ffmpeg finish writing before the file is opened.
            ffmpeg.WaitForExit();
            var image = Path.Combine(fixture.Dir, "pattern.png");
            // A single 320x240 frame is written as the PNG to upload.
            Process.Start(new ProcessStartInfo("ffmpeg", $"-loglevel error -y -f lavfi -i testsrc=size=320x240 -frames:v 1 {image}")).WaitForExit();
            using var scope = fixture.Container.CreateScope();
            var files = scope.ServiceProvider.GetRequiredService<FilesServices>();

            // One SaveResults collects the errors of both uploads, and its messages become the
            // failure text when a save returns null.
            var errors = new SaveResults<Calvora.EvtaVel.Files.File>();
            var savedImage = await files.SaveFileAsync("pattern.png", File.OpenRead(image), 4, results: errors);
            Assert.True(savedImage != null, string.Join(", ", errors.Errors.Select(e => e.Message)));
            // The image is typed as Image with the 320 width of the generated frame.
            Assert.Equal((FileType.Image, 320), (savedImage.FileType, savedImage.ResolutionWidth));
            // The image's file group must hold a webp version made by the image converter.
            Assert.Contains(savedImage.FileGroup.Versions, v => v.MimeType == "image/webp");
            var savedVideo = await files.SaveFileAsync("clip.mp4", File.OpenRead(video), 4, results: errors);
            Assert.True(savedVideo != null, string.Join(", ", errors.Errors.Select(e => e.Message)));
            Assert.Equal((FileType.Video, 160), (savedVideo.FileType, savedVideo.ResolutionWidth));
            Assert.Contains(savedVideo.FileGroup.Versions, v => v.Name == FFmpegVideoConverter.HD_VERSION_NAME);
            // The HD version is expected as a file named after HD_VERSION_NAME directly in the
            // static conversions folder.
            Assert.True(File.Exists(Path.Combine(conversions, FFmpegVideoConverter.HD_VERSION_NAME)));
            Assert.NotNull(await files.GetFileContent(savedVideo.Id));
        }

        [Fact]
        public async Task Copy_of_an_uploaded_image_has_the_content_of_its_file_group()
        {
            await SeedPlayerAsync();
            var image = Path.Combine(fixture.Dir, "pattern.png");
            Process.Start(new ProcessStartInfo("ffmpeg", $"-loglevel error -y -f lavfi -i testsrc=size=320x240 -frames:v 1 {image}")).WaitForExit();
            using var scope = fixture.Container.CreateScope();
            var files = scope.ServiceProvider.GetRequiredService<FilesServices>();
            var saved = await files.SaveFileAsync("pattern.png", File.OpenRead(image), 4);

            // The copy goes into the same data group 4; its new id comes back in
            // result.Identifier.
            var (result, _) = await files.CopyFileAsync(saved.Id, 4, false);

            using var content = (await files.GetFileContent((long)result.Identifier, true))?.Stream;
            // The copy's content, read with true as the second argument, must have the same byte
            // length as the source PNG.
            Assert.Equal(new FileInfo(image).Length, content?.Length);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task Copy_of_an_uploaded_csv_file_has_its_content(bool storedById)
        {
            await SeedPlayerAsync();
            // The player (IclientCore) stores a file as "<id>.<extension>", the server as "<id>_<name>".
            FileRepository.UseIdAsFileName = storedById;
            using var scope = fixture.Container.CreateScope();
            var files = scope.ServiceProvider.GetRequiredService<FilesServices>();
            // The u8 literal gives the UTF-8 bytes of a two-line CSV.
            var saved = await files.SaveFileAsync("rates.csv", new MemoryStream("a,b\n1,2\n"u8.ToArray()), 4);

            var (result, _) = await files.CopyFileAsync(saved.Id, 4, false);

            using var content = (await files.GetFileContent((long)result.Identifier))?.Stream;
            // The copy's content must match the uploaded text exactly under either naming scheme.
            Assert.Equal("a,b\n1,2\n", await new StreamReader(content).ReadToEndAsync());
        }

        [Fact]
        public async Task Template_folder_is_found_by_id_through_the_template_service()
        {
            // Data group 6 is of type templates and belongs to account 3; no player is needed
            // here.
            await fixture.SeedAsync(new DalEntities.GroupAccount { Id = 3, Name = "Account" }, new DalEntities.DataGroup { Id = 6, GroupAccountId = 3, Name = "Layouts", GroupType = "templates" });
            using var scope = fixture.Container.CreateScope();

            Assert.Equal("Layouts", (await scope.ServiceProvider.GetRequiredService<TemplatesServices>().GetDataGroup(6))?.Name);
        }

        /// <summary>A file as the web form hands it on.</summary>
        private sealed class Upload(string fileName, byte[] body) : Calvora.EvtaVel.BusinessLayer.Common.IFormFile
        {
            /// <summary>
            /// The content type is fixed to svg whatever the file name; only FileName and body vary
            /// between uses.
            /// </summary>
            public string ContentType => "image/svg+xml";
            public string ContentDisposition => null;
            public long Length => body.Length;
            public string Name => "file";
            public string FileName => fileName;
            /// <summary>
            /// Each call returns a new stream over the same bytes, so the body can be read more
            /// than once.
            /// </summary>
            public Stream OpenReadStream() => new MemoryStream(body);
            public void CopyTo(Stream target) => target.Write(body);
            public Task CopyToAsync(Stream target, System.Threading.CancellationToken cancellationToken = default) => target.WriteAsync(body, cancellationToken).AsTask();
        }

        [Fact]
        public async Task Template_icon_uploaded_as_svg_with_a_capital_extension_is_stored_sanitised()
        {
            await fixture.SeedAsync(new DalEntities.Template { Id = 5, Name = "Lobby", Guid = Guid.NewGuid() });
            // The icon container is added to the store from the root container before the scope is
            // created, pointing at a folder under the fixture's directory.
            var store = fixture.Container.GetRequiredService<IFileStoreManager>();
            var folder = Directory.CreateDirectory(Path.Combine(fixture.Dir, "icons")).FullName;
            store.AddContainer(new FileSystemContainer(FileStoreBaseContainersName.TemplateIcons, folder, store));
            using var scope = fixture.Container.CreateScope();
            var templates = scope.ServiceProvider.GetRequiredService<TemplatesServices>();
            // A nested svg element is one the sanitising drops.
            var svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"40\" height=\"40\"><rect width=\"40\" height=\"40\" fill=\"red\"/><svg width=\"10\" height=\"10\"/></svg>"u8.ToArray();

            // The file name ends in .SVG in capitals.
            await templates.UploadTemplateIconAsync(5, new Upload("Logo.SVG", svg));

            // The icon is read back as 5.SVG: the template id with the upload's extension kept in
            // capitals.
            var stored = await new StreamReader(await templates.GetTemplateIconContentAsync("5.SVG", 1)).ReadToEndAsync();
            Assert.Contains("<rect", stored);
            // The outer rect stays, while the nested svg, the only element with width 10, is gone.
            Assert.DoesNotContain("width=\"10\"", stored);
        }
    }
}
