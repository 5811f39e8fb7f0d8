using System;

namespace Calvora.EvtaVel.Attributes
{
    /// <summary>
    /// Marks a string property that holds HTML when the named boolean property is true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class HtmlContentAttribute : Attribute
    {
        public string IsHtmlPropertyName { get; }

        public HtmlContentAttribute(string isHtmlPropertyName)
        {
            IsHtmlPropertyName = isHtmlPropertyName;
        }
    }
}
