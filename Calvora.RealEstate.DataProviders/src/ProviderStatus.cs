/*
 * Run states for a provider, numbered with gaps, so stored integers must match these exact values.
 */
namespace Calvora.RealEstate.DataProviders
{
    public enum ProviderStatus
    {
        NOT_RUN = 0,
        IDDLE = 10,
        AWAIT = 15,
        IN_PROGRESS = 20,
        FINISHED_WITH_WARNINGS = 25,
        FINISHED_SUCCESFUL = 30,
        FINISHED_WITH_ERRORS = 40,
        LONG_TIME_NOT_RUN = 50
    }
}
