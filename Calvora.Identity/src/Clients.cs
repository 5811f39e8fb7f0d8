/*
 * Client identifiers, each built by prefixing a shared namespace string to an application name,
 * e.g. "Calvora.Studio".
 */
namespace Calvora.Identity
{
    public static class Clients
    {
        public const string PREFIX = "Calvora.";
        public const string Iclient = PREFIX + "Iclient";
        public const string Studio = PREFIX + "Studio";
        public const string Reporting = PREFIX + "Reporting";
        public const string EvtaVelWeb = PREFIX + "EvtaVel.Web";
    }
}
