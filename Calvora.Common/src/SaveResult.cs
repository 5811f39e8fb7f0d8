/*
 * Describes the outcome of saving one entity; the exception is excluded from data-contract
 * serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Calvora.Common
{
    public class SaveResult
    {
        public SaveResultTypes Result { get; set; }
        public object Identifier { get; set; }
        public string EntityType { get; set; }
        [IgnoreDataMember] public Exception Exception { get; set; }
    }
}
