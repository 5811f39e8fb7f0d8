/*
 * Three enums classify files by kind, conversion state and thumbnail format, with implicit values
 * counting up from zero.
 */
namespace Calvora.EvtaVel.Files
{
    public enum FileType
    {
        /// <summary>
        /// OTHER is 0, so an unset FileType reads as OTHER.
        /// </summary>
        OTHER,
        Image,
        Video,
        Audio,
        Pdf,
        Archive,
        CSV,
        Spreadsheet,
        JSON,
        XML,
        PlayerFirmware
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
