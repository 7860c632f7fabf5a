// Stand-in for the Privonex usage-tracking SDK (an outside service that can't be had here): only the members the callers use; it only logs.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Privonex.Tracking
{
    /// <summary>
    /// 统计的去处：写到 Trace，并留最近的记录（不发往任何地方）
    /// </summary>
    internal static class TrackingLog
    {
        /// <summary>
        /// 最多留的记录数
        /// </summary>
        public const int MaxKept = 1000;

        private static readonly List<string> kept = new List<string>();

        public static void Write(string aKind, string aText)
        {
            string _Line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [Privonex.Tracking] " + aKind + " " + aText;
            Trace.WriteLine(_Line);
            lock (kept)
            {
                kept.Add(_Line);
                if (kept.Count > MaxKept)
                {
                    kept.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// 最近的记录
        /// </summary>
        public static List<string> Recent()
        {
            lock (kept)
            {
                return new List<string>(kept);
            }
        }
    }
}
