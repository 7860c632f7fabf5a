namespace x1PmknMTNYmjXjJsM9
{
    /// <summary>
    /// 浏览器标识（User-Agent、Accept、Accept-Language）
    /// </summary>
    internal class BrowserProfile
    {
        private string userAgent;
        internal string GetUserAgent() { return this.userAgent; }
        internal void SetUserAgent(string value) { this.userAgent = value; }

        private string accept;
        internal string GetAccept() { return this.accept; }
        internal void SetAccept(string value) { this.accept = value; }

        private string acceptLanguage;
        internal void SetAcceptLanguage(string value) { this.acceptLanguage = value; }
    }
}
