/*
 * Holds Excel settings for a template data source: worksheet, range name, range bounds and a
 * transpose flag. Before tracking, it queues itself as Modified when a row with the same Id
 * already exists, and as Added otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;
using EntityState = Calvora.Common.EntityState;

namespace Calvora.DAL.Entities
{
    /// <summary>
    /// BO class implementation for 'TemplateExcelDataSourceSpecs' table object
    /// </summary>	
    
    public class TemplateExcelDataSourceSpecs : NorleTroEntity
    {

		

        public string RangeName { get; set; }

		

        public string Worksheet { get; set; }

		

        public string RangeFrom { get; set; }

		

        public string RangeTo { get; set; }

        public byte? TransposeData { get; set; }

        /// <summary>
        /// Keyed on this row's own Id, matching the data source's Id.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, "Id")]
        public TemplateDatasource TemplateDatasource { get; set; }
        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // Each call adds this instance to changes exactly once, whichever branch runs.
            var tpl = await context.TemplateExcelDataSourceSpecs.FirstOrDefaultAsync(m => m.Id == this.Id).ConfigureAwait(false);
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
