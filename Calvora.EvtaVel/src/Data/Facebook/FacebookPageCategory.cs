/*
 * Adds nothing to FacebookData; it only gives the entries of category_list their own type.
 */
using Newtonsoft.Json;

namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookPageCategory : FacebookData
    {
    }
}
