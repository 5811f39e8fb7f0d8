/*
 * Returns the text of an enum member's Description attribute, or the member's name from ToString
 * when the attribute is absent.
 */
using System;
using System.ComponentModel;

namespace Calvora.EvtaVel.Localization;

public static class EnumExtensions
{
    public static string GetDescription(this Enum value)
    {
        var field = value.GetType().GetField(value.ToString());

        var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
        return attribute != null ? attribute.Description : value.ToString();
    }
}
