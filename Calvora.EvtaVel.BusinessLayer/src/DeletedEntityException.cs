using Calvora.Common;
using System;

namespace Calvora.EvtaVel.BusinessLayer
{
    /// <summary>
    /// used when trying to get an entity that is deleted
    /// </summary>
    public class DeletedEntityException:Exception
    {
        /// <summary>
        /// The message uses the entity's ToString() result followed by "is deleted".
        /// </summary>
        public DeletedEntityException(IBaseEntity entity) : base(message: $"{entity} is deleted")
        {
        }

        public DeletedEntityException(string message) : base(message)
        {
        }

        public DeletedEntityException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
