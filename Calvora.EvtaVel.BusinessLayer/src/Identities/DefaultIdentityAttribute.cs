/*
 * Attribute that stores the Type given to its constructor in a read-only property.
 */
using System;

namespace Calvora.EvtaVel.BusinessLayer.Identities;

public class DefaultIdentityAttribute : Attribute
{
    public DefaultIdentityAttribute(Type type)
    {
        Type = type;
    }

    public Type Type { get; }
}
