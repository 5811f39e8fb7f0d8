/*
 * Defines a real-estate group, with its notification flags, and four subtypes that select members
 * by firm codes, office codes, member codes or IDX ids. The KnownType attributes and the
 * NJsonSchema inheritance converter let a subtype held in a Group reference survive data-contract
 * and JSON serialization. In JSON the concrete type is carried in a property named discriminator.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Calvora.Common;
using NJsonSchema.NewtonsoftJson.Converters;
using Newtonsoft.Json;
using Calvora.RealEstate.Members;

namespace Calvora.EvtaVel.Data.RealEstate
{
    [KnownType(typeof(GroupByMember))]
    [KnownType(typeof(GroupByOffice))]
    [KnownType(typeof(GroupByFirm))]
    [KnownType(typeof(GroupByIdx))]
    [CopyRestrictionsAttribute(CopyRestriction.NoRestriction)]

    [JsonConverter(typeof(JsonInheritanceConverter), "discriminator")]
    public class Group : BaseEntity
    {
        public string Name { get; set; }
        public RealEstateGroupType Type { get; set; }
        public DateTime LastUpdated { get; set; }
        public string Phone { get; set; }
        public bool NON_MLS { get; set; }
        public string Description { get; set; }
        public long ProviderId { get; set; }
        public string DataProviderCode { get; set; }
        public bool SendEmailToAgent { get; set; }
        public bool SendEmailToOffice { get; set; }
        public bool SendEmailToOther { get; set; }
        public string OtherEmailAddress { get; set; }
    }

    /// <summary>
    /// Each subtype's list starts empty rather than null, so callers can add codes directly. It
    /// becomes null only if a caller assigns null.
    /// </summary>
    public class GroupByFirm : Group
    {
        #region attribs

        public List<string> FirmCodes { get; set; } = new List<string>();
        #endregion
    }

    public class GroupByOffice : Group
    {
        #region attribs

        public List<string> OfficeCodes { get; set; } = new List<string>();
        #endregion
    }

    public class GroupByMember : Group
    {
        #region attribs

        public List<string> MemberCodes { get; set; } = new List<string>();
        #endregion
    }

    public class GroupByIdx : Group
    {
        #region attribs        
        public List<long> IdxIds { get; set; } = new List<Int64>();
        #endregion
    }   

    #region Transaction Objects

    /// <summary>
    /// Serializable type with no members of its own; ImmoData keeps a list of these as its
    /// Transactions.
    /// </summary>
    [Serializable]
    public sealed class ImmoTransaction
    {
        #region Attributes
        #endregion
    }

    #endregion
}
