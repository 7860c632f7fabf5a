/*
 * Checks each configured item against the version its server reports, downloads the newer ones,
 * then launches the configured startup program and ends the process. ToUpdate starts two
 * background threads: one runs the update, and the other waits about half a second and opens the
 * progress window only if the update has not finished by then. The flags _IsUpdateFinish and
 * _IsVisible, guarded by _ShowHideLock, decide whether the window is shown or closed. Download
 * progress reaches the window through DownLoadCallback, marshalled onto the UI dispatcher.
 */
using Privonex.Startup.Common;
using Privonex.Startup.Controls;
using Privonex.Startup.Log;
using Privonex.Startup.Model;
using Privonex.Startup.Model.Response;
using ServiceClients;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;

namespace Privonex.Startup.BLL
{
    /// <summary>
    /// One instance drives one update run, and both worker threads share its fields and its single
    /// window.
    /// </summary>
    public class BUpdate
    {
        /// <summary>
        /// 多长时间未更新完成则显示更新窗体(ms)
        /// </summary>
        int _Time = 500;
        /// <summary>
        /// 客户端版本信息
        /// </summary>
        ConfigModel _Config;
        /// <summary>
        /// 更新窗体
        /// </summary>
        UpdateWindow _UpdateWindow;
        /// <summary>
        /// 隐藏窗体锁
        /// </summary>
        object _ShowHideLock = new object();
        /// <summary>
        /// 是否更新完成
        /// </summary>
        bool _IsUpdateFinish = false;
        /// <summary>
        /// 是否显示更新信息
        /// </summary>
        bool _IsVisible = false;

        /// <summary>
        /// 构造更新类
        /// </summary>
        public BUpdate(ConfigModel aConfig)
        {
            this._IsUpdateFinish = false;
            this._Config = aConfig;
            // The window is built here, before any thread starts, so the update thread can set its
            // progress bar and text whether or not it has been shown yet.
            this._UpdateWindow = new UpdateWindow(this._Config);
        }

        /// <summary>
        /// 开始更新
        /// </summary>
        public void ToUpdate()
        {
            try
            {
                // Both threads are background threads, so neither keeps the process alive on its
                // own. The update thread is started before the timer thread.
                Thread a = new Thread(doUpdate) { IsBackground = true };
                a.Start();

                Thread b = new Thread(Show) { IsBackground = true };
                b.Start();
            }
            catch (Exception ex)
            {
                MyLog.Log($"{this.GetType().Name}.Show", ex);
            }
        }
        /// <summary>
        /// 过X时间后，若未更新完，则进行显示
        /// </summary>
        private void Show(object a)
        {
            try
            {
                // The loop makes about _Time one-millisecond sleeps, so the window appears after
                // at least 500 ms, and usually later because Sleep is coarse. It returns early as
                // soon as the update sets the finish flag.
                for (int i = 0; i < this._Time; i++)
                {
                    if (this._IsUpdateFinish)
                    {
                        return;
                    }
                    else
                    {
                        Thread.Sleep(1);
                    }
                }
                ShowApp();
            }
            catch (Exception ex)
            {
                MyLog.Log($"{this.GetType().Name}.Show", ex);
            }
        }
        /// <summary>
        /// 显示UI
        /// </summary>
        private void ShowApp()
        {
            try
            {
                lock (this._ShowHideLock)
                {
                    // Both flags are checked under the same lock that HideApp takes, so a show and
                    // a hide decision cannot interleave.
                    if (!this._IsVisible && !this._IsUpdateFinish)
                    {
                        // BeginInvoke is used because ShowDialog blocks until the window closes,
                        // and a synchronous Invoke would hold this thread and the lock that long.
                        Application.Current.Dispatcher.BeginInvoke(new Action(this.UpdateWindow_Show));
                    }
                }
            }
            catch (Exception ex)
            {
                MyLog.Log($"{this.GetType().Name}.ShowApp", ex);
            }
        }
        /// <summary>
        /// 隐藏UI
        /// </summary>
        private void HideApp()
        {
            try
            {
                lock (this._ShowHideLock)
                {
                    if (this._IsVisible)
                    {
                        // This Invoke is synchronous, so the close runs before HideApp returns. It
                        // only runs when _IsVisible is set.
                        Application.Current.Dispatcher.Invoke(new Action(this.UpdateWindow_Close));
                    }
                }
            }
            catch (Exception ex)
            {
                MyLog.Log($"{this.GetType().Name}.HideApp", ex);
            }
        }

        /// <summary>
        /// 显示窗体
        /// </summary>
        private void UpdateWindow_Show()
        {
            // ShowDialog runs a modal loop that keeps pumping the dispatcher, so the Invoke calls
            // from DoUpdate still reach the window while it is open.
            this._UpdateWindow.ShowDialog();
        }
        /// <summary>
        /// 关闭窗体
        /// </summary>
        private void UpdateWindow_Close()
        {
            this._UpdateWindow.Close();
        }

        /// <summary>
        /// 执行更新（当前进程执行）
        /// </summary>
        private void doUpdate(object a)
        {
            try
            {
                this.DoUpdate();
            }
            catch (Exception ex)
            {
                MyLog.Log($"{this.GetType().Name}.Show", ex);
            }
        }
        /// <summary>
        /// 执行更新
        /// </summary>
        private void DoUpdate()
        {
            try
            {
                // Parallel iterations fill this list at the same time, which is why each Add below
                // takes a lock on it.
                List<UpdateModel> _UpdateModelList = new List<UpdateModel>();//需要更新的文件信息
                // Each item gets its own ConfigService and request. An exception for one item is
                // logged and skips only that item.
                System.Threading.Tasks.Parallel.ForEach(this._Config.ItemList, (ConfigItem) =>
                {
                    try
                    {
                        ConfigService _ConfigService = new ConfigService();
                        ApiResult<Object> _ApiResult = _ConfigService.RequestConfig(ConfigItem.UpdateTag);
                        if (_ApiResult.Status == MyEnum.EResultStatus.Success)
                        {
                            if (_ApiResult.Body != null)
                            {
                                Res_Config _ServerItem = MyJson.Deserialize<Res_Config>(_ApiResult.Body.ToString());//读取服务器端版本信息
                                // For example, local "1.2.0" and server "1.10.0" compare component
                                // by component, 10 > 2, so the item is queued.
                                if (BUpdate.IsUpdate(ConfigItem.Version, _ServerItem.VersionCode))
                                {
                                    UpdateModel _UpdateModel = new UpdateModel();
                                    _UpdateModel.LocalConfig = ConfigItem;
                                    _UpdateModel.UpdateConfig = _ServerItem;

                                    lock (_UpdateModelList)
                                    {
                                        _UpdateModelList.Add(_UpdateModel);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MyLog.Log(ex);
                    }
                });
                //启动下载线程（如果下载则返回true，不下载返回false）
                if (_UpdateModelList != null && _UpdateModelList.Count > 0)
                {
                    // Downloads run one at a time. Their order comes from the parallel fill, so it
                    // can vary between runs.
                    foreach (UpdateModel _UpdateItem in _UpdateModelList)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            // The bar is reset to 0 out of 1 before each file, and the label shows
                            // the item's Hash with a waiting message until the first progress
                            // callback arrives.
                            this._UpdateWindow.MyProgressBar.Value = 0;
                            this._UpdateWindow.MyProgressBar.Maximum = 1;
                            this._UpdateWindow.MyProgressBar.Visibility = Visibility.Visible;
                            this._UpdateWindow.TextBlock_Content.Text = $"{_UpdateItem.LocalConfig.Hash} {"等待下载"}";
                        }));

                        BDownload _Download = new BDownload(_UpdateItem, this.DownLoadCallback);
                        if (_Download.Download())
                        {
                            // Only when Download reports success is the server version written
                            // into the in-memory item with the same UpdateTag.
                            this._Config.ItemList.Find(c => c.UpdateTag == _UpdateItem.LocalConfig.UpdateTag).Version = _UpdateItem.UpdateConfig.VersionCode;
                        }
                    }
                }
                else
                {
                    // With nothing to update, setting the flag makes the waiting Show thread
                    // return without opening the window.
                    this._IsUpdateFinish = true;
                    this.HideApp();
                }

                //更新成功后，自动启动启动程序
                string _FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, this._Config.StartupName);
                // The startup program is looked up in the application's base directory. If it is
                // missing, an error box is shown and the process exits with code 1.
                if (!File.Exists(_FilePath))
                {
                    MessageBox.Show("启动程序不存在！", "提示", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                    Environment.Exit(1);
                }
                else
                {
                    try
                    {
                        // This loop writes the server version into every collected item again,
                        // whether or not its download returned true.
                        foreach (UpdateModel item in _UpdateModelList)
                        {
                            //更新配置中的版本号
                            this._Config.ItemList.Find(c => c.UpdateTag == item.LocalConfig.UpdateTag).Version = item.UpdateConfig.VersionCode;
                        }
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(_FilePath) { UseShellExecute = true });
                        // Exiting right after launch ends this process, including the timer thread
                        // and any open window.
                        Environment.Exit(1);
                    }
                    catch (Exception ex)
                    {
                        MyLog.Log($"{this.GetType().Name}.StartMain", ex);
                        MessageBox.Show("启动程序失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                        Environment.Exit(1);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors that reach this point are only logged, and the process keeps running.
                MyLog.Log($"{this.GetType().Name}.DoUpdate", ex);
            }
        }
        /// <summary>
        /// 异步委托回调函数
        /// </summary>
        /// <param name="a">当前下载的文件信息</param>
        /// <param name="c">已下载字节</param>
        /// <param name="e">文件总字节</param>
        private void DownLoadCallback(ConfigItem a, long c, long e)
        {
            try
            {
                // The callback is handed to BDownload, and its UI work is dispatched
                // synchronously.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    double d = 0;
                    // The guard keeps 0/0 from producing NaN at the start. For example, c = 512
                    // and e = 2048 gives 25.00%.
                    if (c != 0)
                    {
                        d = (((double)c) / e) * 100;
                    }
                    string f = $"{d.ToString("0.00")}%";
                    this._UpdateWindow.TextBlock_Content.Text = $"{a.Hash} {f}";
                    // Value and Maximum are set in raw bytes, so the bar's fill matches the
                    // percentage in the label.
                    this._UpdateWindow.MyProgressBar.Value = c;
                    this._UpdateWindow.MyProgressBar.Maximum = e;
                }));
            }
            catch (Exception ex)
            {
                MyLog.Log($"{this.GetType().Name}.DownLoadCallback", ex);
            }
        }

        #region 逻辑判断

        /// <summary>
        /// 判断是否需要更新
        /// </summary>
        private static bool IsUpdate(string localVersion, string serverVersion)
        {
            try
            {
                //判断本地是否已经存在此应用
                if (String.IsNullOrEmpty(localVersion))
                {
                    // An empty local version means the item is not installed yet, so it is always
                    // downloaded.
                    return true;
                }
                else
                {
                    //判断服务器是否已经存在此应用
                    if (String.IsNullOrEmpty(serverVersion))
                    {
                        // With no server version there is nothing to compare against, so the item
                        // is skipped.
                        return false;
                    }
                    else
                    {
                        // A string that Version cannot parse throws here. The catch logs it and
                        // returns false, so that item is not updated.
                        Version _localVersion = new Version(localVersion);//本地的版本号
                        Version _serverVersion = new Version(serverVersion);//服务器端的版本号

                        // The comparison is strictly greater than, so equal versions do not
                        // update. Missing components count as lower, so server "2.0.0" beats local
                        // "2.0".
                        if (_serverVersion > _localVersion)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MyLog.Log($"{nameof(BUpdate)}.IsUpdate", ex);
                return false;
            }
        }
        #endregion
    }
}
