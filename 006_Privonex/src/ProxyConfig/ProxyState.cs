namespace ProxyConfig
{
    static class ProxyState
    {

        static bool proxyEnabled = false;
        internal static bool ProxyEnabled
        {
            get { return proxyEnabled; }
            set { proxyEnabled = value; }
        }

        static int securityLevel;
        internal static int SecurityLevel
        {
            get { return securityLevel; }
            set { securityLevel = value; }
        }
    }
}
