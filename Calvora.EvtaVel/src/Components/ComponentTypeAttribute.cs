using System;

namespace Calvora.EvtaVel.Components
{
    /// <summary>
    /// Names the component type a TemplateComponentConfiguration class configures.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ComponentTypeAttribute : Attribute
    {
        public TemplateComponentTypes ComponentType { get; }

        public ComponentTypeAttribute(TemplateComponentTypes componentType)
        {
            ComponentType = componentType;
        }
    }
}
