/*
 * A clip that points at another clip. Building it from a target copies the target's playback
 * settings (title, languages, transitions, play length, paging, priority, volume) and stores the
 * target's id in TargetClipId. When the target is itself a reference clip, the stored id is that
 * reference's own target. So a reference made from a reference points at the same clip, not at the
 * intermediate reference.
 */
using Calvora.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Messages;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using Calvora.EvtaVel.Data.Schedule;

namespace Calvora.EvtaVel.Playlist.Clips
{
    [ClipType(PlaylistClipType.ReferenceClip)]
    public class ReferenceClip : Clip
    {
        public static bool ValidateType(PlaylistClipType clipType, string? clipSubType = null) => clipType == PlaylistClipType.ReferenceClip;
         public ReferenceClip() : base(PlaylistClipType.ReferenceClip)
         {
         }

        /// <summary>
        /// A null target leaves every copied field at its default and TargetClipId at zero.
        /// </summary>
        public ReferenceClip(Clip targetClip) : base(PlaylistClipType.ReferenceClip)
        {
            if (targetClip != null)
            {
                this.InitializeValues(targetClip);
            }
        }

        public void InitializeValues(Clip targetClip)
        {
            this.Active = targetClip.Active;
            this.ClipTitle = targetClip.ClipTitle;
            this.ClipDynamicFieldList = targetClip.ClipDynamicFieldList;
            this.DoesNotEnd = targetClip.DoesNotEnd;
            this.Languages = targetClip.Languages;
            this.LanguageTransitionDuration = targetClip.LanguageTransitionDuration;
            this.LanguageTransitionType = targetClip.LanguageTransitionType;
            this.PlayFullScreen = targetClip.PlayFullScreen;
            this.PlayLength = targetClip.PlayLength;
            this.PlayLengthIsVariable = targetClip.PlayLengthIsVariable;
            this.ShuffleData = targetClip.ShuffleData;
            this.TransitionDuration = targetClip.TransitionDuration;
            this.TransitionType = targetClip.TransitionType;
            this.Priority = targetClip.Priority;
            this.Volume = targetClip.Volume;
            this.DataPagingAdditionalPlaylengthPerElement = targetClip.DataPagingAdditionalPlaylengthPerElement;
            this.DataPagingPagePlaylength = targetClip.DataPagingPagePlaylength;
            this.DataPagingUsePagingAsPlaylength = targetClip.DataPagingUsePagingAsPlaylength;

            // Assumes that any clip whose ClipType is ReferenceClip is a ReferenceClip instance.
            // If it is not, the "as" cast yields null and reading TargetClipId throws.
            this.TargetClipId = targetClip.ClipType != PlaylistClipType.ReferenceClip ? targetClip.Id : (targetClip as ReferenceClip).TargetClipId;
        }

        public long TargetClipId { get; set; }

        /// <summary>
        /// Left out of data-member serialization. It is resolved through TargetClipId as a required
        /// related entity.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(TargetClipId))]
        public Clip TargetClip { get; set; }
    }
}
