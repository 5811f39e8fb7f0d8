/*
 * Thrown to signal that the server cannot be reached.
 */
using Calvora.EvtaVel.Iwatch;
using Calvora.EvtaVel.Iwatch.Commands;
using Calvora.EvtaVel.Products.Player;
using System;

namespace Calvora.EvtaVel.Iwatch.ServerAccess
{
    public class OfflineException : Exception { }
}
