/*
 * Holds two enumerations for licence permissions. One names the kind of object a permission
 * applies to, a user or a player, and the other names the feature each permission covers. The
 * class keeps no state, and its constructor does nothing.
 */
namespace Calvora.EvtaVel.BusinessLayer.Licences
{
    public class LicencesTypesPermissions
    {
        public LicencesTypesPermissions()
        {
        }

        /// <summary>
        /// Values start at 0, so USER is the default value of this enum.
        /// </summary>
        public enum LicencesTypesPermissionsObjectTypes
        {
            USER = 0,
            PLAYER = 1
        }

        /// <summary>
        /// Values start at 1, so default(LicencesTypesPermissionsTypes) is 0, which matches no
        /// member.
        /// </summary>
        public enum LicencesTypesPermissionsTypes
        {
            ADVANCED_DISTRIBUTION_MODULE = 1,

            API = 2,

            AUDIT_LOG = 3,

            CLIP_PARKING = 4,

            CLIP_TRANSPORT = 5,

            EMERGENCY_MESSAGE = 6,

            EVENT_CALENDAR = 7,

            EXTERNAL_DATA = 8,

            MEETING_ROOMS = 9,

            REPORTING = 10,

            ROLES_MANAGEMENT = 11,

            TEMPLATE_EDITION = 12,

            WAYFINDDING = 13,

            MENU_REALESTATE = 14,

            CLIP_IMAGE = 15,

            CLIP_VIDEO = 16,

            SCREENSAVER = 17,

            CLIP_FILRSS = 18,

            CLIP_METEO = 19,

            CLIP_YOUTUBE = 20,

            CLIP_VIMEO = 21,

            CLIP_WEBPAGE = 22,

            CLIP_PLAYLIST = 23,

            CLIP_MESSAGE_SIMPLE = 24,

            CLIP_MESSAGE_GROUP = 25,

            CLIP_TEMPLATE = 26,

            CLIP_REALESTATE = 27,

            TEMPLATE_ACTIONS = 28,

            MENU_CONTACT_SALES = 29,

            DISPLAY_TEMPLATE_ADD = 30,

            DISPLAY_TEMPLATE_EDIT = 31,

            DISPLAY_TEMPLATE_DELETE = 32,
            /// <summary>
            /// Each member has an explicit number, running from 1 to 43 with no gaps. Renumbering a
            /// member would change what any integer already stored for it refers to.
            /// </summary>
            DATASOURCEMANAGEMENT = 33,
            CLIP_GOOGLE_DOCS = 34,
            TIMELINE = 35,
            CLIP_OFFICE_WORD = 36,
            CLIP_OFFICE_EXCEL = 37,
            CLIP_OFFICE_POWERPOINT = 38,
            CLIP_OUTLOOK_CALENDAR = 39,
            CLIP_INPUTSOURCE = 40,
            CLIP_LIVESTREAM = 41,
            CLIP_FACEBOOK = 42,
            CLIP_REFERENCE = 43
        }
    }
}
