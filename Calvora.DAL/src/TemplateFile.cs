/*
 * Associates a template with a stored file through TemplateId and FileId, with navigations to
 * both.
 */
using Calvora.Common;


namespace Calvora.DAL.Entities
{
    /// <summary>
    /// BO class implementation for 'TemplateFile' table object
    /// </summary>	
    
    public class TemplateFile : NorleTroEntity
    {

		

        public long TemplateId { get; set; }

        public long FileId { get; set; }

        /// <summary>
        /// Both navigations are tagged as Requirement relations on their id fields.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, "FileId")]
        public File File { get; set; }

        [RelatedEntity(RelationType.Requirement, "TemplateId")]
        public Template Template { get; set; }

        
        
    }
}
