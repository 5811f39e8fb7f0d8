/*
 * String helpers for case-insensitive search, accent stripping, character filtering, random
 * passwords, and filling {Name} placeholders from an object's members.
 */
using System;
using System.Linq;
using System.Text;

namespace Calvora.Common.Utils;

public class StringUtils
{
    public static int FindIndexInsensitive(string haystack, string needle)
    {
        return haystack.IndexOf(needle, StringComparison.OrdinalIgnoreCase);
    }

    public static bool ContainsInsensitive(string haystack, string needle)
    {
        return StringUtils.FindIndexInsensitive(haystack, needle) >= 0;
    }

    public static String RemoveAccentCharactersFromString(String str)
    {
        if (str == null || str.Length == 0)
        {
            return string.Empty;
        }
        // Encodes into the ISO-8859-8 code page and reads the bytes back as UTF-8.
        var bytes = Encoding.GetEncoding("ISO-8859-8").GetBytes(str);
        return Encoding.UTF8.GetString(bytes);
    }

    public static bool IsNumeric(string str)
    {
        // Decimal parsing uses the current culture, so "12.5" counts as numeric where '.' is the
        // decimal separator.
        return Int32.TryParse(str, out _) || decimal.TryParse(str, out _);
    }
    
    public static string StripSpecialCharactersFromString(String str)
    {
        var buf = new StringBuilder();

        for (int i = 0; i < str.Length; i++)
        {
            // 'A' to 'z' is one code range, so the characters [ \ ] ^ and ` that lie between 'Z'
            // and 'a' also pass.
            if ((str[i] >= '0' && str[i] <= '9') // Numerical
                || (str[i] >= 'A' && str[i] <= 'z') // Characters
                || (str[i] == '.') || (str[i] == '_')) // Dots
            {
                buf.Append(str[i]);
            }
        }

        return buf.ToString();
    }

    public static string GeneratePassword(int length, string? specialChars = "")
    {
        specialChars = specialChars == null ? "" : specialChars;
        var validChars =
            ("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789" + specialChars).ToCharArray();
        // Each character uses four random bytes: length 8 uses 32 bytes, and each UInt32 is
        // reduced modulo the alphabet size (62 plus any special characters).
        byte[] randomBytes = new byte[4 * length];
        using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
        {
            rng.GetBytes(randomBytes);
        }

        var buf = new StringBuilder(length);
        for (int i = 0; i < length; i++)
        {
            int randomValue = (int)(BitConverter.ToUInt32(randomBytes, i * 4) % validChars.Length);
            buf.Append(validChars[randomValue]);
        }

        return buf.ToString();
    }

    public static string FormatMessageText(string? message, object? entity)
    {
        if (entity == null)
        {
            return message;
        }

        var entityType = entity!.GetType();
        // Indexers are skipped because reading them needs arguments.
        var properties = entityType.GetProperties().Where(p => p.GetIndexParameters().Length == 0);
        var fields = entityType.GetFields();
        foreach (var prop in properties)
        {
            var value = prop.GetValue(entity);
            if (value != null)
            {
                // For example, "Hi {Name}" with Name "Ann" becomes "Hi Ann"; a null value removes
                // the placeholder.
                message = message.Replace("{" + prop.Name + "}", value.ToString());
            }
            else
            {
                message = message.Replace("{" + prop.Name + "}", "");
            }
        }

        foreach (var field in fields)
        {
            // Public fields are filled the same way after properties, with null giving an empty
            // string.
            message = message.Replace("{" + field.Name + "}", field.GetValue(entity)?.ToString() ?? "");
        }

        return message;
    }
}
