/*
 * Presence status of one member and the time it changed; Membres holds the matching single
 * MembrePresence reference.
 */
using Calvora.DAL.RealEstate;
using System;

namespace Calvora.DAL.RealEstate.Entities
{
    public class MembrePresence
    {
        public int Id { get; set; }
        public string MembreCode { get; set; }

        public int Pstatus { get; set; }
        public DateTime ChangedDate { get; set; }

        public Membres Membre { get; set; }
    }
}
