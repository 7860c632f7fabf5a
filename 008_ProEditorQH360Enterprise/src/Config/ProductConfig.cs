/*
 * Holds the process-wide product identity and settings state as static fields, so every caller
 * shares one configuration. InitEnterprise fills in the login way, user type, product types and
 * product list. ProductName and ContainProducts depend on it: until it runs they see enum defaults
 * or null. The settings object is loaded lazily on first read and can be replaced. Its file path
 * is built under the application base directory, with a per-user folder once a user is logged in.
 */
using Privonex.MainSDK;
using Privonex.MainSDK.Enums;
using Pro.Common;
using Pro.Launcher;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace Pro.EditorQH360Enterprise.Config
{
    public class ProductConfig
    {
        /// <summary>当前的登录方式</summary>
        public static ELogonWayType LogonWayType = ELogonWayType.Logon_None;

        /// <summary> 当前产品用户类型 </summary>
        public static EProductUserType ProductUserType = EProductUserType.InsideUser;

        /// <summary>当前的登录产品类型</summary>
        public static EProduct EditType;

        /// <summary>当前的执行产品类型</summary>
        public static EProduct ExecProductType;

        /// <summary>当前的壳程序类型</summary>
        public static EProduct ShellProductType;

        /// <summary>包含的产品类型列表</summary>
        public static List<EProduct> ContainProducts;

        /// <summary>跟踪产品编码</summary>
        public static Privonex.Tracking.model.EProductCode TrackingProductCode;

        /// <summary>产品互斥关键字</summary>
        public static string ProductMutexCode = "QH360Editor";

        /// <summary>当前产品的会话数据描述</summary>
        public static Privonex.MainSDK.Models.ResSessionDescript PlatResSession;

        /// <summary>
        /// Cache behind AppSetting; null means not yet loaded, so the next read fetches it again.
        /// </summary>
        private static AppBidSettingItem mmsetting = null;
        /// <summary> 当前产品的产品名称 </summary>
        public static string ProductName { get { return ExecProductType.GetAttachBinderData(); } }

        #region AppSettings

        /// <summary>获取本软件的当前设置</summary>
        public static AppBidSettingItem AppSetting
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                // Loads once and then hands out the same instance, so changes made through
                // AppSetting, as UpdateManager does, act on the shared cached object.
                if (mmsetting == null)
                {
                    mmsetting = AppSystemConfig.GetAppSetting();
                }
                return mmsetting;
            }
        }

        /// <summary>设置缓存配置</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAppSetting(AppBidSettingItem _msetting)
        {
            // Replaces the cached instance outright; passing null makes the next AppSetting read
            // load from AppSystemConfig again.
            mmsetting = _msetting;
        }

        /// <summary>正式配置文件路径</summary>
        public static string AppSettingFilePath
        {
            //QH企业版路径到设置文件
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                // Combining with an empty segment leaves SysBaseFilePath unchanged.
                string strBasePath = Path.Combine(SysBaseFilePath, "");

                // With no current user the file sits directly in the base folder; with a user
                // whose Id is 42 the result is
                // BaseDirectory\SolveWellFile\42\QH360Setting.privonex.
                if (Manager.UserManager.CurrrentUser != null)
                {
                    strBasePath = Path.Combine(strBasePath, Manager.UserManager.CurrrentUser.Id.ToString());
                }

                strBasePath = Path.Combine(strBasePath, "QH360Setting.privonex");

                return strBasePath;
            }
        }        

        #endregion

        /// <summary>
        /// 本程序（企业版）的产品设置：外壳与执行产品为 EditorDianjing，编辑器为 Editor，用户名密码登录
        /// </summary>
        public static void InitEnterprise()
        {
            LogonWayType = ELogonWayType.UserPassword;
            ProductUserType = EProductUserType.EnterpriseUser;
            ShellProductType = EProduct.EditorDianjing;
            ExecProductType = EProduct.EditorDianjing;
            EditType = EProduct.Editor;
            // Assigns a fresh list on every call, so calling this twice still leaves exactly these
            // five entries.
            ContainProducts = new List<EProduct>() { EProduct.EditorDianjing, EProduct.Editor, EProduct.QH360Report, EProduct.QH360Assistant, EProduct.Bidding };
        }

        /// <summary>程序运行类型</summary>
        public static string ProductPathIndex = EProductPathType.Setup.ToString();

        /// <summary>系统文件</summary>
        public static string SysBaseFilePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "SolveWellFile");
    }
}
