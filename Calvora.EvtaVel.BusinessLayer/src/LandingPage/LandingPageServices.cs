/*
 * Exposes landing page operations through the shared EvvavioBaseServices behaviour. It adds no
 * members of its own.
 */
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.ServerFileStore;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;

namespace Calvora.EvtaVel.BusinessLayer.LandingPage;
    public class LandingPageServices : EvvavioBaseServices
{
    /// <summary>
    /// Every dependency, including the optional hierarchy, file store and repository ones that
    /// default to null, is passed unchanged to the base constructor.
    /// </summary>
    public LandingPageServices(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, HierarchyServices hierarchyServices = null, IFileStoreManager fileStoreManager = null, IRepositoryProvider repositoryProvider = null) :
    base(context, authorizationService, mapper, hierarchyServices, fileStoreManager, repositoryProvider)
    {
    }
}
