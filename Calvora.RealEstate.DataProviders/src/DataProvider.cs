/*
 * Plain settings record for a data provider, built on BaseEntity; it only stores values and
 * applies none of them itself.
 */
using Calvora.Common;

namespace Calvora.RealEstate.DataProviders;

public class DataProvider : BaseEntity
{
    public string Name { get; set; } = default!;
    public bool Active { get; set; }
    /// <summary>
    /// Unlike Name, prefix has no initializer, so it stays null until assigned.
    /// </summary>
    public string prefix { get; set; }
    public int MaximumDaysBetweenUpdates { get; set; }
    public int ListingsDifferenceThresholdPercentage { get; set; }
    public int ListingPhotosDifferenceThresholdPercentage { get; set; }
    public bool ValidateThresholds { get; set; }
    public int Priority { get; set; } = 0;    
}
