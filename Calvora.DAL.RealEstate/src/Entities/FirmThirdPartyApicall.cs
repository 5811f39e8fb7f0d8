/*
 * Keeps, for each firm code, a non-nullable time of the last third-party API call.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.RealEstate.Entities
{
    public class FirmThirdPartyApicall
    {
        public string FirmCode { get; set; }
        public DateTime LonewolfLastApicall { get; set; }
    }
}
