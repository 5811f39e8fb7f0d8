namespace Calvora.Common
{
    /// <summary>
    /// Its only member is StartSession, which returns an ISession.
    /// </summary>
    public interface ISessionProvider
    {
        ISession StartSession();
    }
}
