/*
 * Resolves types requested by the assembly-based provider by asking the session's service lookup.
 */
using System.Reflection;
using Calvora.Common;
using Calvora.Common.DataHandler;

namespace Calvora.EvtaVel.Iclient.Extensions.RealEstate.Repositories
{
    internal class RepositoryProvider : AssembliesRepositoryProvider
    {
        protected ISession _session;
        public RepositoryProvider(List<Assembly> assemblies, ISession session) : base(assemblies)
        {
            this._session = session;
        }

        protected override object Resolve(Type type)
        {
            // Any exception from the lookup is swallowed, so a type that cannot be resolved yields
            // null instead of failing.
            try
            {
                return this._session.GetService(type);
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
