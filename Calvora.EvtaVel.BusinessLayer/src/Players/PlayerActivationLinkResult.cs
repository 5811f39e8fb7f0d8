namespace Calvora.EvtaVel.BusinessLayer.Players
{
    /// <summary>
    /// Outcome of checking an activation link. ResourceId holds the id of the link.
    /// </summary>
    public class PlayerActivationLinkResult
    {
        /// <summary>
        /// Indica el id del player al que pertenece el link
        /// </summary>
        public long PlayerId { get; set; }

        /// <summary>
        /// Indica el id del link que se ha configurado para el player.
        /// </summary>
        public long ResourceId { get; set; }

        /// <summary>
        /// Indica si el link es válido.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Each constructor sets only the values it receives. PlayerId and ResourceId otherwise
        /// keep the default of 0.
        /// </summary>
        public PlayerActivationLinkResult(bool valid)
        {
            IsValid = valid;
        }

        public PlayerActivationLinkResult(bool valid, long playerId)
        {
            IsValid = valid;
            PlayerId = playerId;
        }

        public PlayerActivationLinkResult(bool valid, long playerId, long resourceId)
        {
            IsValid = valid;
            PlayerId = playerId;
            ResourceId = resourceId;
        }
    }
}
