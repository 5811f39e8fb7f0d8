/*
 * Client code record that groups board transactions, with an office id, a last update time and a
 * byte Active flag.
 */
using System;
using System.Collections.Generic;

namespace Calvora.DAL.RealEstate.Entities
{
    public class LwClientCodeTransactions
    {
        /// <summary>
        /// Starts the transaction collection empty so a new instance accepts added transactions
        /// without a null check.
        /// </summary>
        public LwClientCodeTransactions()
        {
            LwBoardTransaction = new HashSet<LwBoardTransaction>();
        }

        public long Id { get; set; }
        public string ClientCode { get; set; }
        public DateTime LastUpdate { get; set; }
        public string OfficeId { get; set; }
        public byte Active { get; set; }

        public ICollection<LwBoardTransaction> LwBoardTransaction { get; set; }
    }
}
