/*
 * Basic person record, used as a post's author. It holds an id, a full name with its first,
 * middle, last and short parts, a name_format string and a picture kept as a plain string. Every
 * member is a string that starts null, and nothing here builds name from its parts.
 */
namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookUser
    {
        public string id
        {
            get;
            set;
        }
        public string first_name
        {
            get;
            set;
        }
        public string last_name
        {
            get;
            set;
        }
        public string middle_name
        {
            get;
            set;
        }
        public string name
        {
            get;
            set;
        }
        public string name_format
        {
            get;
            set;
        }
        public string picture
        {
            get;
            set;
        }
        public string short_name
        {
            get;
            set;
        }
    }
}
