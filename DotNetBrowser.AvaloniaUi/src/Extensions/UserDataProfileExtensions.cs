using System.Collections.Generic;
using System.Linq;
using DotNetBrowser.UserData;

namespace DotNetBrowser.AvaloniaUi.Extensions;

internal static class UserDataProfileExtensions
{
    extension(UserDataProfile)
    {
        /// <summary>
        /// Always the same fields in the same order, a missing value as "", so two profiles can be
        /// compared index by index.
        /// </summary>
        public static List<string> ToUserDataProfileValues(UserDataProfile profile)
        {
            return new List<string>
            {
                profile.FullName ?? "",
                profile.StreetAddress ?? "",
                profile.City ?? "",
                profile.PostalCode ?? "",
                profile.Country ?? "",
                profile.PhoneNumber ?? "",
                profile.Email ?? ""
            };
        }

        /// <summary>
        /// One line per non-empty value.
        /// </summary>
        public static string ToNonEmptyUserDataProfileString(IEnumerable<string> values)
        {
            return string.Join('\n', values.Where(v => !string.IsNullOrEmpty(v)));
        }
    }
}
