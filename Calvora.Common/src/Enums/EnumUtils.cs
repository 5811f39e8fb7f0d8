/*
 * Maps enum values to and from the text of their DescriptionAttribute by reflection.
 * GetDescription looks up the field named after the value and returns its first description, or a
 * fallback when there is none. FromDescription scans every public field of T for an exact,
 * case-sensitive match.
 */
using System.ComponentModel;
using System.Reflection;

namespace Calvora.Common.Enums
{
    public class EnumUtils<T>
    {
        public static string GetDescription(T enumValue, string defDesc)
        {
            // The field is found by the value's ToString name, so a combined flags value or an
            // undefined number finds no field and yields the fallback.
            var member = enumValue.GetType().GetField(enumValue.ToString());
            if (null != member)
            {
                var attributes = member.GetCustomAttributes(typeof(DescriptionAttribute), true);
                if (attributes != null && attributes.Length > 0)
                {
                    return ((DescriptionAttribute)attributes[0]).Description; 
                }
            }  
            return defDesc;
        }

        public static string GetDescription(T enumValue)
        {
            return GetDescription(enumValue, string.Empty);
        }

        public static T FromDescription(string description)
        {
            var fields = typeof(T).GetFields();
            foreach (FieldInfo field in fields)
            {
                var attributes = field.GetCustomAttributes(typeof(DescriptionAttribute), true);
                if (attributes != null)
                {
                    foreach (var attribute in attributes)
                    {
                        if (((DescriptionAttribute)attribute).Description.Equals(description))
                        {
                            return (T)field.GetValue(null);
                        }
                    }
                }
            }

            return default(T);
        }
    }
}
