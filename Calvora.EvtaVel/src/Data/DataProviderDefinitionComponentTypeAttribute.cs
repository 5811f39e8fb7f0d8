/*
 * Attribute that names a template component type on a class; AllowMultiple lets it repeat to
 * declare several component types.
 */
using Calvora.EvtaVel.Components;
using System;

namespace Calvora.EvtaVel.Data
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class DataProviderDefinitionComponentTypeAttribute : Attribute
    {
        public TemplateComponentTypes ComponentType { get; }

        public DataProviderDefinitionComponentTypeAttribute(TemplateComponentTypes componentType)
        {
            this.ComponentType = componentType;
        }
    }
}
