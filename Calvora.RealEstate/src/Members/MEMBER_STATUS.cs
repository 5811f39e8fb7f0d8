namespace Calvora.RealEstate.Members
{
    /// <summary>
    /// the possible statuses of a member
    /// </summary>
    public enum MEMBER_STATUS
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 is not a named status.
        /// </summary>
        OFFICE = 1
        , ON_DUTY_KIOSK = 2
        , ON_DUTY_OFFICE = 3
        , VACATION = 4
        , OUT_OF_OFFICE = 5
        , BUSY = 6
        , OTHER = 100
    }
}
