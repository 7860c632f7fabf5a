using Privonex.MainSDK;
using Privonex.MainSDK.Enums;
using Privonex.MainSDK.Models;
using Pro.Common;
using Pro.Launcher;

namespace Pro.ReportQH360Client.Config
{
    /// <summary>
    /// 报告客户端的产品配置
    /// </summary>
    public class ProductConfig
    {
        /// <summary>当前的登录方式（用户名密码：启动时显示登录框）</summary>
        public static ELogonWayType LogonWayType = ELogonWayType.UserPassword;

        /// <summary>当前的产品类型</summary>
        public static EProduct ProductType = EProduct.QH360Report;

        /// <summary>跟踪产品编码</summary>
        public static Privonex.Tracking.model.EProductCode TrackingProductCode;

        /// <summary>产品互斥关键字</summary>
        public static string ProductMutexCode = "QH360ReportClient";

        /// <summary>当前产品的会话数据描述（跳过登录时由启动方给出）</summary>
        public static ResSessionDescript PlatResSession = new ResSessionDescript();

        /// <summary>当前产品的产品名称</summary>
        public static string ProductName { get { return ProductType.GetAttachBinderData(); } }

        private static AppBidSettingItem mmsetting = null;

        /// <summary>获取本软件的当前设置</summary>
        public static AppBidSettingItem AppSetting
        {
            get
            {
                if (mmsetting == null)
                {
                    mmsetting = AppSystemConfig.GetAppSetting();
                }
                return mmsetting;
            }
        }
    }
}
