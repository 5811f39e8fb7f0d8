/*
 * Clears related-entity references on a mapped destination when they point to a different record
 * than the destination's own identifier property, and carries an existing creation date from
 * destination back to source. Only properties marked with the RelatedEntity attribute are
 * inspected.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.DAL;
using Calvora.DAL.Entities;
using System.Reflection;

namespace Calvora.EvtaVel.BusinessLayer.Common
{
    public partial class CommonProfile : Profile
    {
        public static void SetNullToChangedRelated(IBaseEntity source, IDataBaseEntity<IxraNix> destination)
        {
            var properties = destination.GetType().GetProperties();
            var relatedProperties = properties
                .Where(prop => Attribute.IsDefined(prop, typeof(RelatedEntity)));
            foreach (var prop in relatedProperties)
            {
                var propValue = prop.GetValue(destination);
                // Null values and values not implementing IDataBaseEntity<IxraNix> are skipped.
                if (propValue != null && propValue is IDataBaseEntity<IxraNix>)
                {
                    var relatedAtt = (RelatedEntity)prop.GetCustomAttribute(typeof(RelatedEntity));
                    var identifierPropName = relatedAtt.IdentifierPropertyName;
                    if (!String.IsNullOrEmpty(identifierPropName))
                    {
                        var identifierProperty = properties.FirstOrDefault(p => p.Name == identifierPropName);
                        var relatedId = (propValue as IDataBaseEntity<IxraNix>).GetNumericIdentifier();
                        var identifierValue = identifierProperty.GetValue(destination);
                        // For example, a related object with id 7 while the identifier property
                        // holds 5 is cleared, but it is kept when both hold 7 or when the related
                        // id is null or 0.
                        if (relatedId.HasValue && relatedId.Value != 0 && !relatedId.Equals(identifierValue))
                        {
                            prop.SetValue(destination, null);
                        }
                    }
                }
            }
        }

        void KeepDates(IBaseEntityWithDates source, INorleTroEntityWithDates destination)
        {
            // MinValue counts as unset, so the source keeps its own date in that case.
            if (destination.CreationDate != DateTimeOffset.MinValue)
            {
                source.CreationDate = destination.CreationDate;
            }
        }
    }
}
