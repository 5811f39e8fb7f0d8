/*
 * Wraps a clip and its page data as a datasource record. Its identifiers come from the clip and
 * the pages, and its update time comes from the input.
 */
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookClipData : BaseDatasourceData
    {
        protected FacebookClip FacebookClip;

        public override string UniqueIdentifier => FacebookClip.DataUniqueIdentifiers.First().Value;

        /// <summary>
        /// Joins the page identifiers with commas; for example, pages "A" and "B" give
        /// "FacebookPages_A,B", and no pages give "FacebookPages_".
        /// </summary>
        public override string DataIdentifier => "FacebookPages_" + string.Join(",", Page.Select(p => p.DataIdentifier).ToArray());

        public IEnumerable<FacebookPage> Page { get; set; } = new List<FacebookPage>();

        public FacebookClipData(FacebookClip clip, FacebookWithModificationDate data)
        {
            FacebookClip = clip;
            // The cast works because Page still holds its initial List; a null page leaves that
            // list empty.
            if (data.Page is not null) ((List<FacebookPage>)Page).Add(data.Page);
            LastUpdate = data?.LastModificationDate ?? DateTimeOffset.MinValue;
        }

        #region Interface IDatasource
        public override IDictionary<string, ICollection<object>> GetEntitiesInUse()
        {
            // Redes sociales
            return new Dictionary<string, ICollection<object>>();
        }
        #endregion
    }
}
