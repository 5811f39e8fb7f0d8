/*
 * Models one comment as settable properties. Other models hold its author, attachment, likes and
 * reactions. A parent of the same type lets replies chain back to the comment they answer.
 */
using Newtonsoft.Json;
namespace Calvora.EvtaVel.Data.Facebook
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    public class Comment
    {
        public Comment()
        {
            // Starting with an empty list lets callers add replies without a null check, though
            // the setter can still replace it with null.
            private_replies = new List<FacebookMessage>();
        }
        public string id { get; set; }
        public StoryAttachment attachment { get; set; }
        public bool can_comment { get; set; }
        public bool can_remove { get; set; }
        public bool can_hide { get; set; }
        public bool can_like { get; set; }
        public bool can_reply_privately { get; set; }
        public int comment_count { get; set; }
        public DateTime created_time { get; set; }
        public FacebookUser from { get; set; }
        public int like_count { get; set; }
        public string message { get; set; }
        public object[] message_tags { get; set; }
        public object @object { get; set; }
        public Comment parent { get; set; }
        public bool user_likes { get; set; }
        public FacebookLikes likes { get; set; }
        public FacebookReactions reactions { get; set; }
        public List<FacebookMessage> private_replies { get; set; }
    }
}
