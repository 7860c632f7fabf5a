// Stand-in for the Privonex ad SDK (an outside service that can't be had here): only the members the callers use; it shows no ads.
using System;
using System.Diagnostics;

namespace Privonex.AdSDK
{
    /// <summary>
    /// 替身的日志：只写到 Trace
    /// </summary>
    internal static class AdLog
    {
        public static void Write(string aMessage)
        {
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [Privonex.AdSDK] " + aMessage);
        }
    }
}
