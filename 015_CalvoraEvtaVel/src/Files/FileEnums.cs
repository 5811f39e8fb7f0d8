namespace Calvora.EvtaVel.Files
{
    public enum FileType
    {
        OTHER,
        IMAGE,
        VIDEO,
        AUDIO,
        PDF,
        ARCHIVE,
        CSV,
        EXCEL,
        JSON,
        XML
    }

    public enum FileStatus
    {
        Available,
        WaitingForConversion,
        Converting,
        ConversionFailed
    }

    public enum ThumbnailType
    {
        NoThumbnail,
        Image,
        Svg
    }
}
