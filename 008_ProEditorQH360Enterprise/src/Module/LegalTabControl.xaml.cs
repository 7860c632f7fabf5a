/*
 * Reports an analytics click each time the user switches tabs in the legal-service tab control,
 * sending the selected tab's Tag as the numeric key. The constructor subscribes the handler after
 * InitializeComponent, so the named TabControl already exists.
 */
using System;
using System.Windows.Controls;
using Privonex.Tracking;
using Privonex.Tracking.model;
using Pro.Common;
using Pro.EditorQH360Enterprise.Controls;
using Pro.EditorQH360Enterprise.Manager;

namespace Pro.EditorQH360Enterprise.Module
{
    /// <summary>
    /// LegalTabControl.xaml 的交互逻辑
    /// </summary>
    public partial class LegalTabControl : UserControl
    {
        public LegalTabControl()
        {
            InitializeComponent();
            TabControl_Legal.SelectionChanged += TabControlOnSelectionChanged;
        }

        /// <summary>
        /// 选项卡切换埋点
        /// 上报参数：法务服务
        /// </summary>
        private void TabControlOnSelectionChanged(object s, SelectionChangedEventArgs e)
        {
            try
            {
                var tabControl = s as TabControl;
                if (tabControl == null)
                {
                    return;
                }

                var tabItem = tabControl.SelectedItem as TabItem;
                if (tabItem == null)
                {
                    return;
                }

                // The tab's Tag is converted to a long and reported as the key. Any exception from
                // tracking is caught below and only logged, so switching tabs continues.
                var key = tabItem.Tag.ToLong();

                TrackingManager.ClickV2(EModuleCodeV2.LegalServiceTabSelectionChange, key, "", "", EDepth.DEPTH_0);
            }
            catch (Exception ex)
            {
                Log.Print.Error(CommonConstant.LogTrackingException, ex);
            }
        }
    }
}
