// Stand-in for DotNetBrowser's network types (namespaces DotNetBrowser.Net, .Net.Handlers, .Net.Proxy,
// .Net.Certificates).
using System.Collections.Generic;
using System.IO;

namespace DotNetBrowser.Net
{
    public class HttpHeader
    {
        public string Name { get; }
        public IEnumerable<string> Values { get; }

        public HttpHeader(string name, params string[] values)
        {
            Name = name;
            Values = values;
        }
    }

    /// <summary>An intercepted request whose response body is written by the application.</summary>
    public class UrlRequestJob
    {
        private readonly MemoryStream body = new MemoryStream();

        /// <summary>
        /// The bytes only collect in a buffer that nothing reads, whereas in DotNetBrowser they
        /// reach the engine as the response body of the intercepted request.
        /// </summary>
        public void Write(byte[] bytes)
        {
            body.Write(bytes, 0, bytes.Length);
        }
    }
}

namespace DotNetBrowser.Net.Handlers
{
    public class ReceiveHeadersParameters
    {
        public IEnumerable<HttpHeader> Headers { get; }

        internal ReceiveHeadersParameters(IEnumerable<HttpHeader> headers)
        {
            Headers = headers;
        }
    }

    public class ReceiveHeadersResponse
    {
        public IEnumerable<HttpHeader> Headers { get; private init; }

        public static ReceiveHeadersResponse OverrideHeaders(IEnumerable<HttpHeader> headers)
        {
            return new ReceiveHeadersResponse { Headers = headers };
        }
    }
}

namespace DotNetBrowser.Net.Proxy
{
    public abstract class ProxySettings
    {
    }

    public class SystemProxySettings : ProxySettings
    {
    }

    public class CustomProxySettings : ProxySettings
    {
        public string ProxyRules { get; }
        public string ExceptionsList { get; }

        public CustomProxySettings(string proxyRules, string exceptionsList)
        {
            ProxyRules = proxyRules;
            ExceptionsList = exceptionsList;
        }
    }
}

namespace DotNetBrowser.Net.Certificates
{
    public class Certificate
    {
    }
}
