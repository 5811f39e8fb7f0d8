/*
 * Joins URL parts by Uri resolution.
 */
namespace Calvora.Common.Utils;

public static class WebUtils
{
    public static string CombineUrl(string basePart, params string[] relativeParts)
    {
        if (relativeParts.Length == 0)
        {
            return basePart;
        }

        var combined = basePart;
        for (int i = 0; i < relativeParts.Length; i++)
        {
            var uri = new Uri(new Uri(combined.TrimEnd('/') + (relativeParts[i].StartsWith("/") ? string.Empty : "/")), relativeParts[i]);
            combined = uri.GetComponents(UriComponents.AbsoluteUri, UriFormat.UriEscaped);
        }

        return combined;
    }
}
