/*
 * Base entity whose behaviour is driven by attributes found through reflection. It stamps
 * properties marked CreationDate or ModificationDate, derives the parent from properties marked
 * RelatedEntity, writes or clears Key properties, and appends a suffix to Name-marked properties.
 * Each instance method forwards to a static overload taking IBaseEntity, so the same logic applies
 * to entities that do not derive from this class.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;

namespace Calvora.Common;

public abstract class SharedBaseEntity : IBaseEntity
{

    [IgnoreDataMember]
    public EntityState EntityState { get; set; }

    public void OnCreate()
    {
        OnCreate((IBaseEntity)this);
    }

    public static void OnCreate(IBaseEntity entity)
    {
        // One timestamp is shared, so a new entity's creation and modification dates are equal.
        var now = DateTimeOffset.Now;
        var dateProps = entity.GetType().GetProperties()
            .Where(prop => Attribute.IsDefined(prop, typeof(CreationDateAttribute)));
        foreach (PropertyInfo prop in dateProps)
        {
            prop.SetValue(entity, now);
        }

        var modificationDateProps = entity.GetType().GetProperties()
            .Where(prop => Attribute.IsDefined(prop, typeof(ModificationDateAttribute)));
        foreach (PropertyInfo prop in modificationDateProps)
        {
            prop.SetValue(entity, now);
        }
    }

    public void OnUpdate()
    {
        OnUpdate((IBaseEntity)this);
    }

    public static void OnUpdate(IBaseEntity entity)
    {
        var modificationDateProps = entity.GetType().GetProperties()
            .Where(prop => Attribute.IsDefined(prop, typeof(ModificationDateAttribute)));
        foreach (PropertyInfo prop in modificationDateProps)
        {
            prop.SetValue(entity, DateTimeOffset.Now);
        }
    }

    public override string ToString()
    {
        // For example, an Order with identifier 42 prints "Order 42".
        return $"{GetType().Name} {GetIdentifier()}";
    }

    public abstract object GetIdentifier();
    public abstract long? GetNumericIdentifier();

    public virtual ParentDefinition? GetParent()
    {
        return GetParent((IBaseEntity)this);
    }

    public static ParentDefinition? GetParent(IBaseEntity entity)
    {
        PropertyInfo[] props = entity.GetType().GetProperties();
        var relatedProps = props.Where(prop => Attribute.IsDefined(prop, typeof(RelatedEntity)));
        foreach (PropertyInfo prop in relatedProps)
        {
            RelatedEntity? relatedEntity = prop.GetCustomAttribute<RelatedEntity>();
            // Only Parent and ParentContainer relations count; the first such property that passes
            // the checks below decides the result.
            if (relatedEntity.RelationType != RelationType.Parent &&
                relatedEntity.RelationType != RelationType.ParentContainer)
            {
                continue;
            }

            var parentEntity = prop.GetValue(entity) as IBaseEntity;
            // With no loaded parent, the identifier is read from the property the attribute names
            // in IdentifierPropertyName.
            var parentIdentifier = parentEntity != null
                ? parentEntity.GetIdentifier()
                : props.FirstOrDefault(p => p.Name == relatedEntity.IdentifierPropertyName).GetValue(entity);
            // A long identifier of zero or less means this property has no parent, so the search
            // moves to the next property.
            if (parentEntity == null && parentIdentifier is long l && l <= 0)
            {
                continue;
            }

            // A null identifier instead ends the search with null, without looking at later
            // properties.
            if (parentEntity == null && parentIdentifier == null)
            {
                return null;
            }

            // ParentType is the declared type of the navigation property, even when only the
            // identifier is known.
            return new ParentDefinition
            {
                Parent = parentEntity,
                ParentIdentifier = parentIdentifier,
                ParentType = prop.PropertyType
            };
        }

        return null;
    }

    public void SetIdentifier(object identifier)
    {
        SetIdentifier((IBaseEntity)this, identifier);
    }

    public void ResetIdentifier()
    {
        var props = GetType().GetProperties();
        var idProps = props.Where(prop => Attribute.IsDefined(prop, typeof(KeyAttribute)));
        foreach (var idProp in idProps)
        {
            idProp.SetValue(this, null);
        }
    }

    public static void SetIdentifier(IBaseEntity entity, object identifier)
    {
        // A string identifier is written only to string Key properties; for example, with keys
        // long Id and string Code, "X" sets Code alone, while any other identifier goes to every
        // Key property.
        var stringIdentifier = identifier is string;
        var props = entity.GetType().GetProperties();
        var idProps = props.Where(prop => Attribute.IsDefined(prop, typeof(KeyAttribute)));
        foreach (var idProp in idProps)
        {
            if (stringIdentifier && idProp.PropertyType != typeof(string))
            {
                continue;
            }

            idProp.SetValue(entity, identifier);
        }
    }

    public void ApplySuffix(string suffix)
    {
        var props = GetType().GetProperties();
        var nameProps = props.Where(prop => Attribute.IsDefined(prop, typeof(NameAttribute)));
        foreach (var nameProp in nameProps)
        {
            // A null name becomes just the suffix, because concatenation treats null as empty.
            nameProp.SetValue(this, (string)nameProp.GetValue(this) + suffix);
        }
    }
    
    public virtual CopyRestriction GetCopyRestriction()
    {
        return CopyRestriction.NoRestriction;
    }

    [IgnoreDataMember]
    public virtual bool Deleted { get; set; }
}
