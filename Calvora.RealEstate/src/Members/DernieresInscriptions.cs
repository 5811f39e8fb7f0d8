/*
 * Wraps a list of reduced listing summaries; the list starts null.
 */
using System.Collections.Generic;

namespace Calvora.RealEstate.Members
{
    public class DernieresInscriptions
    {
        public List<InscriptionReduite> InscriptionReduite { get; set; }
    }
}
