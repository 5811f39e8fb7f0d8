/*
 * Abstract subtype of ExternalDataSettings that adds no members of its own.
 */
namespace Calvora.EvtaVel.Data;

public abstract class SocialNetworkDataSettings : ExternalDataSettings
{
}
