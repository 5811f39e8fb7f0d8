/*
 * Holds CSV parsing settings for a template data source. Before tracking, it queues itself as an
 * update when a row with its Id exists, and as an insert otherwise.
 */
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using EntityState = Calvora.Common.EntityState;

namespace Calvora.DAL.Entities
{
    /// <summary>
    /// BO class implementation for 'TemplateCsvDataSourceSpecs' table object
    /// </summary>	
    
    public class TemplateCsvDataSourceSpecs : NorleTroEntity
    {

		


        /// <summary>
        /// StringLength(1) limits the delimiter to a single character, such as a comma or a
        /// semicolon.
        /// </summary>
        [StringLength(1)]
        public string Delimiter { get; set; }

        public bool HasHeaders { get; set; }

        /// <summary>
        /// The relation is keyed on this row's own Id, so the specs share their Id with the data
        /// source.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, "Id")]
        public TemplateDatasource TemplateDatasource { get; set; }
        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            var tpl = await context.TemplateCsvDataSourceSpecs.FirstOrDefaultAsync(m => m.Id == this.Id).ConfigureAwait(false);
            if (tpl != null)
            {
                context.Detach(this);
                this.Id = tpl.Id;
                this.EntityState = EntityState.Modified;
                changes.Add(this);
            }
            else
            {
                this.EntityState = EntityState.Added;
                changes.Add(this);
            }
        }
    }
}
