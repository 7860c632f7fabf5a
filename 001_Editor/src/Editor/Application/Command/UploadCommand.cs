/*
 * Gates the resource editor's upload dialog behind account checks, with one static entry point per
 * resource data type. Each entry point follows the same order: it records a tracking click, checks
 * whether the client is banned, checks whether it is logged in, and only then builds a modal
 * UploadWindow owned by the main window. Either check returns early and silently on any result
 * other than Success or the auth-timeout value, so a client that fails one never sees the dialog.
 * The methods share no mutable state: the caller's key and UUID list pass unchanged into an
 * UploadSelectInfo that tells the window what to upload. Any exception is logged, not rethrown.
 */
using Editor.BLL;
using Editor.BLL.Factory;
using Editor.DalInterface;
using Editor.Application.Online.Upload;
using Editor.Domain.CommEnum;
using Editor.Domain.ConObj;
using Editor.Domain.Common;
using Editor.Domain.EditConfig;
using Editor.Domain.Entities;
using Editor.Domain.Entities.Wd_Extension;
using Editor.Domain.Enum;
using Editor.Domain.Queries;
using ICSharpCode.AvalonEdit.Editing;
using Pro.Common;
using Pro.PlatformQH360;
using Pro.QH360.APIClient;
using Pro.QH360.ConstObj;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using static Editor.Application.Command.CutsceneCommand;
using static Editor.Application.Command.HistoryCommand;
using static Editor.Application.Command.ShopCommand;
using Editor.Application.Controls.File_Resource;
using Pro.Common.Messaages;
using Pro.Control.Window;
using Editor.Domain.Common.Upload;
using Privonex.Tracking.model;
using Privonex.Tracking;
using Pro.Launcher;
using System.Xaml.Schema;
using Privonex.Tracking.Enums;

namespace Editor.Application.Command
{
    /// <summary>
    /// Holds only static internal entry points and one constant. Callers need no instance, and
    /// nothing set by one call carries over to the next.
    /// </summary>
    public class UploadCommand
    {
        /// <summary>
        /// Shared first part of every tracking label in this class. The data type's attached binder
        /// text is appended to it, so the label tells apart clicks for different resource kinds.
        /// </summary>
        private const string UploadTrackingPrefix = "UPLOAD_TRACKING_PREFIX";

        #region  0-1-2-3 上传完整游戏  上传游戏子集  上传H5完整游戏  上传H5游戏子集

        /// <summary>
        /// 将游戏通过更新的形式创建到主题
        /// </summary>
        internal static void UploadGames(DBKey aKey)
        {
            // Everything from the tracking call to showing the window runs inside this try. A
            // failure at any step skips the rest and is logged, and the caller gets no signal
            // either way, since the method returns void.
            try
                {

                // The click is recorded before the ban and login checks, so it is counted even
                // when the dialog is never opened. The label is UploadTrackingPrefix plus the
                // binder text of EDataType.游戏, with no suffix, unlike the two methods below.
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.资源编辑器, (long)EClickCodesV2.请求上传功能弹窗展示, UploadTrackingPrefix + EnumExtensions.GetAttachBinderData(EDataType.游戏), aKey.Key, EDepth.NONE);

                // The key is converted to a long and passed with true to the ban check. The login
                // check below receives the same converted value.
                var cheakBanedResult = AccountManager.CheckClientBanedStatus(MyConvert.ToLong(aKey.Key), true);
                // Only two results let the flow continue: Success, or the auth-timeout result. A
                // timeout is treated as passing rather than blocking the upload.
                if (cheakBanedResult.ResultType != LoginResultType.Success && cheakBanedResult.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        // Leaves without opening a window or logging anything. Whatever feedback
                        // the user gets for a failed check has to come from the check call itself.
                        return;
                    }

                 // Runs only after the ban check has passed. Swapping the order would query login
                 // status even for a client that is about to be rejected for being banned.
                 var cheakLogin = AccountManager.CheckClientLoginStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakLogin.ResultType != LoginResultType.Success && cheakLogin.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }

                    // The window is created inside a delegate handed to
                    // InvokeHelper.InvokeOnCheck, together with the current application and Normal
                    // dispatcher priority. WPF windows must be built on the dispatcher thread that
                    // owns them.
                    InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, () =>
                    {
                        // Full-game upload has no UUID list, so UploadSelectInfo carries only the
                        // data type. The third constructor argument is fixed to true here.
                        UploadWindow column = new UploadWindow(aKey ,new UploadSelectInfo() {DataType = EDataType.游戏}, true);
                        // Owning the window by the main window, together with CenterOwner, keeps
                        // the dialog centred over the editor and tied to it.
                        column.Owner = System.Windows.Application.Current.MainWindow;
                        column.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        // ShowDialog is modal and blocks the delegate until the user closes the
                        // upload window.
                        column.ShowDialog();

                    }, DispatcherPriority.Normal);

                }
                catch (Exception ex)
                {
                    // Catches exceptions from tracking, the account checks and the dispatch call.
                    // They are written to the shared log instance and then swallowed.
                    LogHelper.GetInstance().Print.Error(ex);
                }
           
           
        }

        /// <summary>
        /// 将游戏通过更新的形式创建到主题
        /// </summary>
        internal static void UploadGameSubsets(DBKey aKey, List<long> aUUIDs, bool aIsUploadSubset)
        {
            // Same pipeline as UploadGames, but the subset flag drives both the tracking label and
            // the window's third constructor argument.
            try
                {
                    // The flag only adds a suffix to the label. With aIsUploadSubset true, the
                    // label is UploadTrackingPrefix + binder text of EDataType.游戏子集 + "-更新". With
                    // false, the suffix is left off, so the two cases show up as separate labels.
                    if (aIsUploadSubset)
                    {
                    Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.资源编辑器, (long)EClickCodesV2.请求上传功能弹窗展示, UploadTrackingPrefix + EnumExtensions.GetAttachBinderData(EDataType.游戏子集) + "-更新", aKey.Key, EDepth.NONE);
                }
                else
                    {
                    Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.资源编辑器, (long)EClickCodesV2.请求上传功能弹窗展示, UploadTrackingPrefix + EnumExtensions.GetAttachBinderData(EDataType.游戏子集), aKey.Key, EDepth.NONE);
                }

                    // Ban check on the converted key. Any result other than Success or the auth
                    // timeout ends the method quietly.
                    var cheakBaned = AccountManager.CheckClientBanedStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakBaned.ResultType != LoginResultType.Success && cheakBaned.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }


                    // The login check is reached only after the ban check has passed.
                    var cheakLogin = AccountManager.CheckClientLoginStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakLogin.ResultType != LoginResultType.Success && cheakLogin.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }

                    // The window is built inside the dispatched delegate, as in the other entry
                    // points.
                    InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, () =>
                    {
                        // aUUIDs is assigned to UploadSelectInfo.UUID as given, with no null or
                        // empty check here, and aIsUploadSubset is forwarded unchanged as the
                        // third argument.
                        UploadWindow column = new UploadWindow(aKey ,new UploadSelectInfo() {DataType = EDataType.游戏子集, UUID = aUUIDs }, aIsUploadSubset);
                        column.Owner = System.Windows.Application.Current.MainWindow;
                        column.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        column.ShowDialog();

                    }, DispatcherPriority.Normal);

                }
                catch (Exception ex)
                {
                    // Logged and swallowed, so a failed subset upload request leaves the caller
                    // with no error.
                    LogHelper.GetInstance().Print.Error(ex);
                }
           
           
        }

        /// <summary>
        /// 将H5游戏通过更新的形式创建到主题
        /// </summary>
        internal static void UploadH5Games(DBKey aKey, List<long> aUUIDs, bool aIsUploadSubset)
        {
            // This method takes both a UUID list and a subset flag, yet it tags the request and
            // the window with EDataType.游戏字节码.
            try
                {
                    // Picks the tracking label. A true flag appends "-更新" to the prefix plus the
                    // binder text of EDataType.游戏字节码, mirroring UploadGameSubsets.
                    if (aIsUploadSubset)
                    {
                    Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.资源编辑器, (long)EClickCodesV2.请求上传功能弹窗展示, UploadTrackingPrefix + EnumExtensions.GetAttachBinderData(EDataType.游戏字节码) + "-更新", aKey.Key, EDepth.NONE);
                }
                else
                    {
                    Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.资源编辑器, (long)EClickCodesV2.请求上传功能弹窗展示, UploadTrackingPrefix + EnumExtensions.GetAttachBinderData(EDataType.游戏字节码), aKey.Key, EDepth.NONE);
                }

                    // The first gate: a banned client, or any result besides Success or the auth
                    // timeout, returns before anything is shown.
                    var cheakBaned = AccountManager.CheckClientBanedStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakBaned.ResultType != LoginResultType.Success && cheakBaned.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }


                    // The second gate, which runs only once the ban check has passed.
                    var cheakLogin = AccountManager.CheckClientLoginStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakLogin.ResultType != LoginResultType.Success && cheakLogin.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }

                    // Window creation is deferred into the helper's delegate at Normal priority.
                    InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, () =>
                    {
                        // The data type is EDataType.游戏字节码. The caller's UUID list and subset flag
                        // are forwarded as is.
                        UploadWindow column = new UploadWindow(aKey, new UploadSelectInfo() {DataType = EDataType.游戏字节码, UUID = aUUIDs }, aIsUploadSubset);
                        column.Owner = System.Windows.Application.Current.MainWindow;
                        column.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        column.ShowDialog();

                    }, DispatcherPriority.Normal);

                }
                catch (Exception ex)
                {
                    // Any exception along the way ends here and is logged through LogHelper.
                    LogHelper.GetInstance().Print.Error(ex);
                }
           
           
        }

        /// <summary>
        /// 将H5游戏子集通过更新的形式上传至主题
        /// </summary>
        internal static void UploadH5GameSubsets(DBKey aKey, List<long> aUUIDs)
        {
            // Unlike the other bytecode method, this one has no subset flag, so its label never
            // carries the "-更新" suffix.
            try
                {
                // The label is built from the binder text of EDataType.游戏字节码子集.
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.资源编辑器, (long)EClickCodesV2.请求上传功能弹窗展示, UploadTrackingPrefix + EnumExtensions.GetAttachBinderData(EDataType.游戏字节码子集), aKey.Key, EDepth.NONE);

                // Same ban gate and same two accepted results as the other entry points.
                var cheakBaned = AccountManager.CheckClientBanedStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakBaned.ResultType != LoginResultType.Success && cheakBaned.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }


                    // Login gate, checked second.
                    var cheakLogin = AccountManager.CheckClientLoginStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakLogin.ResultType != LoginResultType.Success && cheakLogin.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }

                    // Dispatch through InvokeHelper so the dialog is created from the
                    // application's dispatcher path.
                    InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, () =>
                    {
                        // Uses the two-argument UploadWindow constructor, so no third flag is
                        // passed here, unlike the game and C9 map subset methods.
                        UploadWindow column = new UploadWindow(aKey, new UploadSelectInfo() { DataType = EDataType.游戏字节码子集, UUID = aUUIDs});
                        column.Owner = System.Windows.Application.Current.MainWindow;
                        column.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        column.ShowDialog();

                    }, DispatcherPriority.Normal);

                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed.
                    LogHelper.GetInstance().Print.Error(ex);
                }
           
           
        }

        #endregion

        #region 4-5-6-7 上传常规地图  上传C9地图  上传常规地图子集  上传C9地图子集

        /// <summary>
        /// 将地图通过更新的形式上传至主题
        /// </summary>
        internal static void UploadMaps(DBKey aKey, List<long> aUUIDs)
        {
            // Map upload takes a UUID list but no subset flag. Its pipeline is otherwise identical
            // to the game methods.
            try
            {
                    // The tracking label is the prefix plus the binder text of EDataType.地图,
                    // recorded before any account check.
                    Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.资源编辑器, (long)EClickCodesV2.请求上传功能弹窗展示, UploadTrackingPrefix + EnumExtensions.GetAttachBinderData(EDataType.地图), aKey.Key, EDepth.NONE);

                    // A failed ban check returns without a message or a log entry from this
                    // method.
                    var cheakBaned = AccountManager.CheckClientBanedStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakBaned.ResultType != LoginResultType.Success && cheakBaned.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }

                    // The login check follows and accepts the same two results.
                    var cheakLogin = AccountManager.CheckClientLoginStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakLogin.ResultType != LoginResultType.Success && cheakLogin.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }

                    // The window is constructed only when both gates passed.
                    InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, () =>
                    {
                        // Two-argument constructor: the data type and the caller's UUID list, with
                        // no flag.
                        UploadWindow column = new UploadWindow(aKey, new UploadSelectInfo() { DataType = EDataType.地图, UUID = aUUIDs });
                        column.Owner = System.Windows.Application.Current.MainWindow;
                        column.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        column.ShowDialog();

                    }, DispatcherPriority.Normal);

                }
                catch (Exception ex)
                {
                    // Log only; the caller cannot tell a failure from a dialog the user cancelled.
                    LogHelper.GetInstance().Print.Error(ex);
                }
           
           
        }


        /// <summary>
        /// 将C9地图通过更新的形式上传至主题
        /// </summary>
        internal static void UploadC9Maps(DBKey aKey, List<long> aUUIDs)
        {
            // C9 map upload follows the same order as UploadMaps, with a different data type.
            try
                {
                // Label from the binder text of EDataType.C9地图.
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.资源编辑器, (long)EClickCodesV2.请求上传功能弹窗展示, UploadTrackingPrefix + EnumExtensions.GetAttachBinderData(EDataType.C9地图), aKey.Key, EDepth.NONE);

                // Ban gate, shared with every entry point in the class.
                var cheakBaned = AccountManager.CheckClientBanedStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakBaned.ResultType != LoginResultType.Success && cheakBaned.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }

                    // Login gate; it only runs when the ban gate passed.
                    var cheakLogin = AccountManager.CheckClientLoginStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakLogin.ResultType != LoginResultType.Success && cheakLogin.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }

                    // Dialog creation goes through the helper at Normal priority.
                    InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, () =>
                    {
                        // Passes EDataType.C9地图 and the UUID list through the two-argument
                        // constructor.
                        UploadWindow column = new UploadWindow(aKey, new UploadSelectInfo() { DataType = EDataType.C9地图, UUID = aUUIDs});
                        column.Owner = System.Windows.Application.Current.MainWindow;
                        column.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        column.ShowDialog();

                    }, DispatcherPriority.Normal);

                }
                catch (Exception ex)
                {
                    // Exceptions are logged and not rethrown.
                    LogHelper.GetInstance().Print.Error(ex);
                }
           
           
        }

        /// <summary>
        /// 将C9地图子集通过更新的形式上传至主题
        /// </summary>
        internal static void UploadC9MapSubsets(DBKey aKey, List<long> aUUIDs)
        {
            // C9 map subsets take only a UUID list. Unlike the game subset method, the window flag
            // is hard-coded instead of supplied by the caller.
            try
                {
                    // The label uses EDataType.C9地图子集 with no "-更新" suffix, since there is no flag
                    // to choose one.
                    Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.资源编辑器, (long)EClickCodesV2.请求上传功能弹窗展示, UploadTrackingPrefix + EnumExtensions.GetAttachBinderData(EDataType.C9地图子集), aKey.Key, EDepth.NONE);


                    // Ban check first; any non-accepted result ends the call.
                    var cheakBaned = AccountManager.CheckClientBanedStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakBaned.ResultType != LoginResultType.Success && cheakBaned.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }


                    // Login check second, with the same accepted results.
                    var cheakLogin = AccountManager.CheckClientLoginStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakLogin.ResultType != LoginResultType.Success && cheakLogin.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }

                    // The window is built inside the dispatched delegate.
                    InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, () =>
                    {
                        // The third argument is an explicit false. UploadGames passes true here,
                        // and the caller-driven methods pass their flag.
                        UploadWindow column = new UploadWindow(aKey, new UploadSelectInfo() { DataType = EDataType.C9地图子集, UUID = aUUIDs}, false);
                        column.Owner = System.Windows.Application.Current.MainWindow;
                        column.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        column.ShowDialog();

                    }, DispatcherPriority.Normal);

                }
                catch (Exception ex)
                {
                    // Logged and swallowed like the rest.
                    LogHelper.GetInstance().Print.Error(ex);
                }
           
           
        }

        #endregion

        #region 10-11-12-13-14-15-16 皮肤 脚本 选关面板 选关游戏图 遮罩 扩展类型 游戏模版类型

        /// <summary>
        /// 将皮肤通过更新的形式上传至主题
        /// </summary>
        internal static void UploadSkins(DBKey aKey, List<long> aUUIDs)
        {
            // Skin upload follows the shared pattern of track, ban check, login check, then modal
            // window.
            try
                {
                    // Label from the binder text of EDataType.皮肤.
                    Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.资源编辑器, (long)EClickCodesV2.请求上传功能弹窗展示, UploadTrackingPrefix + EnumExtensions.GetAttachBinderData(EDataType.皮肤), aKey.Key, EDepth.NONE);

                    // Ban gate.
                    var cheakBaned = AccountManager.CheckClientBanedStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakBaned.ResultType != LoginResultType.Success && cheakBaned.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }


                    // Login gate, reached only after the ban gate.
                    var cheakLogin = AccountManager.CheckClientLoginStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakLogin.ResultType != LoginResultType.Success && cheakLogin.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }

                    // The modal dialog is shown only past both gates.
                    InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, () =>
                    {
                        // The skin data type and the caller's UUID list go to the two-argument
                        // constructor.
                        UploadWindow column = new UploadWindow(aKey, new UploadSelectInfo() { DataType = EDataType.皮肤, UUID = aUUIDs });
                        column.Owner = System.Windows.Application.Current.MainWindow;
                        column.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        column.ShowDialog();

                    }, DispatcherPriority.Normal);

                }
                catch (Exception ex)
                {
                    // Errors go to the log only.
                    LogHelper.GetInstance().Print.Error(ex);
                }
           
           
        }

        /// <summary>
        /// 将脚本通过更新的形式上传至主题
        /// </summary>
        internal static void UploadScripts(DBKey aKey, List<long> aUUIDs)
        {
            // Script upload follows the same order as the skin method.
            try
                { 
                    // Label from the binder text of EDataType.脚本, recorded even when a later gate
                    // fails.
                    Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.资源编辑器, (long)EClickCodesV2.请求上传功能弹窗展示, UploadTrackingPrefix + EnumExtensions.GetAttachBinderData(EDataType.脚本), aKey.Key, EDepth.NONE);

                    // Ban gate.
                    var cheakBaned = AccountManager.CheckClientBanedStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakBaned.ResultType != LoginResultType.Success && cheakBaned.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }


                    // Login gate.
                    var cheakLogin = AccountManager.CheckClientLoginStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakLogin.ResultType != LoginResultType.Success && cheakLogin.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }

                    // The helper dispatches window creation.
                    InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, () =>
                    {
                        // Passes EDataType.脚本 and the UUID list.
                        UploadWindow column = new UploadWindow(aKey, new UploadSelectInfo() { DataType = EDataType.脚本, UUID = aUUIDs});
                        column.Owner = System.Windows.Application.Current.MainWindow;
                        column.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        column.ShowDialog();

                    }, DispatcherPriority.Normal);

                }
                catch (Exception ex)
                {
                    // Logged, then swallowed.
                    LogHelper.GetInstance().Print.Error(ex);
                }
           
           
        }

        /// <summary>
        /// 将选关面板通过更新的形式上传至主题
        /// </summary>
        internal static void UploadQHPanels(DBKey aKey, List<long> aUUIDs)
        {
            // Panel upload follows the shared gate-then-dialog flow.
            try
                {
                    // Label from the binder text of EDataType.选关面板.
                    Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.资源编辑器, (long)EClickCodesV2.请求上传功能弹窗展示, UploadTrackingPrefix + EnumExtensions.GetAttachBinderData(EDataType.选关面板), aKey.Key, EDepth.NONE);

                    // Ban gate.
                    var cheakBaned = AccountManager.CheckClientBanedStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakBaned.ResultType != LoginResultType.Success && cheakBaned.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }


                    // Login gate.
                    var cheakLogin = AccountManager.CheckClientLoginStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakLogin.ResultType != LoginResultType.Success && cheakLogin.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }

                    // The dialog is created in the delegate.
                    InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, () =>
                    {
                        // Passes EDataType.选关面板 and the UUID list.
                        UploadWindow column = new UploadWindow(aKey, new UploadSelectInfo() { DataType = EDataType.选关面板, UUID = aUUIDs });
                        column.Owner = System.Windows.Application.Current.MainWindow;
                        column.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        column.ShowDialog();

                    }, DispatcherPriority.Normal);

                }
                catch (Exception ex)
                {
                    // Logged, not rethrown.
                    LogHelper.GetInstance().Print.Error(ex);
                }
           
           
        }

        /// <summary>
        /// 将选关游戏图通过更新的形式上传至主题
        /// </summary>
        internal static void UploadGameGraphs(DBKey aKey, List<long> aUUIDs)
        {
            // Game graph upload follows the same gated flow.
            try
                {
                    // Label from the binder text of EDataType.选关游戏图.
                    Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.资源编辑器, (long)EClickCodesV2.请求上传功能弹窗展示, UploadTrackingPrefix + EnumExtensions.GetAttachBinderData(EDataType.选关游戏图), aKey.Key, EDepth.NONE);

                    // Ban gate.
                    var cheakBaned = AccountManager.CheckClientBanedStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakBaned.ResultType != LoginResultType.Success && cheakBaned.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }


                    // Login gate.
                    var cheakLogin = AccountManager.CheckClientLoginStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakLogin.ResultType != LoginResultType.Success && cheakLogin.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }

                    // Window creation is deferred to the helper.
                    InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, () =>
                    {
                        // Passes EDataType.选关游戏图 and the UUID list.
                        UploadWindow column = new UploadWindow(aKey, new UploadSelectInfo() { DataType = EDataType.选关游戏图, UUID = aUUIDs });
                        column.Owner = System.Windows.Application.Current.MainWindow;
                        column.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        column.ShowDialog();

                    }, DispatcherPriority.Normal);

                }
                catch (Exception ex)
                {
                    // Logged only.
                    LogHelper.GetInstance().Print.Error(ex);
                }
           
           
        }

        /// <summary>
        /// 将遮罩通过更新的形式上传至主题
        /// </summary>
        internal static void UploadCovers(DBKey aKey, List<long> aUUIDs)
        {
            // Cover upload follows the same gated flow.
            try
                {
                    // Label from the binder text of EDataType.遮罩.
                    Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.资源编辑器, (long)EClickCodesV2.请求上传功能弹窗展示, UploadTrackingPrefix + EnumExtensions.GetAttachBinderData(EDataType.遮罩), aKey.Key, EDepth.NONE);

                    // Ban gate.
                    var cheakBaned = AccountManager.CheckClientBanedStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakBaned.ResultType != LoginResultType.Success && cheakBaned.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }


                    // Login gate.
                    var cheakLogin = AccountManager.CheckClientLoginStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakLogin.ResultType != LoginResultType.Success && cheakLogin.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }

                    // The dialog is built in the dispatched delegate.
                    InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, () =>
                    {

                        // Passes EDataType.遮罩 and the UUID list through the two-argument
                        // constructor.
                        UploadWindow column = new UploadWindow(aKey, new UploadSelectInfo() { DataType = EDataType.遮罩, UUID = aUUIDs });
                        column.Owner = System.Windows.Application.Current.MainWindow;
                        column.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        column.ShowDialog();

                    }, DispatcherPriority.Normal);

                }
                catch (Exception ex)
                {
                    // Logged and swallowed.
                    LogHelper.GetInstance().Print.Error(ex);
                }
           
           
        }

        /// <summary>
        /// 将扩展类型通过更新的形式上传至主题
        /// </summary>
        internal static void UploadExtentionFiles(DBKey aKey, List<long> aUUIDs)
        {
            // Extension type upload follows the same gated flow.
            try
                {
                    // Label from the binder text of EDataType.扩展类型.
                    Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.资源编辑器, (long)EClickCodesV2.请求上传功能弹窗展示, UploadTrackingPrefix + EnumExtensions.GetAttachBinderData(EDataType.扩展类型), aKey.Key, EDepth.NONE);

                    // Ban gate.
                    var cheakBaned = AccountManager.CheckClientBanedStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakBaned.ResultType != LoginResultType.Success && cheakBaned.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }


                    // Login gate.
                    var cheakLogin = AccountManager.CheckClientLoginStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakLogin.ResultType != LoginResultType.Success && cheakLogin.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }

                    // The window is created via the helper.
                    InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, () =>
                    {
                        // Passes EDataType.扩展类型 and the UUID list.
                        UploadWindow column = new UploadWindow(aKey, new UploadSelectInfo() { DataType = EDataType.扩展类型, UUID = aUUIDs });
                        column.Owner = System.Windows.Application.Current.MainWindow;
                        column.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        column.ShowDialog();

                    }, DispatcherPriority.Normal);

                }
                catch (Exception ex)
                {
                    // Logged only.
                    LogHelper.GetInstance().Print.Error(ex);
                }
           
           
        }

        /// <summary>
        /// 将游戏模版类型通过更新的形式上传至主题
        /// </summary>
        internal static void UploadGameTemplateFiles(DBKey aKey, List<long> aUUIDs)
        {
            // Template type upload is the last entry point and follows the same gated flow.
            try
                {
                    // Label from the binder text of EDataType.游戏模板类型.
                    Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.资源编辑器, (long)EClickCodesV2.请求上传功能弹窗展示, UploadTrackingPrefix + EnumExtensions.GetAttachBinderData(EDataType.游戏模板类型), aKey.Key, EDepth.NONE);

                    // Ban gate.
                    var cheakBaned = AccountManager.CheckClientBanedStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakBaned.ResultType != LoginResultType.Success && cheakBaned.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }


                    // Login gate.
                    var cheakLogin = AccountManager.CheckClientLoginStatus(MyConvert.ToLong(aKey.Key), true);
                    if (cheakLogin.ResultType != LoginResultType.Success && cheakLogin.ResultType != LoginResultType.QihooAuthTimeout)
                    {
                        return;
                    }

                    // The dialog is created inside the helper's delegate.
                    InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, () =>
                    {
                        // Passes EDataType.游戏模板类型 and the UUID list through the two-argument
                        // constructor.
                        UploadWindow column = new UploadWindow(aKey, new UploadSelectInfo() { DataType = EDataType.游戏模板类型, UUID = aUUIDs});
                        column.Owner = System.Windows.Application.Current.MainWindow;
                        column.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        column.ShowDialog();

                    }, DispatcherPriority.Normal);

                }
                catch (Exception ex)
                {
                    // Logged, and the method returns normally.
                    LogHelper.GetInstance().Print.Error(ex);
                }
           
           
        }


        #endregion

    }
}
