using Newtonsoft.Json;
namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookEvent
    {
    }
}
