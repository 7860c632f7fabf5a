/*
 * Opens the download dialogs for an item identified by a DBKey, gating each one behind a client
 * login check. Each method converts the key to a long and asks
 * AccountManager.CheckClientLoginStatus about it. Only on Success or AlreadyLogin does it pass a
 * lambda that builds and shows a modal window to InvokeHelper.InvokeOnCheck, along with the
 * current WPF Application. ShowDownloadSelect opens DownloadSelect, and the two work methods open
 * DownloadWork with the caller's DownloadSelectInfo. Any exception is logged and swallowed, so
 * callers see no failure.
 */
using Editor.Application.Logging;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Download;
using Pro.PlatformQH360;
using Editor.Application.Online.Download;
using Privonex.Tracking;
using Privonex.Tracking.model;
using Pro.Common;
using System;
using System.Windows;
using System.Windows.Threading;

namespace Editor.Application.Command
{
    public class DownloadCommand
    {
        internal static void ShowDownloadSelect(DBKey aKey, Window aOwner)
        {
            try
            {
                // The click is recorded before the login check, so it is counted even when login
                // fails and no dialog opens.
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.Online, 2003000L, "expdownload", aKey.Key, EDepth.DEPTH_0);
                CheckLoginResult checkLoginResult = AccountManager.CheckClientLoginStatus.Invoke(MyConvert.ToLong(aKey.Key), true);
                // Any other result type leaves the method without showing a window or logging
                // anything.
                if (checkLoginResult.ResultType == LoginResultType.Success || checkLoginResult.ResultType == LoginResultType.AlreadyLogin)
                {
                    // ShowDialog makes the window modal over aOwner and centred on it, and the
                    // lambda does not finish until the window closes.
                    InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, new Action(() => new DownloadSelect(aKey)
                    {
                        Owner = aOwner,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    }.ShowDialog()), DispatcherPriority.Normal);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        internal static void ShowDownloadWork(
          DBKey aKey,
          DownloadSelectInfo aSelectInfo,
          Window aOwner)
        {
            try
            {
                CheckLoginResult checkLoginResult = AccountManager.CheckClientLoginStatus.Invoke(MyConvert.ToLong(aKey.Key), true);
                if (checkLoginResult.ResultType == LoginResultType.Success || checkLoginResult.ResultType == LoginResultType.AlreadyLogin)
                {
                    // aSelectInfo is captured by the lambda and passed to DownloadWork unchanged.
                    InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, new Action(() => new DownloadWork(aKey, aSelectInfo)
                    {
                        Owner = aOwner,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    }.ShowDialog()), DispatcherPriority.Normal);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// The body matches ShowDownloadWork step for step: the same login gate, window and error
        /// handling.
        /// </summary>
        internal static void ShowDownloadWorkAgain(
          DBKey aKey,
          DownloadSelectInfo aSelectInfo,
          Window aOwner)
        {
            try
            {
                CheckLoginResult checkLoginResult = AccountManager.CheckClientLoginStatus.Invoke(MyConvert.ToLong(aKey.Key), true);
                if (checkLoginResult.ResultType == LoginResultType.Success || checkLoginResult.ResultType == LoginResultType.AlreadyLogin)
                {
                    InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, new Action(() => new DownloadWork(aKey, aSelectInfo)
                    {
                        Owner = aOwner,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    }.ShowDialog()), DispatcherPriority.Normal);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
    }
}
