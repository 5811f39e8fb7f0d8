/*
 * Exercises the business layer against a local database built by BusinessLayerFixture.
 * Repositories, resolved per type through IRepositoryProvider, create, batch, read, update and
 * delete entities. EvvavioBaseServices.CheckAccessToEntityAsync allows or refuses access for
 * player and user identities. EvvavioScheduler turns a start time and a recurrence rule into a
 * Quartz trigger. A registered cleanup job, run through the scheduler, removes files from the
 * fixture's data folder. Tests that need stored rows seed them first, then resolve services in a
 * DI scope of the fixture's container, so each check reads what the earlier steps wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.BusinessLayer.Scheduler.Job;
using Calvora.EvtaVel.Products.Player;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using Quartz.Impl;
using Xunit;
using File = System.IO.File;
using Schedule = Calvora.EvtaVel.Data.Schedule.Schedule;
using Thresholds = Calvora.EvtaVel.Alerts.ThresholdsConfiguration;
using Threshold = Calvora.EvtaVel.Alerts.ThresholdsConfigurationThreshold;
using AlertCode = Calvora.EvtaVel.Alerts.AlertCode;

namespace Program.Tests.BusinessLayer
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own fixture and Dispose
    /// releases it when that test ends.
    /// </summary>
    public class RepositoriesAndRulesTests : IDisposable
    {
        /// <summary>
        /// CleanUselessFilesJob is added to the container so that, with a QuartzJobFactory over
        /// this container, Quartz can build the job when the scheduler runs it.
        /// </summary>
        private readonly BusinessLayerFixture fixture = new BusinessLayerFixture(s => s.AddTransient<CleanUselessFilesJob>());

        public void Dispose() => fixture.Dispose();

        [Fact]
        public async Task Repository_persists_in_a_batch_reads_updates_and_deletes_through_the_mapped_local_database()
        {
            // Seeds the account, site and player that both schedules point to through
            // AccountGroupId 3 and PlayerId 1.
            await fixture.SeedAsync(new GroupAccount { Id = 3, Name = "Account" }, new Site { Id = 2, GroupAccountId = 3, Name = "Site" }, new Calvora.DAL.Entities.Player { Id = 1, SiteId = 2, Description = "Player" });
            using var scope = fixture.Container.CreateScope();
            // One repository for the base Schedule type serves both schedule subtypes; the read
            // back checks that each row returns as the subtype it was saved as.
            var repository = scope.ServiceProvider.GetRequiredService<IRepositoryProvider>().GetRepository(typeof(Schedule));
            var opening = new Calvora.EvtaVel.Data.Schedule.PlayerDisplayOnOffSchedule { AccountGroupId = 3, PlayerId = 1, Name = "Opening", Timezone = "UTC", EntityState = EntityState.Added };
            var upgrades = new Calvora.EvtaVel.Data.Schedule.PlayerUpgradeSchedule { AccountGroupId = 3, PlayerId = 1, Name = "Upgrades", Timezone = "UTC", EntityState = EntityState.Added };

            // Both saves go between BeginBatch and EndBatch, and the test reads the ids only after
            // EndBatch has completed.
            repository.BeginBatch();
            await repository.PersistAsync(opening, null);
            await repository.PersistAsync(upgrades, null);
            await repository.EndBatch();

            var both = await repository.GetByListAsync(new object[] { opening.Id, upgrades.Id });
            // The expected order assumes the schedule persisted first gets the lower identifier,
            // so the display on/off schedule sorts before the upgrade one.
            Assert.Equal(new[] { typeof(Calvora.EvtaVel.Data.Schedule.PlayerDisplayOnOffSchedule), typeof(Calvora.EvtaVel.Data.Schedule.PlayerUpgradeSchedule) }, both.OrderBy(s => s.GetIdentifier()).Select(s => s.GetType()));
            opening.Name = "Opening hours";
            // The state is set to Modified before saving again, and the result must then be
            // Updated rather than Created.
            opening.EntityState = EntityState.Modified;
            Assert.Equal(SaveResultTypes.Updated, (await repository.PersistAsync(opening, null)).Result);
            Assert.Equal("Opening hours", ((Schedule)await repository.GetAsync(opening.Id)).Name);
            // After a Deleted result, GetAsync on the same id is expected to return null.
            Assert.Equal(DeleteResultTypes.Deleted, (await repository.DeleteAsync(upgrades)).Result);
            Assert.Null(await repository.GetAsync(upgrades.Id));
        }

        [Fact]
        public async Task Thresholds_configuration_is_created_then_saved_with_one_threshold_removed_and_one_added()
        {
            await fixture.SeedAsync(new GroupAccount { Id = 3, Name = "Account" });
            // Each call runs in a new DI scope, so the read, the update and the final check never
            // share a scope with the save that created the configuration.
            async Task<T> InScope<T>(Func<IRepository<IBaseEntity>, Task<T>> call)
            {
                using var scope = fixture.Container.CreateScope();
                return await call(scope.ServiceProvider.GetRequiredService<IRepositoryProvider>().GetRepository(typeof(Thresholds)));
            }
            // Created with two thresholds and no EntityState set; the result must still be
            // Created, and its Identifier is used to read the configuration back.
            var created = await InScope(r => r.PersistAsync(new Thresholds { Name = "Memory", AccountGroupId = 3, Tresholds = { new Threshold { AlertCode = AlertCode.FreeMemory }, new Threshold { AlertCode = AlertCode.FreeHardDisk } } }, null));
            Assert.Equal(SaveResultTypes.Created, created.Result);

            var stored = (Thresholds)await InScope(r => r.GetAsync(created.Identifier));
            // Removes one threshold from the read-back copy and adds another, so saving it must
            // delete one stored child row and insert one.
            stored.Tresholds.RemoveAll(t => t.AlertCode == AlertCode.FreeHardDisk);
            stored.Tresholds.Add(new Threshold { AlertCode = AlertCode.DisplayFrozen });
            Assert.Equal(SaveResultTypes.Updated, (await InScope(r => r.PersistAsync(stored, null))).Result);

            using var check = fixture.Container.CreateScope();
            // Reads the threshold rows straight from the data context, sorted by numeric alert
            // code: exactly the kept code and the added one must remain, with no leftover
            // FreeHardDisk row.
            var codes = check.ServiceProvider.GetRequiredService<IxraNix>().Set<ThresholdsConfigurationThreshold>().Select(t => t.AlertCode).OrderBy(c => c).ToList();
            Assert.Equal(new[] { (int)AlertCode.FreeMemory, (int)AlertCode.DisplayFrozen }, codes);
        }

        [Fact]
        public async Task New_application_session_is_stored_with_its_own_start_date()
        {
            using var scope = fixture.Container.CreateScope();
            var repository = scope.ServiceProvider.GetRequiredService<IRepositoryProvider>().GetRepository(typeof(Calvora.Common.Logging.ApplicationSession));
            // A fixed UTC start time; the save must neither replace it on the object nor store a
            // different value.
            var start = new DateTimeOffset(2024, 5, 1, 8, 0, 0, TimeSpan.Zero);
            var session = new Calvora.Common.Logging.ApplicationSession { Guid = Guid.NewGuid(), StartDate = start, SourceStartDate = start, EntityState = EntityState.Added };

            Assert.Equal(SaveResultTypes.Created, (await repository.PersistAsync(session, null)).Result);
            Assert.Equal(start, session.StartDate);
            Assert.Equal(start, ((Calvora.Common.Logging.ApplicationSession)await repository.GetAsync(session.Id)).StartDate);
        }

        [Fact]
        public async Task Repository_save_after_a_failed_one_stores_only_the_new_entity()
        {
            await fixture.SeedAsync(new GroupAccount { Id = 3, Name = "Account" }, new Site { Id = 2, GroupAccountId = 3, Name = "Site" }, new Calvora.DAL.Entities.Player { Id = 1, SiteId = 2, Description = "Player" });
            using var scope = fixture.Container.CreateScope();
            var repository = scope.ServiceProvider.GetRequiredService<IRepositoryProvider>().GetRepository(typeof(Schedule));
            // AccountGroupId 99 was never seeded, so saving this schedule must fail.
            var orphan = new Calvora.EvtaVel.Data.Schedule.PlayerDisplayOnOffSchedule { AccountGroupId = 99, PlayerId = 1, Name = "Orphan", Timezone = "UTC", EntityState = EntityState.Added };
            var opening = new Calvora.EvtaVel.Data.Schedule.PlayerDisplayOnOffSchedule { AccountGroupId = 3, PlayerId = 1, Name = "Opening", Timezone = "UTC", EntityState = EntityState.Added };

            // The failed save comes first in the same scope; the next save must still succeed and
            // store only the valid schedule.
            Assert.Equal(SaveResultTypes.Failed, (await repository.PersistAsync(orphan, null)).Result);
            Assert.Equal(SaveResultTypes.Created, (await repository.PersistAsync(opening, null)).Result);
            Assert.Equal("Opening", ((Schedule)await repository.GetAsync(opening.Id)).Name);
        }

        [Fact]
        public async Task Player_identity_may_read_its_own_definition_and_not_another_players()
        {
            using var scope = fixture.Container.CreateScope();
            var sp = scope.ServiceProvider;
            // A player identity for player 1 with an empty principal, so no user claims take part
            // in the check.
            var identity = new PlayerIdentity(1, new ClaimsPrincipal(), BusinessLayerFixture.Mapper);
            // Asks for read access to a player definition with the given id; a refusal surfaces as
            // AuthorizationException.
            Task Check(long id) => EvvavioBaseServices.CheckAccessToEntityAsync(new PlayerDefinition { Id = id }, Operations.Read,
                sp.GetRequiredService<IxraNix>(), sp.GetRequiredService<IAuthorizationService>(), identity, sp.GetRequiredService<IRepositoryProvider>());

            await Check(1);
            // Player 1 may read its own definition, but reading the definition of player 2 is
            // refused.
            await Assert.ThrowsAsync<AuthorizationException>(() => Check(2));
        }

        [Fact]
        public async Task Template_editor_may_add_a_font_file_and_not_change_a_stored_one()
        {
            // A stored font file with id 1 for the update case; the font file built in Check has
            // other hash and type values.
            await fixture.SeedAsync(new FontFile { Id = 1, FileHash = "A1", FileType = "truetype" });
            using var scope = fixture.Container.CreateScope();
            var sp = scope.ServiceProvider;
            // A user whose only claim is Templates.EditTemplate.
            var identity = new UserIdentity(1, BusinessLayerFixture.Mapper, new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(UserIdentity.ClaimType, "Templates.EditTemplate") })));
            Task Check(long id, Operations operation) => EvvavioBaseServices.CheckAccessToEntityAsync(new Calvora.Common.Fonts.FontFile { Id = id, FileHash = "B2", FileType = "opentype" }, operation,
                sp.GetRequiredService<IxraNix>(), sp.GetRequiredService<IAuthorizationService>(), identity, sp.GetRequiredService<IRepositoryProvider>());

            // Creating a font file with id 0 passes, while updating the stored id 1 is refused.
            await Check(0, Operations.Create);
            await Assert.ThrowsAsync<AuthorizationException>(() => Check(1, Operations.Update));
        }

        [Fact]
        public async Task Weekly_recurrence_becomes_a_cron_trigger_on_its_days_at_the_start_time()
        {
            // The test only reads back the trigger that Register creates; no job has to run.
            var quartz = await new StdSchedulerFactory().GetScheduler();
            using var scheduler = new EvvavioScheduler(quartz);

            // 7 January 2030 is a Monday; the rule repeats weekly on Monday and Wednesday until 1
            // March 2030 at midnight UTC.
            var key = scheduler.Register(new CleanUselessFilesJobDefinition(), new DateTime(2030, 1, 7, 14, 5, 30), "FREQ=WEEKLY;BYDAY=MO,WE;UNTIL=20300301T000000Z");

            // The returned key is read as group, a dot, then name, and the trigger is looked up
            // under that same key.
            var trigger = (ICronTrigger)await quartz.GetTrigger(new TriggerKey(key.Split('.')[1], key.Split('.')[0]));
            // Quartz cron fields are seconds, minutes, hours, day of month, month and day of week,
            // with Sunday as 1: 30 5 14 comes from the start time, ? fills the day of month, and
            // MO and WE become 2 and 4.
            Assert.Equal("30 5 14 ? * 2,4", trigger.CronExpressionString);
            // UNTIL becomes the end time of the trigger, in UTC.
            Assert.Equal(new DateTimeOffset(2030, 3, 1, 0, 0, 0, TimeSpan.Zero), trigger.EndTimeUtc);
        }

        [Fact]
        public async Task Weekly_recurrence_without_days_fires_on_the_start_weekday()
        {
            var quartz = await BusinessLayerFixture.NewQuartzAsync();
            using var scheduler = new EvvavioScheduler(quartz);

            var key = scheduler.Register(new CleanUselessFilesJobDefinition(), new DateTime(2030, 1, 7, 14, 5, 30), "FREQ=WEEKLY");

            var trigger = (ICronTrigger)await quartz.GetTrigger(new TriggerKey(key.Split('.')[1], key.Split('.')[0]));
            // With no BYDAY, the weekday of the start is used, so the Monday start gives 2.
            Assert.Equal("30 5 14 ? * 2", trigger.CronExpressionString);
        }

        [Fact]
        public async Task Minutely_and_daily_recurrences_with_an_interval_fire_once_per_interval_from_the_start()
        {
            var quartz = await BusinessLayerFixture.NewQuartzAsync();
            using var scheduler = new EvvavioScheduler(quartz);
            // Tomorrow at 14:05:30 local time, so the first fire time lies in the future and
            // equals the start itself.
            var start = DateTime.Today.AddDays(1).AddHours(14).AddMinutes(5).AddSeconds(30);

            // Both rules are registered on the same scheduler, each under its own returned key.
            foreach (var (rule, interval) in new[] { ("FREQ=MINUTELY;INTERVAL=5", TimeSpan.FromMinutes(5)), ("FREQ=DAILY;INTERVAL=2", TimeSpan.FromDays(2)) })
            {
                var key = scheduler.Register(new CleanUselessFilesJobDefinition(), start, rule);
                var trigger = await quartz.GetTrigger(new TriggerKey(key.Split('.')[1], key.Split('.')[0]));
                var first = trigger.GetNextFireTimeUtc().Value;
                // The first fire is the start, and the next is one interval later: 14:10:30 for
                // every 5 minutes, or 14:05:30 two days later for every 2 days.
                Assert.Equal(start, first.LocalDateTime);
                Assert.Equal(start + interval, trigger.GetFireTimeAfter(first).Value.LocalDateTime);
            }
        }

        [Fact]
        public async Task Recurrence_that_never_fires_before_its_end_is_refused_instead_of_given_a_key()
        {
            var quartz = await BusinessLayerFixture.NewQuartzAsync();
            using var scheduler = new EvvavioScheduler(quartz);

            // A coming Monday: no Friday comes before the rule ends that Wednesday.
            var monday = DateTime.Today.AddDays(8 - (int)DateTime.Today.DayOfWeek).AddHours(14);
            // 8 minus the weekday number puts monday 2 to 8 days ahead: a Sunday (0) adds 8 and a
            // Saturday (6) adds 2. UNTIL is two days later, that Wednesday at 00:00 UTC, so the
            // Friday rule has no fire time and Register must throw SchedulerException.
            Assert.Throws<SchedulerException>(() => scheduler.Register(new CleanUselessFilesJobDefinition(), monday, $"FREQ=WEEKLY;BYDAY=FR;UNTIL={monday.AddDays(2):yyyyMMdd}T000000Z"));
        }

        [Fact]
        public async Task Clean_useless_files_job_run_by_the_scheduler_deletes_stored_files_no_record_uses()
        {
            // No stored record uses 12.mp4, so the job must delete it, while notes.txt must stay.
            var data = Path.Combine(fixture.Dir, "data");
            File.WriteAllText(Path.Combine(data, "12.mp4"), "unused");
            File.WriteAllText(Path.Combine(data, "notes.txt"), "not a file record");
            var quartz = await new StdSchedulerFactory().GetScheduler();
            // Jobs are built from the fixture's container, which needs the CleanUselessFilesJob
            // registration above.
            quartz.JobFactory = new QuartzJobFactory(fixture.Container);
            using var scheduler = new EvvavioScheduler(quartz);

            // The null rule is cast so that the call binds to the overload that takes a recurrence
            // string; the job gets no recurrence and starts now.
            scheduler.Register(new CleanUselessFilesJobDefinition(), DateTime.Now, (string)null);

            // The job runs on a Quartz thread, so the test polls every 100 ms, up to 100 times
            // (about 10 seconds), and stops as soon as the file is gone.
            for (var i = 0; i < 100 && File.Exists(Path.Combine(data, "12.mp4")); i++) await Task.Delay(100);
            Assert.False(File.Exists(Path.Combine(data, "12.mp4")));
            Assert.True(File.Exists(Path.Combine(data, "notes.txt")));
        }
    }
}
