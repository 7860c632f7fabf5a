using System;
using System.Reflection;
using System.Windows;
using Privonex.MainSDK;
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Models;
using Pro.ExControls.Windows;
using Report.Model.Log;

namespace Pro.ReportQH360Client.Update
{
    /// <summary>
    /// 版本检查：版本记录（SoftService.Config）比本程序新时提示经启动程序更新
    /// </summary>
    public class UpdateManager
    {
        /// <summary>
        /// 版本记录的配置名
        /// </summary>
        public static string UpdateConfigName = "ReportQH360Client";

        public static void StartUpdate()
        {
            try
            {
                Result<Soft_Config> _Result = new SoftService().Config(new ReqConfig() { t = UpdateConfigName });
                Version _Online;
                if (_Result.Status != EResutStatus.Success || _Result.Body == null || !Version.TryParse(_Result.Body.vc, out _Online))
                {
                    return;
                }
                if (_Online > Assembly.GetExecutingAssembly().GetName().Version)
                {
                    Application.Current.Dispatcher.Invoke(() => MessageDialog.Show("有新版本 " + _Online + "，请重新启动程序以更新。", "提示"));
                }
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error("版本检查失败", ex);
            }
        }
    }
}
