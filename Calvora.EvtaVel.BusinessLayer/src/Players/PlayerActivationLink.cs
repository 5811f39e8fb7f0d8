namespace Calvora.EvtaVel.BusinessLayer.Players
{
    /// <summary>
    /// Activation link for one player's device. It is valid until ExpirationDate, and UsedDate
    /// stays null until the link has configured a device.
    /// </summary>
    public class PlayerActivationLink
    {
        public long Id { get; set; }
        /// <summary>
        /// Player to which this link pertains
        /// </summary>
        public long PlayerId { get; set; }
        /// <summary>
        /// The date at which the link was created
        /// </summary>
        public DateTimeOffset CreationDate { get; set; }
        /// <summary>
        /// The date until which the link will be valid
        /// </summary>
        public DateTimeOffset ExpirationDate { get; set; }
        /// <summary>
        /// The date in which the link was used to configure a device.
        /// </summary>
        public DateTimeOffset? UsedDate { get; set; }
        /// <summary>
        /// Read together with IdentifierType, which says which source the identifier belongs to.
        /// </summary>
        public string Identifier { get; set; }
        /// <summary>
        /// Used to create links that can be identified from different sources
        /// Example: OTP<br/>
        /// </summary>
        public string IdentifierType { get; set; }
        /// <summary>
        /// User that created the link
        /// </summary>
        public long? GeneratedBy { get; set; }
    }
}
