/*
 * Pairs a string Code with an integer count held in numInscriptions.
 */
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.RealEstate.Entities
{
    public class GetNumberOfInscriptions
    {
        
        public string Code { get; set; }
        public int numInscriptions { get; set; }
    }
}
