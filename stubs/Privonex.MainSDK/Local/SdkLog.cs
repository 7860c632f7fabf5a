// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): its messages only go to the trace log.
using System;
using System.Diagnostics;

namespace Privonex.MainSDK.Local
{
    /// <summary>
    /// 替身的日志：只写到 Trace
    /// </summary>
    internal static class SdkLog
    {
        public static void Write(string aMessage)
        {
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [Privonex.MainSDK] " + aMessage);
        }
    }
}
