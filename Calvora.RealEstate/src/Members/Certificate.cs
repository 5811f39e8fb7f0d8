/*
 * Plain data holder for a certificate type with English and French descriptions.
 */
using System;

namespace Calvora.RealEstate.Members
{
    public class Certificate
    {
        public string Type { get; set; }
        public string DescriptionEn { get; set; }
        public string DescriptionFr { get; set; }
    }
}
