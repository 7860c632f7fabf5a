/*
 * Holds the result of one HTTP exchange as plain fields behind getter and setter pairs. A request
 * helper fills it in, and callers read back the state, status code, body, raw bytes, cookies,
 * headers and error text. The constructor gives each instance an empty cookie container, an empty
 * cookie collection and the state ResponseState.ALL. Every other field stays null or default until
 * it is set, so readers should expect a null body, headers, encoding or data.
 */
using System.Text;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using pPKME6ccpASPRhOOJI;

namespace HttpResponses
{
    /// <summary>
    /// HttpWebResponse设置
    /// </summary>
    internal class HttpResponse
    {
        /// <summary>
        /// The cookie holders start non-null, so callers can add to them without checks, and ALL
        /// stays the state until something overwrites it.
        /// </summary>
        internal HttpResponse()
        {
            this.cookieContainer = new CookieContainer();
            this.cookies = new CookieCollection();
            this.state = ResponseState.ALL;
        }

        /// <summary>
        /// This is the outcome category; BDownload compares it with ResponseState.HTTP_SUCCESS to
        /// decide whether a download worked.
        /// </summary>
        private ResponseState state;
        internal ResponseState GetState() { return this.state; }
        internal void SetState(ResponseState value) { this.state = value; }

        private string body;
        internal string GetBody() { return this.body; }
        internal void SetBody(string value) { this.body = value; }

        private CookieContainer cookieContainer;
        internal CookieContainer GetCookieContainer() { return this.cookieContainer; }
        internal void SetCookieContainer(CookieContainer value) { this.cookieContainer = value; }

        private CookieCollection cookies;
        internal CookieCollection GetCookies() { return this.cookies; }
        internal void SetCookies(CookieCollection value) { this.cookies = value; }

        private string url;
        internal string GetUrl() { return this.url; }
        internal void SetUrl(string value) { this.url = value; }

        private string location;
        /// <summary>
        /// Location and Data are exposed as properties rather than Get and Set pairs, and both
        /// start as null.
        /// </summary>
        internal string Location { get { return this.location; } set { this.location = value; } }

        private string errorMessage;
        internal string GetErrorMessage() { return this.errorMessage; }
        internal void SetErrorMessage(string value) { this.errorMessage = value; }

        private Encoding encoding;
        internal Encoding GetEncoding() { return this.encoding; }
        internal void SetEncoding(Encoding value) { this.encoding = value; }

        private string fileName;
        internal string GetFileName() { return this.fileName; }
        internal void SetFileName(string value) { this.fileName = value; }

        private byte[] data;
        internal byte[] Data { get { return this.data; } set { this.data = value; } }

        /// <summary>
        /// The status code defaults to 0, which is not a real HTTP status, until a value is set.
        /// </summary>
        private HttpStatusCode statusCode;
        internal HttpStatusCode GetStatusCode() { return this.statusCode; }
        internal void SetStatusCode(HttpStatusCode value) { this.statusCode = value; }

        private string rawResponse;
        internal string GetRawResponse() { return this.rawResponse; }
        internal void SetRawResponse(string value) { this.rawResponse = value; }

        private WebHeaderCollection headers;
        internal WebHeaderCollection GetHeaders() { return this.headers; }
        internal void SetHeaders(WebHeaderCollection value) { this.headers = value; }
    }
}
