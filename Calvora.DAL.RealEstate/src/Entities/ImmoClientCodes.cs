/*
 * Stores a client code for each provider, with a name, firm code, token, creation date, two
 * optional byte flags, and MaxNbPhotos, a byte limited to 0 through 255.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.RealEstate.Entities
{
    public class ImmoClientCodes
    {
        public long Id { get; set; }
        public long ProviderId { get; set; }
        public string ClientCode { get; set; }
        public string Name { get; set; }
        public DateTime DateCreate { get; set; }
        public byte? GetTransactions { get; set; }
        public byte? Active { get; set; }
        public string FirmCode { get; set; }
        public string ClientToken { get; set; }
        public byte MaxNbPhotos { get; set; }

    }
}
