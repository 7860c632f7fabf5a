/*
 * Fetches a remote version config and drives the update dialog, either at start-up or on user
 * request. StartUpdate and CheckUpdate both get a Soft_Config through GetUpgradeConfig and compare
 * the running assembly version with its vc field and its vcl field using VersionIsNewer. Being
 * older than vc means an update is offered, and being older than vcl means it is forced.
 * StartUpdate opens a dialog only when an update exists. The user path through UpdateFormShow also
 * shows it after a failed fetch or when already up to date. ShowUpdate runs the dialog on the WPF
 * dispatcher, may launch the downloaded installer, and then closes the main window or shuts the
 * application down.
 */
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Models;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;

namespace Pro.EditorQH360Enterprise.Update
{
    public class UpdateManager
    {
        /// <summary> 软件程序的版本信息 </summary>
        private static string _ProgramVersion = string.Empty;
        /// <summary> 软件程序的版本信息 </summary>
        public static string ProgramVersion
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                // Cached after the first successful read; on failure it stays empty, so the next
                // read tries again and VersionIsNewer then reports no update.
                if (string.IsNullOrEmpty(_ProgramVersion))
                {
                    try
                    {
                        _ProgramVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    }
                    catch (Exception ex)
                    {
                        Log.Print.Error("UpdateManager.ProgramVersion", ex);
                        _ProgramVersion = String.Empty;
                    }
                }
                return _ProgramVersion;
            }
        }

        #region 检查更新
        /// <summary>
        /// 用户点击查看更新信息
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void CheckUpdate()
        {
            try
            {
                // Returns early while a check is running; UpdateFormShow repeats this test and is
                // the one that sets and clears the flag.
                if (_IsCheckUpdateBegin) return;

                UpdateFormShow();
            }
            catch (Exception ex)
            {
                Log.Print.Error("UpdateManager.CheckUpdate", ex);
            }
        }
        #endregion

        #region 主动检查更新
        /// <summary>
        /// 主动检查最新版本跟新文件
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void StartUpdate()
        {
            try
            {
                Soft_Config mConfig = GetUpgradeConfig();

                // Null means the fetch threw, so the start-up check ends without any dialog.
                if (mConfig == null) return;

                //更新状态
                bool isFoceUpdate = VersionIsNewer(UpdateManager.ProgramVersion, mConfig.vcl);
                

                if (!VersionIsNewer(UpdateManager.ProgramVersion, mConfig.vc))
                {
                    //当前版本不比要更新的版本小，不更新
                    return;
                }

                //开启更新信息
                ShowUpdate(mConfig, true, isFoceUpdate);
            }
            catch (Exception ex)
            {
                // Also catches the exception new Version throws for malformed version text.
                Log.Print.Error("206 {0} , Methond: {1} ", ex);
            }
        }
        #endregion




        #region 函数(Function)


        /// <summary> 是否正在检查更新 </summary>
        private static bool _IsCheckUpdateBegin = false;

        /// <summary>检查更新</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void UpdateFormShow()
        {
            try
            {
                Soft_Config mConfig = null;

                if (_IsCheckUpdateBegin) return;
                // Set before the fetch and cleared in finally, so another request made while this
                // fetch and its dialog are open returns early.
                _IsCheckUpdateBegin = true;
                mConfig = null;
                //=======================Begin GetUpgradeConfig===============
                //获取网络更新数据
                Thread mExThread = new Thread(() =>
                {
                    mConfig = GetUpgradeConfig();
                })
                {
                    // A background thread does not keep the process alive if the application exits
                    // during the fetch.
                    IsBackground = true,
                };
                mExThread.Start();
                // Join blocks the caller until the fetch ends, so mConfig is assigned before it is
                // read below; the calling thread waits for the whole network call.
                mExThread.Join();

                //=======================End   GetUpgradeConfig===============

                //不读取到数据值
                if (mConfig == null)
                {
                    // A failed fetch still opens the dialog, passing the null config, with the
                    // warning panel hidden.
                    UpdateForm _UpdateForm = new UpdateForm(mConfig, UpdateManager.ProgramVersion);
                    _UpdateForm.Panel_Tip_Warning.Visibility = Visibility.Hidden;
                    {
                        // The form is owned by and centred on the main window only when that
                        // window exists and is visible; otherwise it is centred on the screen.
                        if (Application.Current.MainWindow == null || Application.Current.MainWindow.Visibility != Visibility.Visible)
                        {
                            _UpdateForm.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        }
                        else
                        {
                            _UpdateForm.Owner = Application.Current.MainWindow;
                            _UpdateForm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        }
                    }
                    _UpdateForm.ShowDialog();
                    return;
                }

                //更新状态
                bool isFoceUpdate = VersionIsNewer(UpdateManager.ProgramVersion, mConfig.vcl);

                //当前已是最新版本
                if (!VersionIsNewer(UpdateManager.ProgramVersion, mConfig.vc))
                {
                    // Already up to date: the same informational dialog as for a failed fetch,
                    // without the install flow that ShowUpdate runs.
                    UpdateForm _UpdateForm = new UpdateForm(mConfig, UpdateManager.ProgramVersion);
                    _UpdateForm.Panel_Tip_Warning.Visibility = Visibility.Hidden;
                    {
                        if (Application.Current.MainWindow == null || Application.Current.MainWindow.Visibility != Visibility.Visible)
                        {
                            _UpdateForm.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        }
                        else
                        {
                            _UpdateForm.Owner = Application.Current.MainWindow;
                            _UpdateForm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        }
                    }
                    _UpdateForm.ShowDialog();
                    return;
                }

                //开启更新信息
                ShowUpdate(mConfig, true, isFoceUpdate);
                return;
            }
            catch (Exception ex)
            {
                Log.Print.Error("206 {0} , Methond: {1} ", ex);
            }
            finally
            {
                // Runs after every branch, including exceptions, so a later request is accepted
                // again.
                _IsCheckUpdateBegin = false;
            }
        }

        /// <summary>根据值进行显示更新界面</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void ShowUpdate(Soft_Config config, bool IsUpdate, bool IsFoceUpdate)
        {
            // Invoke runs synchronously on the UI dispatcher, so the window is created on the UI
            // thread and the caller waits until the dialog closes.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    UpdateForm _UpdateForm = new UpdateForm(config, UpdateManager.ProgramVersion);

                    if (Application.Current.MainWindow == null || Application.Current.MainWindow.Visibility != Visibility.Visible)
                    {
                        _UpdateForm.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                    else
                    {
                        _UpdateForm.Owner = Application.Current.MainWindow;
                        _UpdateForm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }

                    // Both callers pass true for IsUpdate; IsFoceUpdate carries the vcl comparison
                    // into the form.
                    _UpdateForm.IsUpdate = IsUpdate;
                    _UpdateForm.IsFoceUpdate = IsFoceUpdate;

                    _UpdateForm.ShowDialog();

                    // A false result returns here and leaves the application running.
                    if (_UpdateForm.DialogResult.Value == false) return;

                    var isInstall = _UpdateForm.Install;

                    string strFullFile = _UpdateForm.SaveFileName;

                    // The installer starts only when the form reports Install and a non-empty
                    // saved path; in either case the code below still ends the session.
                    if (isInstall && !string.IsNullOrEmpty(strFullFile))
                    {
                        DoExecute(strFullFile);
                    }

                    if (Application.Current.MainWindow != null && Application.Current.MainWindow.Visibility == Visibility.Visible)
                    {
                        // Both flags are set false on the shared cached setting object before the
                        // main window is closed.
                        Pro.EditorQH360Enterprise.Config.ProductConfig.AppSetting.TipsValue = false;
                        Pro.EditorQH360Enterprise.Config.ProductConfig.AppSetting.MinimizeValue = false;

                        Application.Current.MainWindow.Close();
                    }
                    else
                    {
                        Application.Current.Shutdown();
                    }
                }
                catch (Exception ex)
                {
                    Log.Print.Error("206 {0} , Methond: {1} ", ex);
                }
            }));
        }

        /// <summary>判断是否进行更新</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool VersionIsNewer(string oldVersion, string newVersion)
        {
            // An empty version on either side means no update, which also covers a failed
            // ProgramVersion read.
            if (string.IsNullOrEmpty(oldVersion) || string.IsNullOrEmpty(newVersion))
            { return false; }

            Version _oldVersion = new Version(oldVersion);
            Version _newVersion = new Version(newVersion);


            if (!(_newVersion > _oldVersion)) return false;

            return true;
        }

        /// <summary>开启获取的安装文件</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void DoExecute(string strFullFile)
        {
            try
            {
                FileInfo _FileInfo = new FileInfo(strFullFile);

                // A missing file is skipped without logging.
                if (!_FileInfo.Exists)
                {
                    return;

                }
                // UseShellExecute lets the shell open the file by its type, not only as an
                // executable image.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(strFullFile) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Log.Print.Error("206 {0} , Methond: {1} ", ex);
            }
        }

        /// <summary>获取上传版本的信息</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static Soft_Config GetUpgradeConfig()
        {
            try
            {
                string _configName = Privonex.MainSDK.URLConfigs.EditorDianjing_UpdateConfigName;                

                // Agency users read a separate update config name; every other user type uses the
                // default one.
                if (Pro.EditorQH360Enterprise.Config.ProductConfig.ProductUserType == Privonex.MainSDK.EProductUserType.AgencyUser)
                {
                    _configName = Privonex.MainSDK.URLConfigs.EditorDianjingAgency_UpdateConfigName;
                }

                Privonex.MainSDK.Api.SoftService service = new SoftService();
                var result = service.Config(new Privonex.MainSDK.Models.ReqConfig { t = _configName });
                // A non-success status is only logged, and Body is still returned to the caller.
                if (result.Status != Privonex.MainSDK.EResutStatus.Success)
                {
                    Log.Print.Error("获取更新配置失败");
                }
                return result.Body;
            }
            catch (Exception ex)
            {
                Log.Print.Error("206 {0} , Methond: {1} {2} ", ex);
            }
            // Reached only when the request threw; both callers treat null as having no config.
            return null;
        }



        #endregion
    }
}
