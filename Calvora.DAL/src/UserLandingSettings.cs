/*
 * Stores, for one Iuser, a required controller name plus optional action and parameter strings,
 * keyed by IuserId.
 */
namespace Calvora.DAL.Entities
{
    public class UserLandingSettings
    {
        public long Id { get; set; }
        public long IuserId { get; set; }
        public string Controller { get; set; } = null!;
        public string? Action { get; set; }
        public string? Parameters { get; set; }

        public Iuser Iuser { get; set; } = null!;
    }
}
