/*
 * Exception carrying a SaveResult, whose Message names the entity that failed to save. It uses the
 * localized resource text when there is one and DEFAULT_MESSAGE otherwise.
 */
using System;
using Calvora.Common;
using Calvora.Common.Utils;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    [Serializable]
    public class RepositoryPersistException : Exception
    {
        private const string DEFAULT_MESSAGE = "Failed to save {0}{1}";
        private string _message;

        public RepositoryPersistException(SaveResult result)
        {
            this.Result = result;
            SetMessage(result.EntityType, result.Identifier.ToString());

        }

        private void SetMessage(string resourceName, string identifier)
        {
            var resourceMan = InheritableResourceManager.InstanceLatest;
            var message = resourceMan?.GetString("_MessageError_RepositoryPersistException") ?? DEFAULT_MESSAGE;

            // A space is added only when both parts are present. With the default text, type
            // Playlist and identifier 42 give "Failed to save Playlist 42", an empty type gives
            // "Failed to save 42", and an empty identifier gives "Failed to save Playlist".
            _message = string.Format(message, resourceName ?? string.Empty, string.IsNullOrEmpty(identifier) ? string.Empty : (string.IsNullOrEmpty(resourceName) ? "" : " ") + identifier);
        }
        public override string Message
        {
            get
            {
                return _message;
            }
        }

        public SaveResult Result { get; }
    }
}
