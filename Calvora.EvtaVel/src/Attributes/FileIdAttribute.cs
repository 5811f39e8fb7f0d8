using System;

namespace Calvora.EvtaVel.Attributes
{
    /// <summary>
    /// Marks a property that holds the id of a file.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FileIdAttribute : Attribute
    {
    }
}
