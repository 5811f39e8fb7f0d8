/*
 * Declares the available transition kinds as a plain enum.
 */
namespace Calvora.EvtaVel.Playlist.Transitions
{
    public enum TransitionType
    {
        /// <summary>
        /// Value 0, so an unset transition defaults to None.
        /// </summary>
        None,
        CrossFade,
        Slide,
        Push,
        BlackFade
    }
}
