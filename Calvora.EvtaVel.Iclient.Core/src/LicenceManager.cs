/*
 * Keeps a licence status for the player and pushes it to every display of the screen starter. The
 * status comes only from the claims and the date of the token provider's last valid token. A
 * licence counts as valid while the "lau" claim, read as Unix seconds, still lies ahead, or while
 * the last valid token is younger than AllowedOfflineTime. Otherwise the status becomes
 * Unlicenced_with_unknown_request. The check runs once in the constructor and then every ten
 * seconds from a timer until the object is disposed.
 */
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Display;
using Calvora.EvtaVel.Products;
using Calvora.Identity;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Linq;

namespace Calvora.EvtaVel.Iclient.Core
{
    public class LicenceManager : IDisposable
    {
        readonly IScreenStarter screenStarter;
        readonly ICalvoraLogger logger;
        private readonly ITokenProvider tokenProvider;
        private bool disposedValue;

        public LicenceStatus Status { get; private set; } = LicenceStatus.Unlicenced_with_unknown_request;
        public bool IsLicenced => Status == LicenceStatus.Licenced;

        /// <summary>
        /// The property is static, so one setting applies to every instance.
        /// </summary>
        public static TimeSpan AllowedOfflineTime { get; set; } = TimeSpan.FromDays(30);

        /// <summary>
        /// A missing provider, claim list or "lau" claim falls back to "0". A value that is not a
        /// whole number makes long.Parse throw.
        /// </summary>
        private long authorizedUntilRaw => long.Parse(tokenProvider?.LastValidTokenClaims?.FirstOrDefault(c => c.Type == "lau")?.Value ?? "0");
        /// <summary>
        /// Zero or negative seconds mean there is no authorization date.
        /// </summary>
        public DateTimeOffset? AuthorizedUntil => authorizedUntilRaw <= 0 ? null : DateTimeOffset.FromUnixTimeSeconds(authorizedUntilRaw);
        public DateTimeOffset? LastKnownValidLicence => tokenProvider?.LastValidTokenDate;

        /// <summary>
        /// AutoReset keeps the timer firing every 10,000 ms. Elapsed is raised on a thread-pool
        /// thread, not on the thread that built the object.
        /// </summary>
        private readonly System.Timers.Timer timer = new System.Timers.Timer(10000d);

        public LicenceManager(IScreenStarter screenStarter, ITokenProvider tokenProvider, ICalvoraLogger logger)
        {
            this.screenStarter = screenStarter;
            this.tokenProvider = tokenProvider;
            this.logger = logger;
            timer.AutoReset = true;
            timer.Elapsed += TimerElapsed;
            timer.Start();
            logger.Log(LogLevel.Information, "Previous valid licence: {Date}", tokenProvider.LastValidTokenDate);
            ValidateLicence();
        }

        public void ValidateLicence()
        {
            logger.Log(LogLevel.Debug, "Validating licence");

            if (AuthorizedUntil != null && DateTimeOffset.Now <= AuthorizedUntil)
            {
                SetLicenceStatus(LicenceStatus.Licenced);
                return;
            }
            
            // Example: with the default 30 days, a last valid token that is 10 days old leaves 20
            // days and stays Licenced. One that is 31 days old falls through to expired.
            if (LastKnownValidLicence != null && LastKnownValidLicence.Value.Add(AllowedOfflineTime) > DateTimeOffset.Now)
            {
                SetLicenceStatus(LicenceStatus.Licenced);
                return;
            }

            logger.Log(LogLevel.Debug, "Licence expired");
            SetLicenceStatus(LicenceStatus.Unlicenced_with_unknown_request);

        }

        public Task InitAsync()
        {
            return Task.CompletedTask;
        }

        public void Start()
        {
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            ValidateLicence();
        }

        public void SetLicenceStatus(LicenceStatus status)
        {
            var previousStatus = Status;
            // An unexpired "lau" claim overrides the requested status, so callers cannot lower the
            // status while the token authorizes the client.
            if (AuthorizedUntil != null && DateTimeOffset.Now <= AuthorizedUntil)
            {
                status = LicenceStatus.Licenced;
            }
            Status = status;
            if (previousStatus != status)
            {
                logger.Log(Microsoft.Extensions.Logging.LogLevel.Information, "Licence changed from {From} to {To}", previousStatus, status);
            }
            // Displays are updated on every call, even when the status did not change. Only the
            // log entry depends on a change.
            foreach (var display in screenStarter.Displays)
            {
                display.UpdateLicence(Status);
            }
            switch (status)
            {
                case LicenceStatus.Licenced:
                    SetAsLicenced(previousStatus);
                    break;
                case LicenceStatus.Unlicenced_with_valid_request:
                    SetAsUnlicenced(previousStatus);
                    break;
                case LicenceStatus.Unlicenced_with_unknown_request:
                    SetAsUnknown(previousStatus);
                    break;
                default:
                    break;
            }
        }

        private void SetAsLicenced(LicenceStatus previousStatus)
        {
        }

        private void SetAsUnlicenced(LicenceStatus previousStatus)
        {
        }

        private void SetAsUnknown(LicenceStatus previousStatus)
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing. Unhooking before disposing keeps
            // TimerElapsed from being called on later ticks.
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (timer != null)
                    {
                        timer.Elapsed -= TimerElapsed;
                        timer.Dispose();
                    }
                }
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
