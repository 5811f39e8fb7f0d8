namespace Calvora.Common
{
    /// <summary>
    /// Numbered explicitly, so member values stay fixed if declarations move.
    /// </summary>
    public enum CopyRestriction
    {
        NoRestriction = 0,
        Never = 1,
        ExplicitOnly = 2,
        Conditional = 3,
        Always = 4,
        ExportOnly = 5
    }

    public enum CopyAction
    {
        Nothing,
        SetToDefault,
        NewGuid
    }

    public enum MappingRestriction
    {
        NoRestriction,
        Never,
        Always
    }
}
