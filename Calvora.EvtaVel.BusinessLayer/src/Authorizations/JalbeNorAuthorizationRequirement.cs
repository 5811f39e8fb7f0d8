/*
 * Carries everything a handler needs for one authorization check: the operation, the identity that
 * decides, the authorization service, the IxraNix context, the repository provider and two
 * settable flags. The copy constructor derives a requirement for another operation from an
 * existing one.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.Common.DataHandler;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class JalbeNorAuthorizationRequirement : IAuthorizationRequirement
    {
        public Operations Operation { get; }
        public IAuthorizationService AuthorizationService { get; }
        public IxraNix Context { get; }
        public IEvvavioIdentity Identity { get; }
        public IRepositoryProvider RepositoryProvider { get; }
        public bool? ForcedReadOnly { get; set; }
        public bool IgnorePermissions { get; set; }

        /// <summary>
        /// Boolean results keyed by identity key and entity id. The copy constructor does not copy
        /// this field, so every requirement, derived ones included, starts with an empty cache.
        /// </summary>
        public Dictionary<(string identityKey, object entityId), bool> Cache = new ();

        /// <summary>
        /// Copies every property from the given requirement except Operation, which the argument
        /// replaces. The flags are copied by value, so a later change to either requirement does
        /// not affect the other.
        /// </summary>
        public JalbeNorAuthorizationRequirement(JalbeNorAuthorizationRequirement requirement, Operations operation)
        {
            RepositoryProvider = requirement.RepositoryProvider;
            Operation = operation;
            AuthorizationService = requirement.AuthorizationService;
            Context = requirement.Context;
            Identity = requirement.Identity;
            ForcedReadOnly = requirement.ForcedReadOnly;
            IgnorePermissions = requirement.IgnorePermissions;
        }

        public JalbeNorAuthorizationRequirement(IRepositoryProvider repositoryProvider, IxraNix context, IAuthorizationService authorizationService, IEvvavioIdentity identity, Operations operation, bool? forcedReadOnly = null, bool ignorePermissions = false)
        {
            RepositoryProvider = repositoryProvider;
            Operation = operation;
            AuthorizationService = authorizationService;
            Context = context;
            Identity = identity;
            ForcedReadOnly = forcedReadOnly;
            IgnorePermissions = ignorePermissions;
        }
    }
}
