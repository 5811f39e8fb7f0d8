using System.ComponentModel.DataAnnotations;

namespace Calvora.Common.Logging
{
    /// <summary> Classes related to some log messages. </summary>
    public class EntityType : BaseEntity
    {
        /// <summary> The complete class name. </summary>
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.Validation_RequiredField))]
        [StringLength(200)]
        public string ClassName { get; set; }
    }
}
