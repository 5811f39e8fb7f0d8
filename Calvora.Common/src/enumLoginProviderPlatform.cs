namespace Calvora.Common
{
    //CAUTION : numeric values are stored in database!!!
    public enum LoginProviderPlatform
    {
        /// <summary>
        /// Value 3 is unused: Facebook is 2 and Microsoft is 4. The default is Google at 0, not
        /// Unknown.
        /// </summary>
        Unknown = -1,
        Google = 0,
        LinkedIn = 1,
        Facebook = 2,
        Microsoft = 4,
        Apple = 5,
        Custom = 6,
        SSO = 7
    }

    public enum InvitationStatus
    {
        EXPIRED,
        SENT
    }

    public enum StreamStatus
    {
        CACHED,
        NEW,
        ERROR,
        TIMEOUT,
        NOTFOUND
    }

    public enum EvvavioUserType
    {
        User,
        Application,
        Partner,
        Administrator
    }

    /// <summary>
    /// Value of a user's Active column; any other value (0 or none) is an inactive user.
    /// </summary>
    public enum EvvavioUserState
    {
        Active = 1
    }

    public enum TwoFactorAuthenticationChannel
    {
        PrimaryEmail,
        SecondEmail
    }
}
