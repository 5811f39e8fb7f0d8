/*
 * Checks how the business layer stores playlist clips and schedules, and how it builds schedule
 * data for a clip. Clips saved through PlaylistServices must carry their message collection and
 * their schedule into the database. A message item added at a position must shift the positions of
 * its collection. A weekly schedule entry, loaded locally by the EntitiesCrawler, must turn into
 * this week's occurrences through DefaultScheduleDataProvider.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer.Data.Schedule;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using DalEntities = Calvora.DAL.Entities;
using EntityState = Calvora.Common.EntityState;

namespace Program.Tests.BusinessLayer
{
    public class ScheduleAndMessageClipsTests : IDisposable
    {
        /// <summary>
        /// DefaultScheduleDataProvider is registered because the schedule clip test asks
        /// GetDataForClip for its data by that provider type.
        /// </summary>
        private readonly BusinessLayerFixture fixture = new BusinessLayerFixture(s => s.AddTransient<DefaultScheduleDataProvider>());

        public void Dispose() => fixture.Dispose();

        [Fact]
        public async Task Message_and_schedule_clips_are_saved_with_the_collection_and_schedule_the_crawl_gave_them()
        {
            // Template 5 is the one that both the message collection and the schedule clip refer
            // to.
            await fixture.SeedAsync(new DalEntities.Template { Id = 5, Name = "Data", Guid = Guid.NewGuid() });
            using var scope = fixture.Container.CreateScope();
            var services = scope.ServiceProvider.GetRequiredService<PlaylistServices>();
            var playlist = new PlaylistDefinition { Name = "Lobby", EntityState = EntityState.Added };
            // Saving the playlist gives it the Id that both clips use as PlaylistId.
            await services.SavePlaylistAsync(playlist);
            // Added, as everything the crawl gives a new player is on its first save.
            var clips = new Clip[]
            {
                new MessageClip { PlaylistId = playlist.Id, MessageCollectionId = 1, DisplayAllCollectionMessages = true,
                    MessageCollection = new MessageCollection { Id = 1, Name = "News", TemplateId = 5, EntityState = EntityState.Added, Messages = { new MessageItem { Id = 1, MessageCollectionId = 1, Title = "Welcome", Active = true } } } },
                new ScheduleClip { PlaylistId = playlist.Id, TemplateId = 5, ScheduleId = 2, Schedule = new Schedule { Id = 2, Name = "Opening hours", EntityState = EntityState.Added } },
            };
            foreach (var clip in clips)
            {
                // Each clip is saved on its own; the assert message names the clip type and any
                // exception, so a failure shows which clip broke.
                var result = await services.SaveClipAsync(clip);
                Assert.True(result.Result != SaveResultTypes.Failed, clip.GetType().Name + result.Exception);
            }

            var context = scope.ServiceProvider.GetRequiredService<DalEntities.IxraNix>();
            // SingleAsync needs exactly one row, so the message item and the schedule must each be
            // stored once, through the clips that carried them.
            Assert.Equal("Welcome", (await context.MessageItem.SingleAsync()).Title);
            Assert.Equal("Opening hours", (await context.Schedules.SingleAsync()).Name);
        }

        [Fact]
        public async Task Message_added_to_a_set_at_a_position_takes_it_and_the_set_is_numbered_again()
        {
            // Welcome holds position 1 and Lunch position 2 before the insert.
            await fixture.SeedAsync(new DalEntities.Template { Id = 5, Name = "Data", Guid = Guid.NewGuid() }, new DalEntities.MessageCollection { Id = 1, Name = "News", TemplateId = 5,
                MessageItems = { new DalEntities.MessageItem { Id = 1, Title = "Welcome", Position = 1 }, new DalEntities.MessageItem { Id = 2, Title = "Lunch", Position = 2 } } });
            using var scope = fixture.Container.CreateScope();
            var repository = scope.ServiceProvider.GetRequiredService<IRepositoryProvider>().GetRepository(typeof(MessageItem));

            // Order 1 on the data model maps to the stored Position, so the new item takes
            // position 1 and the existing items move down to 2 and 3.
            await repository.PersistAsync(new MessageItem { MessageCollectionId = 1, Title = "Fire drill", Order = 1, EntityState = EntityState.Added }, null);

            var context = scope.ServiceProvider.GetRequiredService<DalEntities.IxraNix>();
            Assert.Equal(new[] { ("Fire drill", 1), ("Welcome", 2), ("Lunch", 3) }, (await context.MessageItem.OrderBy(m => m.Position).ToListAsync()).Select(m => (m.Title, m.Position)));
        }

        [Fact]
        public async Task Schedule_clip_read_locally_shows_this_weeks_occurrences_of_a_weekly_entry()
        {
            // 6 January 2025 is a Monday; the entry runs from 8:00 to 18:00 every Monday and
            // Wednesday.
            await fixture.SeedAsync(new DalEntities.Schedule { Id = 2, Name = "Opening hours", ScheduleEntries = { new DalEntities.ScheduleEntry { Title = "Open",
                StartDate = new DateTime(2025, 1, 6, 8, 0, 0), EndDate = new DateTime(2025, 1, 6, 18, 0, 0), RecurrenceRule = "FREQ=WEEKLY;BYDAY=MO,WE" } } });
            // The clip asks for the current week, counted from its Monday.
            var clip = new ScheduleClip { ScheduleId = 2, ScheduleLengthType = ScheduleLengthType.CURRENT_WEEK_MONDAY };
            using var session = fixture.StartSession();
            // Loads the schedule of the clip from the local repositories only, without fetching,
            // and skips relations that have no repository.
            await new EntitiesCrawler { AllowFetch = false, IgnoreMissingRepositories = true }.LoadRelatedEntitiesAsync(clip, session.GetService<IRepositoryProvider>());

            // The session and the provider type are passed in, and the result is cast to schedule
            // data of ScheduleEntry.
            var data = (ScheduleClipData<ScheduleEntry>)await BaseDataProvider.GetDataForClip(clip, session, typeof(DefaultScheduleDataProvider));

            var today = DateTime.UtcNow.Date;
            // Steps back to this week's Monday: (DayOfWeek + 6) % 7 is 0 on a Monday, 2 on a
            // Wednesday and 6 on a Sunday; then adds 8 hours for the start of the entry.
            var monday = today.AddDays(-((int)today.DayOfWeek + 6) % 7).AddHours(8);
            Assert.Equal(new[] { monday, monday.AddDays(2) }, data.Scheduling.Entries.Select(e => e.Start));
            // Each occurrence keeps the title and the 10-hour length of the weekly entry.
            Assert.All(data.Scheduling.Entries, e => Assert.Equal(("Open", 10.0), (e.Title, (e.End - e.Start).TotalHours)));
        }
    }
}
