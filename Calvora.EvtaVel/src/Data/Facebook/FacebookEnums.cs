namespace Calvora.EvtaVel.Data.Facebook
{
    /// <summary>
    /// Which posts of a page a Facebook clip shows, by their date.
    /// </summary>
    public enum PeriodToDisplay
    {
        Always,
        Today,
        Month,
        LastXDays
    }

    public enum RecommendationFilter
    {
    }
}
