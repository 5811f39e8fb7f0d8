/*
 * Stores the templates scheduled on a display, mapping PlayerDisplayTemplate rows and their
 * related recurrence, dynamic input, font, date and color theme data to the DisplayTemplateLink
 * model. Reads go through GetQuery and AutoMapper. Writes gathered in a batch are reordered in
 * EndBatch before the base class saves them, so each display's templates end up numbered 1, 2, 3
 * and on with no gaps. Parents are the PlayerDisplay rows that own a template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Extensions;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Display;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Calvora.Identity;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DisplayTemplateLinkRepository : BaseJalbeNorRepository<DisplayTemplateLink, PlayerDisplayTemplate>
    {
        #region Constructor

        public DisplayTemplateLinkRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        #endregion

        #region Actions

        /// <summary>
        /// Returns null when no row is found. The mapping uses the runtime entity and model types,
        /// and the as cast also turns an unexpected mapped type into null.
        /// </summary>
        public override async Task<IBaseEntity> GetAsync(object identifier, System.Threading.CancellationToken cancellationToken = default)
        {
            var dbDisplayTemplate = await _GetDatabaseEntityAsync(identifier).ConfigureAwait(false);
            if (dbDisplayTemplate != null)
                return _mapper.Map(dbDisplayTemplate, typeof(PlayerDisplayTemplate), typeof(DisplayTemplateLink)) as DisplayTemplateLink;
            else
                return null;
        }

        protected override IQueryable<PlayerDisplayTemplate> GetQuery()
        {
            return GetQuery(_context);
        }

        /// <summary>
        /// This method is static so the same include set can be applied to any context instance;
        /// the instance GetQuery above passes its own context.
        /// </summary>
        public static IQueryable<PlayerDisplayTemplate> GetQuery(IxraNix context)
        {
            return context.PlayerDisplayTemplates
                .Include(p => p.LinkDisplayModelRecurrenceOptions)
                    .ThenInclude(l => l.RecurrenceOption)
                .Include(p => p.PlayerDisplayModelDynamicInputValues)
                .Include(p => p.PlayerDisplayTemplatesFontFamilies)
                .Include(p => p.PlayerDisplayTemplateDates)
                .Include(p => p.PlayerDisplayTemplateColorThemes);
        }

        public override async Task<SaveResult> EndBatch()
        {
            #region Position

            // Batched entities are handled one display at a time, because positions are only
            // compared within a display.
            foreach (var display in batchedDbEntities.GroupBy(c => c.DisplayId))
            {
                // The rows are tracked so that the renumbering below changes the stored rows. Rows
                // already marked Added are dropped from the working list.
                var allDbTemplatesLinkDisplay = (await _context.PlayerDisplayTemplates
                    .AsTracking().Where(c => c.DisplayId == display.Key).OrderBy(c => c.Position).ToListAsync()
                    .ConfigureAwait(false)).Where(c => c.EntityState != Calvora.Common.EntityState.Added).ToList();

                // Rows of this display that are not in the batch get SkipBeforeTrack set, but they
                // stay in the list and are renumbered.
                foreach (var c in allDbTemplatesLinkDisplay.Where(c => !display.Any(oc => oc.Id == c.Id)))
                {
                    c.SkipBeforeTrack = true;
                }

                // Requested positions are applied in ascending order, so negative ones are placed
                // first, then zero, then positive ones.
                foreach (var clip in display.OrderBy(c => c.Position))
                {
                    int NewPosition = 0;
                    var originalTemplateLinkDisplay = allDbTemplatesLinkDisplay.FirstOrDefault(c => c.Id == clip.Id);
                    // Position 0 on a row that already exists keeps it where it is: the row is
                    // lifted out at its current index and put back there.
                    if (originalTemplateLinkDisplay != null &&
                        clip.Position == 0)
                    {
                        NewPosition = allDbTemplatesLinkDisplay.FindIndex(c => c.Id == clip.Id);
                        allDbTemplatesLinkDisplay.Remove(originalTemplateLinkDisplay);
                    }
                    else
                    {
                        if (originalTemplateLinkDisplay != null)
                        {
                            allDbTemplatesLinkDisplay.Remove(originalTemplateLinkDisplay);
                        }

                        // Positive positions are 1-based. A negative position counts from the end
                        // after the row is removed: with 4 others, -1 gives index 4 (last) and -2
                        // gives 3. A new row with position 0 gets 5, which the clamp below reduces
                        // to 4, so the row is appended.
                        if (clip.Position > 0)
                        {
                            NewPosition = clip.Position - 1;
                        }
                        else
                        {
                            //Negative position, last minus clip position
                            NewPosition = allDbTemplatesLinkDisplay.Count() + clip.Position + 1;
                        }
                    }

                    if (NewPosition < 0)
                    {
                        NewPosition = 0;
                    }

                    if (NewPosition > allDbTemplatesLinkDisplay.Count)
                    {
                        NewPosition = allDbTemplatesLinkDisplay.Count;
                    }

                    allDbTemplatesLinkDisplay.Insert(NewPosition, clip);
                }

                // All rows, batched or not, are rewritten as consecutive 1-based positions in list
                // order.
                int i = 1;
                foreach (var clip in allDbTemplatesLinkDisplay)
                {
                    clip.Position = i;
                    i++;
                }
            }
            #endregion

            return await base.EndBatch().ConfigureAwait(false);
        }

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var displayDefinitionType = typeof(DisplayDefinition);

            // Finds every display that owns a template with this Id and returns the display ids.
            // An unknown template gives an empty list.
            return await _context.PlayerDisplay
                .Where(p => p.PlayerDisplayTemplates.Any(c => c.Id == (long)identifier))
                .Select(p => new TypeWithIdentifier()
                {
                    EntityType = displayDefinitionType,
                    Identifier = p.Id
                })
                .ToListAsync()
                .ConfigureAwait(false);
        }

        #endregion
    }
}
