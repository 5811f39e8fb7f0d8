/*
 * Marks a data provider class with a display name, a Guid and behaviour flags.
 * DataProviderConfiguration.GetDataProviderTypeByGuid compares this Guid to find the provider
 * class.
 */
using System;

namespace Calvora.EvtaVel.Data
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DataProviderDefinitionAttribute : Attribute
    {
        public string Name { get; }
        public Guid Guid { get; }
        public bool SupportedOnIplayer { get; }
        /// <summary>
        /// Base is the only settable property, so it can only be given as a named argument.
        /// </summary>
        public bool Base { get; set; }
        public bool IsPrivate { get; }
        public bool IsContinuousUpdate { get; }

        public DataProviderDefinitionAttribute(string name, string guid, bool supportedOnIplayer = false, bool isPrivate = false, bool isContinuousUpdate = false)
        {
            this.Name = name;
            // new Guid(string) throws FormatException on a malformed string, so a bad argument
            // fails when the attribute is read through reflection.
            this.Guid = new Guid(guid);
            this.SupportedOnIplayer = supportedOnIplayer;
            this.IsPrivate = isPrivate;
            this.IsContinuousUpdate = isContinuousUpdate;
        }
    }
}
