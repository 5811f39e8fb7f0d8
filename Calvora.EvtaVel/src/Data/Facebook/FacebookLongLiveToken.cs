/*
 * Holds a token reply: the token type, its lifetime in expires_in, the token string, and error and
 * error_description. The error fields let the same object carry a failed reply, and they stay null
 * when absent.
 */
namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookLongLiveToken
    {
        public string token_type
        {
            get;
            set;
        }

        public int expires_in
        {
            get;
            set;
        }

        public string access_token
        {
            get;
            set;
        }

        public string error
        {
            get;
            set;
        }

        public string error_description
        {
            get;
            set;
        }
    }
}
