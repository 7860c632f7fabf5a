/*
 * A user-control button click records a tracking event and then passes the clicked button's Tag
 * text to whatever callback the host has assigned to OpenCsv.
 */
using Editor.Application.Logging;
using Privonex.Tracking;
using Privonex.Tracking.model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.Center
{
    /// <summary>
    /// CenterOperationLog.xaml 的交互逻辑
    /// </summary>
    public partial class CenterOperationLog : UserControl
    {
        /// <summary>
        /// Assigned by the hosting code; if it is left null, clicks are still tracked but nothing
        /// is opened.
        /// </summary>
        public Action<string> OpenCsv;
        #region 构造函数
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CenterOperationLog()
        {
            InitializeComponent();
        }
        #endregion 构造函数

        #region  打开CSV

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Button_OpenCsv_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                TrackingManager.ClickV2(EModuleCodeV2.CenterTab, 2034002L, StringTable.StringTable.Get(64906), "", EDepth.Full);
                // The Tag string is passed through unchanged, and any exception here, including
                // one from the callback, is caught and logged instead of reaching WPF.
                Button button = sender as Button;
                if (OpenCsv != null)
                {
                    OpenCsv(button.Tag.ToString());
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion  打开CSV
    }
}
