using System.Collections.Generic;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;

namespace Calvora.Api.Client {
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public interface ITransportClient
    {
        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<List<DataProviderConfigurationTransportMessageCollection>> GetTransportMessageCollectionsForDataProviderAsync(long? dataProvider = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<List<DataProviderConfigurationTransportMessageDisplayGroupCollection>> GetTransportMessageDisplayGroupCollectionsForDataProviderAsync(long? dataProvider = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<TransportMessageItem> GetTransportMessageAsync(long id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Calvora.Common.SaveResult> SaveTransportMessageAsync(TransportMessageItem message, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<TransportMessageDisplayGroup> GetTransportDisplayGroupAsync(long id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Calvora.Common.SaveResult> SaveTransportDisplayGroupAsync(TransportMessageDisplayGroup message, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<TransportMessageDisplayGroupCollection> GetTransportDisplayGroupCollectionAsync(long id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Calvora.Common.SaveResult> SaveTransportDisplayGroupCollectionAsync(TransportMessageDisplayGroupCollection collection, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<List<TransportMessageCollection>> GetTransportMessageCollectionsAsync(long? accountGroup = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Calvora.Common.SaveResult> SaveTransportMessageCollectionsAsync(TransportMessageCollection collection, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<TransportMessageCollection> GetTransportMessageCollectionAsync(long id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<Calvora.Common.DeleteResult> DeleteTransportMessageCollectionsAsync(long id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<List<TransportMessageItem>> GetTransportMessageCollectionsMessagesAsync(long id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<List<TransportMessageDisplayGroup>> GetTransportMessageDisplayGroupCollectionDisplayGroupsAsync(long id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
    }
}
