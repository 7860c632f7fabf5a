/*
 * Entry point for a startup program that checks its local configuration and target file, allows
 * one running instance, and then hands control to the update logic. OnStartup loads the config
 * through BConfig, rejects a null config, an empty StartupName or a missing target file, and
 * copies the target's file description into the config. It then takes a named mutex before
 * building BUpdate and calling ToUpdate. Unhandled exceptions from the dispatcher and the
 * AppDomain all go to one logging method.
 */
using AppConstants;
using Privonex.Startup.BLL;
using Privonex.Startup.Common;
using Privonex.Startup.Log;
using Privonex.Startup.Model;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;

namespace Privonex.Startup
{
    /// <summary>
    /// App.xaml 的交互邏輯
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Kept in a field so that the mutex, created already owned, stays referenced for as long
        /// as the App instance lives.
        /// </summary>
        Mutex lock_process;
        public App()
        {
            try
            {
                // Handlers are attached in the constructor, before OnStartup runs, so failures
                // during startup are logged as well.
                this.DispatcherUnhandledException += this.App_DispatcherUnhandledException;
                AppDomain.CurrentDomain.UnhandledException += this.CurrentDomain_UnhandledException;
            }
            catch (Exception ex)
            {
                MyLog.Log(ex);
            }
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // The base call comes first so the Startup event is raised before any checks run.
                base.OnStartup(e);
                BConfig bconfig = new Privonex.Startup.BLL.BConfig();
                ConfigModel localConfig = bconfig.LoadConfig(AppConfig.ConfigFilePath);
                if (localConfig == null)
                {
                    MessageBox.Show(FrmMsg.UpdErr_NoConfig, FrmMsg.Startup_Title, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                    // Environment.Exit ends the process with code 1, so the return after it is
                    // never reached.
                    Environment.Exit(1);
                    return;
                }

                if (string.IsNullOrEmpty(localConfig.StartupName))
                {
                    MessageBox.Show(FrmMsg.Startup_ErrorNoName, FrmMsg.Startup_Title, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                    Environment.Exit(1);
                    return;
                }

                string runpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, localConfig.StartupName);
                if (!File.Exists(runpath))
                {
                    MessageBox.Show(FrmMsg.UpdErr_NoStartup, FrmMsg.Startup_Title, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                    Environment.Exit(1);
                    return;
                }
                // GetVersionInfo would throw on a missing file, which is why the existence check
                // comes first; FileDescription can still be null.
                FileVersionInfo startupVersion = FileVersionInfo.GetVersionInfo(runpath);
                if (startupVersion != null)
                {
                    localConfig.StartupDesc = startupVersion.FileDescription;
                }

                bool result;
                // result is false when another process already created a mutex with this name, so
                // a second copy shows a message and exits. The config checks run first, so their
                // errors appear even while another copy is running.
                this.lock_process = new Mutex(true, FrmMsg.lock_process, out result);
                if (!result)
                {
                    MessageBox.Show(FrmMsg.Startup_Running, FrmMsg.Startup_Title, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                    Environment.Exit(1);
                    return;
                }
                BUpdate u = new Privonex.Startup.BLL.BUpdate(localConfig);
                u.ToUpdate();
            }
            catch (Exception ex)
            {
                // Exceptions from any step are logged and not rethrown, so a failure inside
                // ToUpdate does not surface to the user.
                MyLog.Log(ex);
            }
        }
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // ExceptionObject is typed as object, so values that are not Exceptions are
                // skipped.
                if (e.ExceptionObject is Exception)
                {
                    this.OnMyUnhandledExceptionHandler((Exception)e.ExceptionObject);
                }
            }
            catch (Exception ex)
            {
                this.OnMyUnhandledExceptionHandler(ex);
            }
        }
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                this.OnMyUnhandledExceptionHandler(e.Exception);
                // Handled is set only after logging succeeds. If logging throws, the catch logs
                // again and the exception stays unhandled for WPF.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                this.OnMyUnhandledExceptionHandler(ex);
            }
        }
        private void OnMyUnhandledExceptionHandler(Exception ex)
        {
            // Every unhandled exception from either handler is logged with the same Startup_Err
            // prefix.
            MyLog.Log(FrmMsg.Startup_Err, ex);
        }
    }
}
