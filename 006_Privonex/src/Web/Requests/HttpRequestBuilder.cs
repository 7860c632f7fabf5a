using System;
using System.Net;
using System.Text;
using Privonex.Startup.Common.HttpRequest.Enum;
using x1PmknMTNYmjXjJsM9;

namespace Web.Requests
{
    /// <summary>
    /// HttpWebRequest请求设置
    /// </summary>
    internal class HttpRequestBuilder
    {
        internal HttpRequestBuilder(string aUrl, RequestMethod aMethod) : this(aUrl, aMethod, null)
        {
        }

        internal HttpRequestBuilder(string aUrl, RequestMethod aMethod, BrowserProfile aProfile)
        {
            this.url = aUrl;
            this.method = aMethod;
            this.parameters = aProfile;
        }

        private string url;
        internal string GetUrl() { return this.url; }

        private RequestMethod method;
        internal RequestMethod GetMethod() { return this.method; }

        private BrowserProfile parameters;
        internal BrowserProfile GetParameters() { return this.parameters; }

        private string host;
        internal string GetHost() { return this.host; }
        internal void SetHost(string value) { this.host = value; }

        private bool preAuthenticate;
        internal bool GetPreAuthenticate() { return this.preAuthenticate; }
        internal void SetPreAuthenticate(bool value) { this.preAuthenticate = value; }

        private Version httpVersion = HttpVersion.Version11;
        internal Version GetHttpVersion() { return this.httpVersion; }
        internal void SetHttpVersion(Version value) { this.httpVersion = value; }

        private SecurityProtocolType securityProtocol = SecurityProtocolType.SystemDefault;
        internal SecurityProtocolType GetSecurityProtocol() { return this.securityProtocol; }
        internal void SetSecurityProtocol(SecurityProtocolType value) { this.securityProtocol = value; }

        private bool allowAutoRedirect;
        internal bool GetAllowAutoRedirect() { return this.allowAutoRedirect; }
        internal void SetAllowAutoRedirect(bool value) { this.allowAutoRedirect = value; }

        private byte[] data;
        internal byte[] Data { get { return this.data; } set { this.data = value; } }

        // 以下各项调用方只读取，保持默认值
        private readonly Encoding encoding = Encoding.UTF8;
        internal Encoding GetEncoding() { return this.encoding; }

        private readonly WebHeaderCollection headers = new WebHeaderCollection();
        internal WebHeaderCollection GetHeaders() { return this.headers; }

        private readonly bool allowBuffering = false;
        internal bool GetAllowBuffering() { return this.allowBuffering; }

        private readonly bool keepAlive = false;
        internal bool GetKeepAlive() { return this.keepAlive; }

        private readonly int retryCount = 0;
        internal int GetRetryCount() { return this.retryCount; }

        private readonly bool autoDecompress = false;
        internal bool GetAutoDecompress() { return this.autoDecompress; }

        private readonly IWebProxy proxy = null;
        internal IWebProxy GetProxy() { return this.proxy; }

        private readonly string body = null;
        internal string GetBody() { return this.body; }

        private readonly CookieCollection cookies = null;
        internal CookieCollection GetCookies() { return this.cookies; }

        private readonly bool useDefaultCredentials = false;
        internal bool GetUseDefaultCredentials() { return this.useDefaultCredentials; }
    }
}
