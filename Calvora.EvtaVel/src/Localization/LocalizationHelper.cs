/*
 * Lowercases a language code and passes it to EnumUtils.FromDescription to get a
 * StudioWebLanguage.
 */
using Calvora.Common.Enums;

namespace Calvora.EvtaVel.Localization
{
    public class LocalizationHelper
    {

        public static StudioWebLanguage GetStudioWebLangFromCode(string code)
        {
            return EnumUtils<StudioWebLanguage>.FromDescription(code.ToLower());
        }
    }
}
