using System;
using System.IO;
using Pro.Common;
using Pro.Common.FileHelper;

namespace Pro.Launcher
{
    /// <summary>
    /// 软件设置：读自设置文件（INI，节 [AppSetting]）
    /// </summary>
    public static class AppSystemConfig
    {
        private const string Section = "AppSetting";

        /// <summary>
        /// 设置文件，默认为程序目录下的 AppSetting.ini
        /// </summary>
        public static string SettingFile { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppSetting.ini");

        /// <summary>
        /// 读取当前设置（文件或键不存在时为默认值）
        /// </summary>
        public static AppBidSettingItem GetAppSetting()
        {
            IniFileHelper _Ini = new IniFileHelper(SettingFile);
            return new AppBidSettingItem()
            {
                IsRecordOperationLog = _Ini.ReadBool(Section, "IsRecordOperationLog", false),
                TipsValue = _Ini.ReadBool(Section, "TipsValue", true),
                MinimizeValue = _Ini.ReadBool(Section, "MinimizeValue", false),
                ExitValue = _Ini.ReadBool(Section, "ExitValue", false),
                IsAutoSystemStart = _Ini.ReadBool(Section, "IsAutoSystemStart", false),
                IsAutoLogin = _Ini.ReadBool(Section, "IsAutoLogin", false),
                IsRememberPWD = _Ini.ReadBool(Section, "IsRememberPWD", false),
                IsProxyOpen = _Ini.ReadBool(Section, "IsProxyOpen", false),
                IsAutoBidding = _Ini.ReadBool(Section, "IsAutoBidding", false),
                SecurityProtocolType = MyConvert.ToInt(_Ini.ReadString(Section, "SecurityProtocolType", "3"))
            };
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        public static void SetAppSetting(AppBidSettingItem aSetting)
        {
            IniFileHelper _Ini = new IniFileHelper(SettingFile);
            _Ini.WriteString(Section, "IsRecordOperationLog", aSetting.IsRecordOperationLog.ToString());
            _Ini.WriteString(Section, "TipsValue", aSetting.TipsValue.ToString());
            _Ini.WriteString(Section, "MinimizeValue", aSetting.MinimizeValue.ToString());
            _Ini.WriteString(Section, "ExitValue", aSetting.ExitValue.ToString());
            _Ini.WriteString(Section, "IsAutoSystemStart", aSetting.IsAutoSystemStart.ToString());
            _Ini.WriteString(Section, "IsAutoLogin", aSetting.IsAutoLogin.ToString());
            _Ini.WriteString(Section, "IsRememberPWD", aSetting.IsRememberPWD.ToString());
            _Ini.WriteString(Section, "IsProxyOpen", aSetting.IsProxyOpen.ToString());
            _Ini.WriteString(Section, "IsAutoBidding", aSetting.IsAutoBidding.ToString());
            _Ini.WriteString(Section, "SecurityProtocolType", aSetting.SecurityProtocolType.ToString());
        }
    }

    /// <summary>
    /// 软件设置项
    /// </summary>
    public class AppBidSettingItem
    {
        /// <summary>
        /// 是否记录操作日志
        /// </summary>
        public bool IsRecordOperationLog { get; set; }

        /// <summary>
        /// 关闭时是否提示
        /// </summary>
        public bool TipsValue { get; set; }

        /// <summary>
        /// 关闭时最小化到托盘
        /// </summary>
        public bool MinimizeValue { get; set; }

        /// <summary>
        /// 关闭时退出程序
        /// </summary>
        public bool ExitValue { get; set; }

        /// <summary>开机启动</summary>
        public bool IsAutoSystemStart { get; set; }

        /// <summary>自动登录</summary>
        public bool IsAutoLogin { get; set; }

        /// <summary>记住密码</summary>
        public bool IsRememberPWD { get; set; }

        /// <summary>使用系统代理</summary>
        public bool IsProxyOpen { get; set; }

        /// <summary>
        /// 启动后自动出价
        /// </summary>
        public bool IsAutoBidding { get; set; }

        /// <summary>安全协议（3 为系统默认）</summary>
        public int SecurityProtocolType { get; set; } = 3;
    }
}
