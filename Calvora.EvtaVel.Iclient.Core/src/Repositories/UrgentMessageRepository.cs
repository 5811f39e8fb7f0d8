/*
 * Loads, saves and deletes urgent message configurations, lists them per display, and lists a
 * config's fields. Fetches use an IUrgentMessageClient, and gets, saves and deletes use
 * UrgentMessageServices. Each constructor attaches a new GodIdentity to the services object passed
 * in. The static SetEntityState on UrgentMessageRepository sets one state on a config and every
 * field in its UrgentMessageField list. The display list repository reuses it, with Unchanged for
 * client results and Modified for service results, while field lists loaded on their own are
 * returned with no state change.
 */
using Calvora.Api.Client;

using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Data.Messages;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Display;


namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    /// <summary>
    /// Single urgent message config repository, the only repository here that also overrides
    /// _DeleteAsync.
    /// </summary>
    public class UrgentMessageRepository : BaseIClientRepository<UrgentMessageConfig>
    {
        private IUrgentMessageClient _urgentMessageClient;
        private UrgentMessageServices _urgentMessageServices;

        public UrgentMessageRepository(IUrgentMessageClient urgentMessageClient,
            UrgentMessageServices urgentMessageServices, ICalvoraLogger logger = null) : base(logger)
        {
            this._urgentMessageClient = urgentMessageClient;
            this._urgentMessageServices = urgentMessageServices;

            this._urgentMessageServices.AttachIdentity(new GodIdentity());
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            UrgentMessageConfig urgentMessageConfig =
                await this._urgentMessageClient.GetUrgentMessageAsync(Convert.ToInt64(identifier),cancellationToken).ConfigureAwait(false);
            if (urgentMessageConfig != null)
            {
                SetEntityState(urgentMessageConfig, EntityState.Unchanged);
            }

            return urgentMessageConfig;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            UrgentMessageConfig urgentMessageConfig =
                await this._urgentMessageServices.GetUrgentMessageAsync(Convert.ToInt64(identifier), true).ConfigureAwait(false);
            if (urgentMessageConfig != null)
            {
                SetEntityState(urgentMessageConfig, EntityState.Modified);
            }

            return urgentMessageConfig;
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource,
            IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            return await this._urgentMessageServices.SaveUrgentMessageAsync((UrgentMessageConfig) resource, resourcesToDelete).ConfigureAwait(false);
        }

        /// <summary>
        /// Cascades one state to the config and its fields: a config with three fields receives
        /// four assignments, all of the same state. A null UrgentMessageField list is skipped, so
        /// only the config is set.
        /// </summary>
        public static void SetEntityState(UrgentMessageConfig urgentMessageConfig, EntityState state)
        {
            urgentMessageConfig.EntityState = state;
            if (urgentMessageConfig.UrgentMessageField != null)
            {
                foreach (UrgentMessageField urgentMessageField in urgentMessageConfig.UrgentMessageField)
                {
                    urgentMessageField.EntityState = state;
                }
            }
        }

        protected override async Task<DeleteResult> _DeleteAsync(IBaseEntity resource, bool saveChanges = true)
        {
            // Deletion goes by the config's Id alone through the services object. The cast throws
            // InvalidCastException for any other entity type, and saveChanges is not passed on.
            return await this._urgentMessageServices.DeleteUrgentMessageAsync(((UrgentMessageConfig) resource).Id).ConfigureAwait(false);
        }
    }
    
    /// <summary>
    /// Hace referencia a los mensajes urgentes que están asociados a una pantalla
    /// </summary>
    public class UrgentMessagesRepository : BaseRepositoryRelated<DisplayDefinition, List<UrgentMessageConfig>, UrgentMessageConfig>
    {
        private ICalvoraLogger _logger;
        private IUrgentMessageClient _urgentMessageClient;
        private UrgentMessageServices _urgentMessageServices;

        public UrgentMessagesRepository(IUrgentMessageClient urgentMessageClient,
            UrgentMessageServices urgentMessageServices, ICalvoraLogger logger = null) : base()
        {
            this._logger = logger;
            this._urgentMessageClient = urgentMessageClient;
            this._urgentMessageServices = urgentMessageServices;

            this._urgentMessageServices.AttachIdentity(new GodIdentity());
        }
        
        /// <summary>
        /// Gets the urgent messages of the display whose id is identifier and marks each config and
        /// its fields Unchanged.
        /// </summary>
        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken = default)
        {
            List<UrgentMessageConfig> urgentMessageConfig =
                await this._urgentMessageClient.GetUrgentMessageForDisplayAsync(Convert.ToInt64(identifier),cancellationToken).ConfigureAwait(false);
            foreach (UrgentMessageConfig urgentMessage in urgentMessageConfig)
            {
                UrgentMessageRepository.SetEntityState(urgentMessage, EntityState.Unchanged);
            }
            return urgentMessageConfig;
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken = default)
        {
            IEnumerable<UrgentMessageConfig> urgentMessageConfig =
                await this._urgentMessageServices.GetUrgentMessageForDisplayAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
            foreach (UrgentMessageConfig urgentMessage in urgentMessageConfig)
            {
                // Modified reaches each config's fields too, because SetEntityState cascades.
                UrgentMessageRepository.SetEntityState(urgentMessage, EntityState.Modified);
            }
            return urgentMessageConfig;
        }
    }

    /// <summary>
    /// Field list keyed by a config id. Neither path sets EntityState, so fields get a state only
    /// when they are loaded as part of a config through SetEntityState.
    /// </summary>
    public class UrgentMessageFieldsRepository : BaseRepositoryRelated<UrgentMessageConfig, List<UrgentMessageField>, UrgentMessageField>
    {
        private ICalvoraLogger _logger;
        private IUrgentMessageClient _urgentMessageClient;
        private UrgentMessageServices _urgentMessageServices;

        public UrgentMessageFieldsRepository(IUrgentMessageClient urgentMessageClient,
            UrgentMessageServices urgentMessageServices, ICalvoraLogger logger = null) : base()
        {
            this._logger = logger;
            this._urgentMessageClient = urgentMessageClient;
            this._urgentMessageServices = urgentMessageServices;

            this._urgentMessageServices.AttachIdentity(new GodIdentity());
        }
        
        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken = default)
        {
            return await this._urgentMessageClient.GetUrgentMessageFieldsAsync(Convert.ToInt64(identifier),cancellationToken).ConfigureAwait(false);
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken = default)
        {
            // The services call receives only the converted id; the cancellation token is not
            // passed on.
            return await this._urgentMessageServices.GetUrgentMessageFieldsAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
        }
    }
}
