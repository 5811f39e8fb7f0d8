/*
 * Declares an empty abstract class with no members of its own.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;

namespace Calvora.EvtaVel.BusinessLayer
{
    public abstract class BaseServices
    {
    }
}
