/*
 * Tests MelraRaScheduleDataProvider against a local RecordingServer that answers each path with
 * fixed JSON, and also build LudikScheduleClipData straight from in-memory calendars. In the first
 * test, configuration values set the API base, token URL, credentials and site filter codes.
 * GetResources then gets a token and reads the sites, and each facility and sub-facility becomes a
 * room. GetDataForClipAsync reads the event calendar and turns its events into schedule entries.
 * DateTimeProvider.Now is a static clock that several tests replace, so it is state they share.
 * The server's Requests list keeps one string per call, such as "POST /token".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa;
using Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa.Api;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Playlist.Clips;
using Xunit;

namespace Program.Tests.Extensions
{
    public class MelraRaTests
    {
        [Fact]
        public async Task TokenThenFacilitiesAndReservationsBecomeRoomsAndEntries()
        {
            // The clock is fixed at 08:00 today, so the events at 10:00 and 14:00 both fall later
            // in the current day.
            var day = DateTime.Today;
            DateTimeProvider.Now = () => day.AddHours(8);
            // Builds the JSON for one event of facility 42 that lasts one hour from the given
            // hour. The hour also serves as the event Id, and status is inserted as a raw number.
            string Event(int hour, string status, string name) =>
                $"{{\"StartDateTime\":\"{day.AddHours(hour):s}\",\"EndDateTime\":\"{day.AddHours(hour + 1):s}\",\"FacilityId\":42,\"FacilityEventType\":1,\"Id\":\"{hour}\",\"FacilityEventStatus\":{status},\"Version\":1," +
                $"\"Reservation\":{{\"EventName\":\"{name}\",\"OccupationMode\":0,\"Remark\":\"Lane 2\",\"Version\":1}}}}";
            // The single site holds facility F1 (Id 42) with sub-facility F2 (Id 43). The calendar
            // holds two events, at 14:00 with status 2 and at 10:00 with status 3. The token lasts
            // 3600 seconds, so one token can serve every call.
            using var server = new RecordingServer(new()
            {
                ["/token"] = "{\"access_token\":\"tok\",\"token_type\":\"bearer\",\"expires_in\":3600}",
                ["/api/Reservations/Sites/SiteWithFacilitiesByFilter"] = "{\"ProcessStatus\":0,\"ProcessedEntityList\":[{\"Code\":\"SITE1\",\"Facilities\":[{\"Code\":\"F1\",\"Id\":\"42\",\"NameEN\":\"Pool\",\"ShortNameFR\":\"Piscine\",\"SubFacilities\":[{\"Code\":\"F2\",\"Id\":\"43\",\"NameEN\":\"Lane\"}]}]}]}",
                ["/api/Reservations/Facilities/EventCalendar"] = "{\"ProcessStatus\":0,\"ProcessedEntityList\":[{\"FacilityId\":42,\"FacilityCode\":\"F1\",\"FacilityNameEN\":\"Pool\",\"Version\":1,\"FacilityEvents\":[" +
                    Event(14, "2", "Swim") + "," + Event(10, "3", "Cancelled swim") + "]}]}",
            });
            var log = new ExtensionsLog();
            // The log passed here collects the errors that the last assertion expects to be empty.
            var provider = new MelraRaScheduleDataProvider(GtfsTests.NewCache(log), new HttpClient(), log);
            provider.SetConfiguration(new DataProviderConfiguration
            {
                ConfigurationValues =
                {
                    new DataProviderConfigurationValue { Key = "LudikApiUrl", Value = server.Url + "api/" },
                    new DataProviderConfigurationValue { Key = "LudikTokenUrl", Value = server.Url + "token" },
                    new DataProviderConfigurationValue { Key = "LudikTokenUsername", Value = "user" },
                    new DataProviderConfigurationValue { Key = "LudikTokenPassword", Value = "secret" },
                    new DataProviderConfigurationValue { Key = "LudikFiltersCodes", Value = "SITE1" },
                }
            });

            // The server has no route for anything else, so this call has to reach the token and
            // sites paths.
            var rooms = (await provider.GetResources()).ToList();
            // Rooms come in order, the parent first and then its sub-facility. The sub-facility
            // has no ShortNameFR, so its NameFr is null.
            Assert.Equal(new[] { ("F1", "42", "Pool", "Piscine"), ("F2", "43", "Lane", null) }, rooms.Select(r => (r.UniqueIdentifier, r.ExternalId, r.NameEn, r.NameFr)));

            // Asks for the current day's entries, limited to the room whose external id is "42".
            var clip = new ScheduleClip { ScheduleLengthType = ScheduleLengthType.CURRENT_DAY, ScheduleClipResourceFilters = { new ScheduleClipResourceFilter { ExternalId = "42" } } };
            // Only one entry is expected: the 10:00 event with status 3 must be left out, or
            // Assert.Single fails.
            var entry = (DirectoryScheduleEntry)Assert.Single((await provider.GetDataForClipAsync(clip, null)).Scheduling.Entries);
            // Remark comes from the reservation, start comes from StartDateTime, and the resource
            // is found from FacilityId 42, which is room F1.
            Assert.Equal(("Swim", "Lane 2", day.AddHours(14), "F1"), (entry.Title, entry.Remark, entry.Start, entry.Resource.UniqueIdentifier));
            Assert.Equal(ScheduleOccurrenceStatusType.Available, entry.Status.Single().Status);
            // The token is requested before any API call.
            Assert.Equal("POST /token", server.Requests[0]);
            // The calendar call carries the token type and access token taken from the /token
            // response.
            Assert.Contains("GET /api/Reservations/Facilities/EventCalendar bearer tok", server.Requests);
            // Both the sites call and the calendar call reuse the same token, so it is fetched
            // only once.
            Assert.Equal(1, server.Requests.Count(r => r.StartsWith("POST /token")));
            Assert.Empty(log.Errors);
        }

        [Fact]
        public void Month_schedule_keeps_the_month_s_earlier_events_under_their_room()
        {
            // Now is 15 March, and the only event is on 2 March: it is already past, but still
            // inside the current month.
            DateTimeProvider.Now = () => new DateTime(2024, 3, 15, 8, 0, 0);
            var swim = new FacilityEvent { Id = "7", StartDateTime = new DateTime(2024, 3, 2, 10, 0, 0), EndDateTime = new DateTime(2024, 3, 2, 11, 0, 0),
                FacilityEventStatus = FacilityEventStatus.Confirmed, Reservation = new FacilityEventReservation { EventName = "Swim" } };
            var calendar = new FacilityEventCalendar { FacilityId = 42, FacilityEvents = new List<FacilityEvent> { swim } };

            // Built directly from a calendar, with no HTTP involved.
            var data = new LudikScheduleClipData(new ScheduleClip { ScheduleLengthType = ScheduleLengthType.CURRENT_MONTH }, new[] { calendar }, DateTimeOffset.Now, new List<FacilityEventStatus>());

            var entry = (DirectoryScheduleEntry)Assert.Single(data.Scheduling.Entries);
            // The entry Id is parsed from the string "7", and ResourceId comes from the calendar's
            // FacilityId.
            Assert.Equal((7L, 42L), (entry.Id, entry.ResourceId.Value));
        }

        [Fact]
        public void Calendar_without_an_event_list_leaves_the_other_rooms_entries()
        {
            DateTimeProvider.Now = () => new DateTime(2024, 3, 15, 8, 0, 0);
            var swim = new FacilityEvent { Id = "7", StartDateTime = new DateTime(2024, 3, 15, 10, 0, 0), EndDateTime = new DateTime(2024, 3, 15, 11, 0, 0),
                FacilityEventStatus = FacilityEventStatus.Confirmed, Reservation = new FacilityEventReservation { EventName = "Swim" } };
            // Calendar 41 leaves FacilityEvents unset. The test expects it to be skipped while
            // calendar 42's event still comes through.
            var calendars = new[] { new FacilityEventCalendar { FacilityId = 41 }, new FacilityEventCalendar { FacilityId = 42, FacilityEvents = new List<FacilityEvent> { swim } } };

            var data = new LudikScheduleClipData(new ScheduleClip { ScheduleLengthType = ScheduleLengthType.CURRENT_DAY }, calendars, DateTimeOffset.Now, new List<FacilityEventStatus>());

            Assert.Equal(42L, ((DirectoryScheduleEntry)Assert.Single(data.Scheduling.Entries)).ResourceId);
        }

        [Fact]
        public async Task Sites_are_asked_again_once_the_refresh_rate_in_seconds_has_passed()
        {
            // Only the token and sites paths are served. This test calls GetResources and nothing
            // else.
            using var server = new RecordingServer(new()
            {
                ["/token"] = "{\"access_token\":\"tok\",\"token_type\":\"bearer\",\"expires_in\":3600}",
                ["/api/Reservations/Sites/SiteWithFacilitiesByFilter"] = "{\"ProcessStatus\":0,\"ProcessedEntityList\":[{\"Code\":\"SITE1\",\"Facilities\":[{\"Code\":\"F1\",\"Id\":\"42\"}]}]}",
            });
            var log = new ExtensionsLog();
            var provider = new MelraRaScheduleDataProvider(GtfsTests.NewCache(log), new HttpClient(), log);
            provider.SetConfiguration(new DataProviderConfiguration
            {
                ConfigurationValues =
                {
                    new DataProviderConfigurationValue { Key = "LudikApiUrl", Value = server.Url + "api/" },
                    new DataProviderConfigurationValue { Key = "LudikTokenUrl", Value = server.Url + "token" },
                    new DataProviderConfigurationValue { Key = "LudikTokenUsername", Value = "user" },
                    new DataProviderConfigurationValue { Key = "LudikTokenPassword", Value = "secret" },
                    new DataProviderConfigurationValue { Key = "LudikFiltersCodes", Value = "SITE1" },
                    new DataProviderConfigurationValue { Key = "LudikRefreshRate", Value = "1" },
                }
            });

            await provider.GetResources();
            // 1500 ms is longer than the one-second refresh rate.
            await Task.Delay(1500);
            Assert.Single(await provider.GetResources());

            // Two site requests show that the second GetResources went back to the server and did
            // not use the cache.
            Assert.Equal(2, server.Requests.Count(r => r.StartsWith("GET /api/Reservations/Sites/")));
        }
    }
}
