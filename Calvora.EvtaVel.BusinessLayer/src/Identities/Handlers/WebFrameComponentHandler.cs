/*
 * Supplies the parent of a web frame component for authorization: the display template link named
 * by its TemplateLinkId. GetDataBaseParentDefinition builds it from the stored row and
 * GetParentDefinition from the submitted entity, and both go through _GetParentDefinition.
 */
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Display;
using Calvora.Common;

using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

internal sealed class WebFrameComponentHandler : BaseAuthorizationHandler<WebFrameComponent, long>
{
    public WebFrameComponentHandler(WebFrameComponent entity,
                                    JalbeNorAuthorizationRequirement requirement,
                                    Microsoft.AspNetCore.Authorization.AuthorizationHandlerContext context,
                                    IdentityWithHandlers identity,
                                    Operations? operation = null)
        : base(entity, requirement, context, identity, operation)
    {
    }

	protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
	{
		// Only Id and DisplayTemplateId are loaded, and DisplayTemplateId is copied into
		// TemplateLinkId. If no row has this Id, null is returned instead of a definition.
		WebFrameComponent? component = await DbContext.WebComponentConfigs.Where(d => d.Id == Entity.Id)
													   .Select(d => new WebFrameComponent()
													   {
														   Id = d.Id,
														   TemplateLinkId = d.DisplayTemplateId
													   })
													   .FirstOrDefaultAsync().ConfigureAwait(false);
		if (component is null)
			return null;

		return _GetParentDefinition(component);
	}

    protected override Task<ParentDefinition> GetParentDefinition()
    {
        return Task.FromResult(_GetParentDefinition(Entity));
    }

    private ParentDefinition _GetParentDefinition(WebFrameComponent component)
    {
        // The parent is a stub holding only the Id. For TemplateLinkId 42 this gives
        // ParentIdentifier 42, ParentType DisplayTemplateLink and a DisplayTemplateLink with Id
        // 42.
        return new()
        {
            ParentIdentifier = component.TemplateLinkId,
            ParentType = typeof(DisplayTemplateLink),
            Parent = new DisplayTemplateLink()
            {
                Id = component.TemplateLinkId
            }
        };
    }
}
