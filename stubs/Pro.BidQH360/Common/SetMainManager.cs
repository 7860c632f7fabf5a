// Stand-in for the separate bidding product: its link to the hosting main window and its screen.

using System.Windows;
using Pro.BidQH360.Client.BidKeyword;

namespace Pro.BidQH360.Common
{
    /// <summary>
    /// 主窗口与竞价界面
    /// </summary>
    public static class SetMainManager
    {
        public static Window MainForm { get; set; }

        public static BidKeywordSet mCenter { get; set; }

        /// <summary>
        /// 权限变化后刷新界面
        /// </summary>
        public static void ToFreshPermissionControl()
        {
            if (mCenter != null)
            {
                mCenter.Dispatcher.Invoke(() => mCenter.Refresh());
            }
        }
    }
}
