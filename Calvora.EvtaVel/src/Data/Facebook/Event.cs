/*
 * Declares a class with no members, so instances carry no data.
 */
using Newtonsoft.Json;
namespace Calvora.EvtaVel.Data.Facebook
{
    public class Event
    {
    }
}
