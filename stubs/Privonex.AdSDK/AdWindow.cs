// Stand-in for the Privonex ad SDK (an outside service that can't be had here): only the members the callers use; it shows no ads.
using System;
using System.Windows;
using Privonex.AdSDK.Model.Response;
using Privonex.AdSDK.MyEnum;

namespace Privonex.AdSDK
{
    /// <summary>
    /// 广告窗口：替身没有广告可显示，ToShowAdWindow 只记日志，不打开窗口、不调回调
    /// </summary>
    public class AdWindow : Window
    {
        /// <summary>
        /// 广告位编号
        /// </summary>
        public long AdDisplayID { get; set; }

        public double AdWidth { get; set; }

        public double AdHeight { get; set; }

        /// <summary>
        /// 点击广告
        /// </summary>
        public Func<Res_Ad_Conf, Res_Ad_Get, EActionResult> AdClickCallback { get; set; }

        /// <summary>
        /// 关闭前（返回 OK 才关）
        /// </summary>
        public Func<Res_Ad_Conf, Res_Ad_Get, EActionResult> AdClosingCallback { get; set; }

        /// <summary>
        /// 关闭后
        /// </summary>
        public Action AdClosedCallback { get; set; }

        /// <summary>
        /// 广告载入并显示后
        /// </summary>
        public Action AdInitedCallback { get; set; }

        /// <summary>
        /// 显示广告：没有广告，什么也不显示
        /// </summary>
        public void ToShowAdWindow()
        {
            AdLog.Write(string.Format("ToShowAdWindow display={0}: no ad", AdDisplayID));
        }
    }
}
