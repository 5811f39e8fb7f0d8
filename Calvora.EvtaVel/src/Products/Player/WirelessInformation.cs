/*
 * Describes a wireless link by its connection status, signal quality and connection type. For
 * status and quality, the default zero value is Unknown.
 */
namespace Calvora.EvtaVel.Products.Player
{
    public enum WirelessConnectionStatus
    {
        Unknown,
        Connected,
        Searching,
        NoConnection,
        LimitedService
    }

    public enum WirelessSignalQuality
    {
        Unknown,
        Poor,
        Moderate,
        Good,
        Great
    }

    public enum WirelessConnectionType
    {
        /// <summary>
        /// Wi-Fi types use 10 to 18 and cellular types use 100 to 112. The generic WiFi (10) and
        /// Cell (100) head each range.
        /// </summary>
        None = 0,
        WiFi = 10,
        WiFi1 = 11,
        WiFi2 = 12,
        WiFi3 = 13,
        WiFi4 = 14,
        WiFi5 = 15,
        WiFi6 = 16,
        Wifi6E = 17,
        Wifi7 = 18,

        Cell = 100,
        Cell2G_GSM = 101,
        Cell2G_GSM_EGPRS = 102,
        Cell3G_UTRAN = 103,
        Cell3G_UTRAN_HSDPA = 104,
        Cell3G_UTRAN_HSUPA = 105,
        Cell3G_UTRAN_HSDPA_HSUPA = 106,
        Cell4G_EUTRAN = 107,
        Cell5G_NGRAN = 108,
        Cell4G_CAT_M1 = 109,
        Cell4G_CAT_M2 = 110,
        Cell4G_CAT_NB1 = 111,
        Cell4G_CAT_NB2 = 112
    }
}
