/*
 * Builds the text of an authorization failure from an operation, a resource name and an optional
 * identifier or related resource. Each public constructor goes to a SetMessage overload. That
 * overload takes a format template from InheritableResourceManager.InstanceLatest when one is
 * found, or else from a built-in constant. It formats the template and stores the result in
 * _message. GetOperationString supplies the operation text in the same way. The nested subclass
 * skips formatting and keeps the message as given.
 */
using System;
using Calvora.Common.Utils;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class AuthorizationException : Exception
    {
        /// <summary>
        /// Placeholders are {0} for the operation text, {1} for the resource name and {2} for the
        /// identifier with a leading space, or empty so that no trailing space is left.
        /// </summary>
        private const string DEFAULT_NOT_AUTHORIZED_MESSAGE = "Not authorized to {0} {1}{2}";
        private const string DEFAULT_NOT_AUTHORIZED_MESSAGE_WITH_RELATED = "Not authorized to {0} {1} for {2} {3}";

        private string _message;
        public override string Message => _message;

        /// <summary>
        /// The base Exception gets no message here, so Message reads only _message.
        /// </summary>
        protected AuthorizationException(string message)
        {
            _message = message;
        }

        public AuthorizationException(object resource, string identifier, Operations operation)
        {
            SetMessage(resource, identifier, operation);
        }

        public AuthorizationException(string resourceName, Operations operation)
        {
            SetMessage(resourceName, null, operation);
        }

        public AuthorizationException(string resourceName, string identifier, Operations operation)
        {
            SetMessage(resourceName, identifier, operation);
        }

        public AuthorizationException(string resourceName, string relatedResourceName, string relatedIdentifier, Operations operation)
        {
            SetMessage(resourceName, relatedResourceName, relatedIdentifier, operation);
        }

        private void SetMessage(object resource, string identifier, Operations operation)
        {
            // A null resource throws NullReferenceException here, before any message is set.
            SetMessage(resource.GetType().Name, identifier, operation);
        }

        private void SetMessage(string resourceName, string identifier, Operations operation)
        {
            string message = InheritableResourceManager.InstanceLatest?.GetString("_MessageError_NotAuthorized") ?? DEFAULT_NOT_AUTHORIZED_MESSAGE;
            // With no resource manager, operation text op, resource Clip and identifier 42 give
            // "Not authorized to op Clip 42", and a null or empty identifier gives "Not authorized
            // to op Clip". A localized template with more than three placeholders makes
            // string.Format throw FormatException.
            _message = string.Format(message, GetOperationString(operation), resourceName, string.IsNullOrEmpty(identifier) ? string.Empty : " " + identifier);
        }

        private void SetMessage(string resourceName, string relatedResourceName, string relatedIdentifier, Operations operation)
        {
            string message = InheritableResourceManager.InstanceLatest?.GetString("_MessageError_NotAuthorizedWithRelated") ?? DEFAULT_NOT_AUTHORIZED_MESSAGE_WITH_RELATED;
            _message = string.Format(message, GetOperationString(operation), resourceName, relatedResourceName, relatedIdentifier);
        }

        private string GetOperationString(Operations operation)
        {
            string operationResourceName = $"Enum_{nameof(Operations)}_{operation}";
            // For a member X the key is Enum_Operations_X. A string found under that key is
            // lowercased, but the enum-name fallback keeps its case.
            return InheritableResourceManager.InstanceLatest?.GetString(operationResourceName)?.ToLower() ?? operation.ToString();
        }

        public class InternalAuthorizationException : AuthorizationException
        {
            public InternalAuthorizationException(string message) : base(message)
            {
            }
        }
    }
}
