// Stand-in for the Privonex usage-tracking SDK (an outside service that can't be had here): only the members the callers use; it only logs.
using Privonex.Tracking.model;

namespace Privonex.Tracking
{
    /// <summary>
    /// 使用统计：只记日志
    /// </summary>
    public static class TrackingManager
    {
        private static long userId = 0;

        /// <summary>
        /// 软件打开
        /// </summary>
        public static void SoftOpen(EProductCode aProduct, string aVersion)
        {
            TrackingLog.Write("SoftOpen", string.Format("product={0} version={1}", aProduct, aVersion));
        }

        /// <summary>
        /// 用户登录（之后的记录带上用户号）
        /// </summary>
        public static void Logon(long aUserId, string aSource)
        {
            userId = aUserId;
            TrackingLog.Write("Logon", string.Format("uid={0} source={1}", aUserId, aSource));
        }

        /// <summary>
        /// 点击（旧版）
        /// </summary>
        public static void Click(EModuleCode aModule, long aCode, string aLabel, EDepth aDepth = EDepth.DEPTH_0, string aExt = "")
        {
            TrackingLog.Write("Click", string.Format("uid={0} module={1} code={2} label={3} depth={4} ext={5}", userId, aModule, aCode, aLabel, aDepth, aExt));
        }

        /// <summary>
        /// 点击（新版）
        /// </summary>
        public static void ClickV2(EModuleCodeV2 aModule, long aCode, string aLabel = "", string aExt = "", EDepth aDepth = EDepth.DEPTH_0)
        {
            TrackingLog.Write("ClickV2", string.Format("uid={0} module={1} code={2} label={3} ext={4} depth={5}", userId, aModule, aCode, aLabel, aExt, aDepth));
        }

        /// <summary>
        /// 展示（新版）
        /// </summary>
        public static void ShowV2(EModuleCodeV2 aModule, long aCode, string aLabel = "", string aExt = "", EDepth aDepth = EDepth.DEPTH_0)
        {
            TrackingLog.Write("ShowV2", string.Format("uid={0} module={1} code={2} label={3} ext={4} depth={5}", userId, aModule, aCode, aLabel, aExt, aDepth));
        }
    }
}
