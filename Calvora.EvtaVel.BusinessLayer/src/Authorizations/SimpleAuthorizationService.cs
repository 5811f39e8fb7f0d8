using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    /// <summary>
    /// Authorizes against explicit requirements using handlers found by reflection. Named policies
    /// are not supported.
    /// </summary>
    public class SimpleAuthorizationService : IAuthorizationService
    {
        private readonly AuthorizationOptions _options;
        private readonly IAuthorizationHandlerContextFactory _contextFactory;
        private readonly IAuthorizationHandlerProvider _handlers;
        private readonly IAuthorizationEvaluator _evaluator;
        private readonly ILogger _logger;

        public SimpleAuthorizationService(ILogger<DefaultAuthorizationService> logger = null)
        {
            // Perf: We could share these across all instances since they don't change once they are initialized
            _contextFactory = new DefaultAuthorizationHandlerContextFactory();
            // The handler list is built once per instance, so a handler in an assembly loaded
            // later is never used by this instance.
            _handlers = new DefaultAuthorizationHandlerProvider(GetAuthorizations());
            _evaluator = new DefaultAuthorizationEvaluator();
            _options = new AuthorizationOptions();
            _logger = logger;
        }

        private List<IAuthorizationHandler> GetAuthorizations()
        {
           List< IAuthorizationHandler > handlers = new List<IAuthorizationHandler>();
            Type h = typeof(EvvavioBaseAuthorizationHandler<>);
            // Only assemblies already loaded at this point are scanned. The name match is a
            // case-sensitive substring test.
            var assemblies =  AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.Contains("Calvora.EvtaVel.BusinessLayer"));
            //load all assemblies whose name contains "Calvora.EvtaVel.BusinessLayer"
            foreach (var assembly in assemblies)
            {
                //loop all types in each assemby
                foreach (var type in assembly.GetTypes().Where(t => !t.IsAbstract))
                    //if this type is implementing Base handler with any generic type and it is not default
                    // create an instance of the object
                    if (IsAssignableToGenericType(type, h) && type != typeof(DefaultAuthorizationHandler))
                    {
                        // Each handler type needs a public parameterless constructor. Otherwise
                        // Activator throws and the service cannot be constructed.
                        handlers.Add(Activator.CreateInstance(type) as IAuthorizationHandler);
                    }
            }
            // The default handler is left out of the scan and added once, last, so AuthorizeAsync
            // can run it apart from the others.
            handlers.Add(new DefaultAuthorizationHandler());
            return handlers;
        }

        /// <summary>
        /// genericType must be an open generic definition. This checks the interfaces, then the
        /// type itself, then each base class up to object.
        /// </summary>
        static bool IsAssignableToGenericType(Type givenType, Type genericType)
        {
            var interfaceTypes = givenType.GetInterfaces();
            foreach (var it in interfaceTypes)
            {
                if (it.IsGenericType && it.GetGenericTypeDefinition() == genericType)
                    return true;
            }

            if (givenType.IsGenericType && givenType.GetGenericTypeDefinition() == genericType)
                return true;

            Type baseType = givenType.BaseType;
            if (baseType == null) return false;

            return IsAssignableToGenericType(baseType, genericType);
        }

        public async Task<AuthorizationResult> AuthorizeAsync(ClaimsPrincipal user, object resource,
            IEnumerable<IAuthorizationRequirement> requirements)
        {
            // user and resource are passed on without checks.
            if (requirements == null)
            {
                throw new ArgumentNullException(nameof(requirements));
            }

            var authContext = _contextFactory.CreateContext(requirements, user, resource);
            var handlers = await _handlers.GetHandlersAsync(authContext).ConfigureAwait(false);
            var defaultHandler = handlers.FirstOrDefault(h => h is DefaultAuthorizationHandler);
            foreach (var handler in handlers.Where(h => h != defaultHandler))
            {
                await handler.HandleAsync(authContext).ConfigureAwait(false);
                // A new AuthorizationOptions leaves this flag true, so every handler runs even
                // after one has failed.
                if (!_options.InvokeHandlersAfterFailure && authContext.HasFailed)
                {
                    break;
                }
            }

            // Check is failed before the default handler is called since the next call to HasSucceeded
            // will re-evaluate the auth requirements.  If a requirement has since been added the default handler
            // will not be run when it should.
            if (defaultHandler != null && !authContext.HasFailed && !authContext.HasSucceeded)
            {
                await defaultHandler.HandleAsync(authContext).ConfigureAwait(false);
            }

            // This succeeds only when every requirement was met and no handler called Fail.
            var result = _evaluator.Evaluate(authContext);

            return result;
        }


        /// <summary>
        /// Always throws. Callers must use the overload that takes requirements.
        /// </summary>
        public Task<AuthorizationResult> AuthorizeAsync(ClaimsPrincipal user, object resource, string policyName)
        {
            throw new NotSupportedException();
        }
    }
}
