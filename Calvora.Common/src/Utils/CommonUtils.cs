/*
 * Holds a numeric-type test and a shared static group identifier.
 */
namespace Calvora.Common.Utils;

public static class CommonUtils
{
    public static Boolean IsNumericType(Type type)
    {
        switch (Type.GetTypeCode(type))
        {
            case TypeCode.Byte:
            case TypeCode.SByte:
            case TypeCode.UInt16:
            case TypeCode.UInt32:
            case TypeCode.UInt64:
            case TypeCode.Int16:
            case TypeCode.Int32:
            case TypeCode.Int64:
            case TypeCode.Decimal:
            case TypeCode.Double:
            case TypeCode.Single:
                return true;
            // Nullable<T> reports TypeCode.Object, so it is unwrapped and tested again: int? gives
            // true, DateTime? false. Enums report their underlying code and so count as numeric.
            case TypeCode.Object:
                return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>) &&
                       IsNumericType(Nullable.GetUnderlyingType(type));
            default:
                return false;
        }
    }
    
    public static long EvvavioGroupId = 1L;
}
