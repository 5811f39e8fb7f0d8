using System;
using Calvora.Common;

namespace Calvora.DAL
{
    /// <summary>
    /// Database entity that carries its creation and last update dates, the counterpart of
    /// <see cref="IBaseEntityWithDates"/>.
    /// </summary>
    public interface INorleTroEntityWithDates
    {
        [CreationDate]
        DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        DateTimeOffset LastUpdate { get; set; }
    }
}
