// Stand-in for DotNetBrowser's frames and JavaScript objects (namespaces DotNetBrowser.Frames and
// DotNetBrowser.Js): a frame keeps the URL, status and HTML of its last load; no script runs, so
// ExecuteJavaScript answers the type's default, except "window", the frame's own global object,
// whose properties (injected handlers) are kept by name, and a promise, which settles at once: a
// media capabilities query with the answer of a build without platform decoders, any other script
// with undefined.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DotNetBrowser.Js;

namespace DotNetBrowser.Frames
{
    public class Frame
    {
        private JsObject window = new JsObject();

        public bool IsMain { get; }
        public string Url { get; private set; }
        public int StatusCode { get; private set; }
        public string Html { get; private set; }

        internal Frame(bool isMain)
        {
            IsMain = isMain;
        }

        internal void Loaded(string url, int statusCode, string html)
        {
            Url = url;
            StatusCode = statusCode;
            Html = html;
            window = new JsObject();
        }

        public Task<object> ExecuteJavaScript(string javaScript)
        {
            return ExecuteJavaScript<object>(javaScript);
        }

        public Task<T> ExecuteJavaScript<T>(string javaScript)
        {
            if (javaScript.Trim() == "window" && window is T global)
            {
                return Task.FromResult(global);
            }

            if (typeof(T) == typeof(IJsPromise))
            {
                const string decodingInfo = "navigator.mediaCapabilities.decodingInfo(";
                var value = javaScript.StartsWith(decodingInfo) ? DecodingInfo(javaScript[decodingInfo.Length..^1]) : null;
                return Task.FromResult((T)(object)new JsPromise(value));
            }

            return Task.FromResult(default(T));
        }

        /// <summary>
        /// The media capabilities answer of a build without platform decoders: a video type that names
        /// an H.264, VP8, VP9 or AV1 codec plays, HEVC and a type without codecs do not.
        /// </summary>
        private static JsObject DecodingInfo(string configuration)
        {
            var contentType = JsonDocument.Parse(configuration).RootElement.GetProperty("video").GetProperty("contentType").GetString();
            var codecs = Regex.Match(contentType, "codecs=\"?([^\";]+)").Groups[1].Value;
            var supported = codecs.Length > 0 && codecs.Split(',').All(c => Regex.IsMatch(c.Trim(), "^(avc1|vp8|vp9|vp09|av01)", RegexOptions.IgnoreCase));
            var answer = new JsObject();
            answer.Properties["supported"] = supported;
            answer.Properties["smooth"] = supported;
            answer.Properties["powerEfficient"] = false;
            return answer;
        }

        /// <summary>No page is rendered, so no editor command is available.</summary>
        public bool IsCommandEnabled(EditorCommand command) => false;

        public void Execute(EditorCommand command)
        {
        }

        /// <summary>Nothing is rendered, so there is nothing to print.</summary>
        public void Print()
        {
        }

        /// <summary>Without a renderer no source view can be opened.</summary>
        public void ViewSource()
        {
        }
    }

    public class EditorCommand
    {
        public string Name { get; }

        private EditorCommand(string name)
        {
            Name = name;
        }

        public static EditorCommand Paste() => new EditorCommand("Paste");
    }
}

namespace DotNetBrowser.Js
{
    public interface IJsObject
    {
        IDictionary<string, object> Properties { get; }
    }

    public interface IJsPromise : IJsObject
    {
        void Then(Action<object> onFulfilled, Action<object> onRejected);
    }

    internal class JsObject : IJsObject
    {
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
    }

    /// <summary>A promise already settled with its value.</summary>
    internal class JsPromise(object value) : JsObject, IJsPromise
    {
        public void Then(Action<object> onFulfilled, Action<object> onRejected) => onFulfilled(value);
    }
}
