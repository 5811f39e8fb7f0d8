using System;
using System.Runtime.Serialization;

namespace Calvora.Common
{
    public class DeleteResult
    {
        public DeleteResultTypes Result { get; set; }
        public object Identifier { get; set; }
        public string EntityType { get; set; }
        /// <summary>
        /// Left out of data-contract serialization, like SaveResult.Exception.
        /// </summary>
        [IgnoreDataMember] public Exception Exception { get; set; }
    }
}
