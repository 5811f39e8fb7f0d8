/*
 * String constants naming link types, where nameof makes each value equal to its own member name.
 */
namespace Calvora.EvtaVel.BusinessLayer.Players
{
    public static class LinkType
    {
        public const string Display = nameof(Display);
        public const string TemplateLink = nameof(TemplateLink);
        public const string EvtaVelWeb = nameof(EvtaVelWeb);
    }
}
