namespace Calvora.Common
{
    /// <summary>
    /// Its only member is StartSession, which returns an ISession.
    /// </summary>
    public interface ISessionProvider
    {
        ISession StartSession();
    }

    /// <summary>
    /// A unit of work that resolves services and is disposed when the work ends.
    /// </summary>
    public interface ISession : IServiceProvider, IDisposable
    {
    }
}
