/*
 * Repositories that load and save transport message collections, single messages, display group
 * collections and display groups, plus list lookups keyed by a parent id, each backed by an
 * ITransportClient and a TransportServices instance. Every constructor stores both objects and
 * attaches a new GodIdentity to the services object it was given. Fetch paths call the client with
 * the cancellation token, while Get and Persist paths go through the services object, and
 * identifiers are converted with Convert.ToInt64 throughout. Where entity state is set,
 * client-fetched entities are marked Unchanged and service-loaded ones Modified. The list
 * repositories reuse the static SetEntityState helpers of the single-item repositories.
 */
using Calvora.Api.Client;

using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Data.Transport;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    /// <summary>
    /// Single-collection repository: the client path strips group ids and child lists from what it
    /// returns, the services path returns the collection untouched, and saving goes straight to the
    /// services object.
    /// </summary>
    public class TransportMessagesCollectionRepository : BaseIClientRepository<TransportMessageCollection>
    {
        /// <summary>
        /// Used only by _FetchAsync; the services field below serves _GetAsync and _PersistAsync.
        /// </summary>
        private readonly ITransportClient transportClient;
        private readonly TransportServices transportServices;

        public TransportMessagesCollectionRepository(ITransportClient transportClient, TransportServices transportServices, ICalvoraLogger logger = null) : base(logger)
        {
            this.transportClient = transportClient;
            this.transportServices = transportServices;
            // AttachIdentity runs on the instance passed in, not on a copy, and it runs before any
            // fetch, get or persist can reach the services object.
            this.transportServices.AttachIdentity(new GodIdentity());
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier,
            CancellationToken cancellationToken)
        {
            // Convert.ToInt64 accepts any convertible identifier: a boxed int 42 or the string
            // "42" both become 42L, null becomes 0, and a non-numeric string throws
            // FormatException before the client is called.
            var item = await this.transportClient.GetTransportMessageCollectionAsync(Convert.ToInt64(identifier),cancellationToken).ConfigureAwait(false);
            // A null result from the client is returned as is, skipping the resets below.
            if (item != null)
            {
                // The fetched copy leaves with AccountGroupId and DataGroupId at 0 and with empty
                // MessageLibraries and PreviewTemplates, whatever the client sent, so code reading
                // those members from a fetched collection must not expect them filled.
                item.AccountGroupId = 0;
                item.DataGroupId = 0;
                item.MessageLibraries.Clear();
                item.PreviewTemplates.Clear();
                
            }
            return item;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            // Unlike _FetchAsync, no fields are reset here, and the cancellation token is not
            // forwarded because the services call takes only the id.
            return await this.transportServices.GetMessageCollectionByIdAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource,
            IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // The cast requires a TransportMessageCollection, and any other IBaseEntity throws
            // InvalidCastException; resourcesToDelete, null by default, is handed on unchanged.
            return await this.transportServices.SaveMessageCollectionAsync((TransportMessageCollection) resource, resourcesToDelete).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Repository for single transport messages that also tags each loaded message with an
    /// EntityState according to its source.
    /// </summary>
    public class TransportMessageItemRepository : BaseIClientRepository<TransportMessageItem>
    {
        private ITransportClient transportClient;
        private TransportServices transportServices;

        public TransportMessageItemRepository(ITransportClient transportClient, TransportServices transportServices,
            ICalvoraLogger logger = null) : base(logger)
        {
            this.transportClient = transportClient;
            this.transportServices = transportServices;
            this.transportServices.AttachIdentity(new GodIdentity());
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            TransportMessageItem transportMessage =
                await this.transportClient.GetTransportMessageAsync(Convert.ToInt64(identifier),cancellationToken).ConfigureAwait(false);
            if(transportMessage!=null)
            {
                // Client-fetched messages are marked Unchanged, the opposite of _GetAsync, which
                // marks service-loaded ones Modified.
                SetEntityState(transportMessage, EntityState.Unchanged);
            }
            return transportMessage;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            var tlm = await this.transportServices.GetMessageAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
            if(tlm!=null)
            {
                // Service-loaded messages are marked Modified, so a later persist of this instance
                // carries Modified unless the caller changes it.
                SetEntityState(tlm, EntityState.Modified);
            }
            return tlm;
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource,
            IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            return await this.transportServices.SaveMessageAsync((TransportMessageItem) resource, resourcesToDelete).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Public and static so that the collection message list repository can mark each message
        /// the same way. It sets only the message itself, with no cascade to children, and a null
        /// message throws NullReferenceException.
        /// </summary>
        public static void SetEntityState(TransportMessageItem message, EntityState state)
        {
            message.EntityState = state;
        }
    }

    /// <summary>
    /// Display group collection counterpart of the message collection repository; its client path
    /// resets only DataGroupId.
    /// </summary>
    public class TransportMessageDisplayGroupCollectionRepository : BaseIClientRepository<TransportMessageDisplayGroupCollection>
    {
        private readonly ITransportClient transportClient;
        private readonly TransportServices transportServices;

        public TransportMessageDisplayGroupCollectionRepository(ITransportClient transportClient, TransportServices transportServices, ICalvoraLogger logger = null) : base(logger)
        {
            this.transportClient = transportClient;
            this.transportServices = transportServices;
            this.transportServices.AttachIdentity(new GodIdentity());
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier,
            CancellationToken cancellationToken)
        {
            var item = await this.transportClient.GetTransportDisplayGroupCollectionAsync(Convert.ToInt64(identifier),cancellationToken).ConfigureAwait(false);
            if (item != null)
            {
                // Only DataGroupId is zeroed, and other members keep the client's values, unlike
                // the message collection fetch, which also clears group ids and child lists.
                item.DataGroupId = 0;
            }
            return item;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            return await this.transportServices.GetMessageDisplayGroupCollectionByIdAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource,
            IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // Any resource that is not a TransportMessageDisplayGroupCollection throws
            // InvalidCastException at this cast.
            return await this.transportServices.SaveMessageDisplayGroupCollectionAsync((TransportMessageDisplayGroupCollection) resource, resourcesToDelete).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Single display group repository that follows the same scheme as
    /// TransportMessageItemRepository: Unchanged on fetch, Modified on get.
    /// </summary>
    public class TransportMessageDisplayGroupRepository : BaseIClientRepository<TransportMessageDisplayGroup>
    {
        private ITransportClient transportClient;
        private TransportServices transportServices;

        public TransportMessageDisplayGroupRepository(ITransportClient transportClient, TransportServices transportServices,
            ICalvoraLogger logger = null) : base(logger)
        {
            this.transportClient = transportClient;
            this.transportServices = transportServices;
            this.transportServices.AttachIdentity(new GodIdentity());
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            TransportMessageDisplayGroup transportMessage =
                await this.transportClient.GetTransportDisplayGroupAsync(Convert.ToInt64(identifier),cancellationToken).ConfigureAwait(false);
            if(transportMessage!=null)
            {
                SetEntityState(transportMessage, EntityState.Unchanged);
            }
            return transportMessage;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            var tlm = await this.transportServices.GetDisplayGroupAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
            if(tlm!=null)
            {
                SetEntityState(tlm, EntityState.Modified);
            }
            return tlm;
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource,
            IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            return await this.transportServices.SaveDisplayGroupAsync((TransportMessageDisplayGroup) resource, resourcesToDelete).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Static so that the display group list repository can apply it to every group it loads;
        /// only the group's own EntityState is set.
        /// </summary>
        public static void SetEntityState(TransportMessageDisplayGroup message, EntityState state)
        {
            message.EntityState = state;
        }
    }

    /// <summary>
    /// Hace referencia a los mensajes que contiene la colección de mensajes del transporte
    /// </summary>
    public class TransportMessageCollectionMessagesRepository : BaseRepositoryRelated<TransportMessageCollection, List<TransportMessageItem>, TransportMessageItem>
    {
        /// <summary>
        /// Kept here because this class calls its base constructor without arguments, unlike the
        /// BaseIClientRepository subclasses, which pass the logger on.
        /// </summary>
        private ICalvoraLogger _logger;
        private ITransportClient transportClient;
        private TransportServices transportServices;

        public TransportMessageCollectionMessagesRepository(ITransportClient transportClient, TransportServices transportServices, ICalvoraLogger logger = null) : base()
        {
            _logger = logger;
            this.transportClient = transportClient;
            this.transportServices = transportServices;
            this.transportServices.AttachIdentity(new GodIdentity());
        }

        /// <summary>
        /// Loads the messages of the collection whose id is identifier and marks each one Unchanged
        /// through the item repository's helper; a list of three messages comes back as the same
        /// three instances, each set to Unchanged.
        /// </summary>
        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier,
            CancellationToken cancellationToken)
        {
            var c = await this.transportClient.GetTransportMessageCollectionsMessagesAsync(Convert.ToInt64(identifier),cancellationToken).ConfigureAwait(false);
            // The foreach casts each element to TransportMessageItem, so an element of another
            // type would throw InvalidCastException.
            foreach (TransportMessageItem transportMessage in c)
            {
                TransportMessageItemRepository.SetEntityState(transportMessage, EntityState.Unchanged);
            }
            return c;
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
        {
            // Same list lookup through the services object, with each message marked Modified
            // instead; the token is not passed on.
            var c = await this.transportServices.GetMessageCollectionMessagesAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
            foreach (TransportMessageItem transportMessage in c)
            {
                TransportMessageItemRepository.SetEntityState(transportMessage, EntityState.Modified);
            }
            return c;
        }
    }
    
    /// <summary>
    /// Hace referencia a las Display Group de una colección
    /// </summary>
    public class TransportMessageDisplayGroupCollectionDisplayGroupsRepository : BaseRepositoryRelated<TransportMessageDisplayGroupCollection, List<TransportMessageDisplayGroup>, TransportMessageDisplayGroup>
    {
        private ICalvoraLogger _logger;
        private ITransportClient transportClient;
        private TransportServices transportServices;

        public TransportMessageDisplayGroupCollectionDisplayGroupsRepository(ITransportClient transportClient, TransportServices transportServices, ICalvoraLogger logger = null) : base()
        {
            _logger = logger;
            this.transportClient = transportClient;
            this.transportServices = transportServices;
            this.transportServices.AttachIdentity(new GodIdentity());
        }

        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier,
            CancellationToken cancellationToken)
        {
            // Same fetch-and-mark flow as the message collection list, applied to display groups
            // with TransportMessageDisplayGroupRepository.SetEntityState.
            var c = await this.transportClient.GetTransportMessageDisplayGroupCollectionDisplayGroupsAsync(Convert.ToInt64(identifier),cancellationToken).ConfigureAwait(false);
            foreach (TransportMessageDisplayGroup transportMessage in c)
            {
                TransportMessageDisplayGroupRepository.SetEntityState(transportMessage, EntityState.Unchanged);
            }
            return c;
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
        {
            var c = await this.transportServices.GetMessageDisplayGroupCollectionDisplayGroupsAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
            foreach (TransportMessageDisplayGroup transportMessage in c)
            {
                TransportMessageDisplayGroupRepository.SetEntityState(transportMessage, EntityState.Modified);
            }
            return c;
        }
    }

    /// <summary>
    /// Lists the display group collection links of one data provider configuration. Neither path
    /// touches EntityState, so entries keep whatever state the client or services object gave them.
    /// </summary>
    public class TransportMessageDisplayGroupCollectionByDataProviderRepository : BaseRepositoryRelated<DataProviderConfiguration, List<DataProviderConfigurationTransportMessageDisplayGroupCollection>, DataProviderConfigurationTransportMessageDisplayGroupCollection>
    {
        private ICalvoraLogger _logger;
        private ITransportClient transportClient;
        private TransportServices transportServices;

        public TransportMessageDisplayGroupCollectionByDataProviderRepository(ITransportClient transportClient, TransportServices transportServices, ICalvoraLogger logger = null) : base()
        {
            _logger = logger;
            this.transportClient = transportClient;
            this.transportServices = transportServices;
            this.transportServices.AttachIdentity(new GodIdentity());
        }

        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier,
            CancellationToken cancellationToken)
        {
            return await this.transportClient.GetTransportMessageDisplayGroupCollectionsForDataProviderAsync(Convert.ToInt64(identifier),cancellationToken).ConfigureAwait(false);
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
        {
            return await this.transportServices.GetMessageDisplayGroupCollectionsForDataProviderAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Message collection counterpart of the class above: pass-through lookups by data provider id
    /// with no state changes.
    /// </summary>
    public class TransportMessageCollectionsByDataProviderRepository : BaseRepositoryRelated<DataProviderConfiguration, List<DataProviderConfigurationTransportMessageCollection>, DataProviderConfigurationTransportMessageCollection>
    {
        private ICalvoraLogger _logger;
        private ITransportClient transportClient;
        private TransportServices transportServices;
        
        public TransportMessageCollectionsByDataProviderRepository(ITransportClient transportClient, TransportServices transportServices, ICalvoraLogger logger = null) : base()
        {
            _logger = logger;
            this.transportClient = transportClient;
            this.transportServices = transportServices;
            this.transportServices.AttachIdentity(new GodIdentity());
        }

        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier,
            CancellationToken cancellationToken)
        {
            return await this.transportClient.GetTransportMessageCollectionsForDataProviderAsync(Convert.ToInt64(identifier),cancellationToken).ConfigureAwait(false);
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
        {
            return await this.transportServices.GetMessageCollectionsForDataProviderAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
        }
    }
}
