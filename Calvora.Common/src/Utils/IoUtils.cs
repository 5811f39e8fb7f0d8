/*
 * File-name and path helpers.
 */
using System.Text.RegularExpressions;

namespace Calvora.Common.Utils;

public static class IoUtils
{
    public static string MakeValidFileName(string name, string? extension = null)
    {
        string invalidRegStr = @"[<>:""\|?*/\\\x00-\x1F]+";

        string safeName = Regex.Replace(name, invalidRegStr, "_");
        // Each run of forbidden or control characters becomes one '_', trailing dots and spaces
        // are removed, and the extension is appended as given: "a:b?.txt." gives "a_b_.txt".
        return safeName.TrimEnd(new char[] { '.', ' ' }) + (extension != null ? extension : "");
    }

    /// <summary>
    /// Returns whether a path is a local file
    /// </summary>
    /// <param name="p"></param>
    /// <returns></returns>
    public static bool IsLocalPath(string p)
    {
        if (string.IsNullOrEmpty(p))
        {
            return false;
        }

        // A relative path makes the Uri constructor throw rather than return false.
        var uri = new Uri(p);
        return uri.IsFile;
    }

    public static bool IsValidFileName(string name)
    {
        var regex = new Regex(@"^(?!.*\.\.)[^\\\/:*?""<>|]+$");
        return regex.IsMatch(name);
    }
}
