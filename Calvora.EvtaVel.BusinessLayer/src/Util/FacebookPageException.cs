/*
 * Exception subtype with no added members, offering the three standard constructors that pass
 * their arguments straight to Exception.
 */
using System;

namespace Calvora.EvtaVel.BusinessLayer.Util;

[Serializable]
public class FacebookPageException : Exception
{
    public FacebookPageException()
    {
    }

    public FacebookPageException(string message)
        : base(message)
    {
    }

    public FacebookPageException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
