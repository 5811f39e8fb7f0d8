/*
 * Minimal message record: an identifier string and its text, both null until set.
 */
namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookMessage
    {
        public string id
        {
            get;
            set;
        }
        public string message
        {
            get;
            set;
        }
    }
}
