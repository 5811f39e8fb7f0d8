/*
 * Names the product kinds as an enum numbered from zero in declaration order.
 */
namespace Calvora.EvtaVel.Products
{
    public enum ProductTypes
    {
        /// <summary>
        /// Player is zero, the enum's default value.
        /// </summary>
        Player,
        Android,
        BrightSign,
        Linux,
        Node,
        Teldevo,
        Screensaver,
        Teams,
        Tizen,
        Web,
        WebOs,
        TemotionClosedPlayer
    }
}
