using Editor.Application.Center;
using Editor.Application.Command;
using Editor.Application.Logging;
using Editor.Application.Manager;
using Editor.BLL.Factory;
using Editor.BLL.Report;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Privonex.MainSDK.Models;
using Pro.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.MainWindow
{
    /// <summary>
    /// 编辑器窗口（主程序的 ModuleEditor 承载）：左侧账户选择与账户树，右侧每个表格一页
    /// </summary>
    public class EditorWindow : UserControl
    {
        private readonly ComboBox mAccounts = new ComboBox() { DisplayMemberPath = nameof(ResGetAccList.AccName), Margin = new Thickness(0, 0, 0, 4) };

        private readonly TreeView mTree = new TreeView();

        private readonly TabControl mTabs = new TabControl();

        /// <summary>
        /// 各页的显示（按库显示，null 为清空）
        /// </summary>
        private readonly List<Action<DBKey>> mDisplays = new List<Action<DBKey>>();

        /// <summary>
        /// 各页的报表列显示（是否显示）
        /// </summary>
        private readonly List<Action<bool>> mReportColumns = new List<Action<bool>>();

        /// <summary>
        /// 报表开关：日期范围与设备（关键词的平均排名列按设备显示）
        /// </summary>
        private readonly CheckBox mReport = new CheckBox() { Content = "报表", Margin = new Thickness(0, 0, 0, 4) };

        private readonly DatePicker mReportStart = new DatePicker() { SelectedDate = FilterManager.ReportFilter.StartDate };

        private readonly DatePicker mReportEnd = new DatePicker() { SelectedDate = FilterManager.ReportFilter.EndDate };

        private readonly ComboBox mReportDevice = new ComboBox() { ItemsSource = Enum.GetValues(typeof(EDeviceType)), SelectedItem = FilterManager.ReportFilter.DeviceType, Margin = new Thickness(0, 0, 0, 4) };

        public EditorWindow()
        {
            Grid _Root = new Grid();
            _Root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(240) });
            _Root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            DockPanel _Left = new DockPanel() { Margin = new Thickness(0, 0, 4, 0) };
            DockPanel.SetDock(this.mAccounts, Dock.Top);
            _Left.Children.Add(this.mAccounts);
            Button _Download = new Button() { Content = "下载", Margin = new Thickness(0, 0, 0, 4) };
            _Download.Click += (a, e) => DownloadCommand.ShowDownloadSelect(MainManager.CurrentKey, Window.GetWindow(this));
            DockPanel.SetDock(_Download, Dock.Top);
            _Left.Children.Add(_Download);
            foreach (Control _Control in new Control[] { this.mReport, this.mReportStart, this.mReportEnd, this.mReportDevice })
            {
                DockPanel.SetDock(_Control, Dock.Top);
                _Left.Children.Add(_Control);
            }
            this.mReport.Click += (a, e) => this.ShowReport();
            this.mReportStart.SelectedDateChanged += (a, e) => { if (this.mReport.IsChecked == true) this.ShowReport(); };
            this.mReportEnd.SelectedDateChanged += (a, e) => { if (this.mReport.IsChecked == true) this.ShowReport(); };
            this.mReportDevice.SelectionChanged += (a, e) => { if (this.mReport.IsChecked == true) this.ShowReport(); };
            _Left.Children.Add(this.mTree);
            _Root.Children.Add(_Left);
            Grid.SetColumn(this.mTabs, 1);
            _Root.Children.Add(this.mTabs);
            this.Content = _Root;

            // 各页的 Helper 在构建时按快捷键设置绑定，设置须先读入
            HotkeyManager.LoadConfig("");
            this.AddCenters();
            this.mAccounts.SelectionChanged += this.Accounts_SelectionChanged;
            this.Loaded += this.EditorWindow_Loaded;

            MainManager.AccountsChanged += () => this.Dispatcher.BeginInvoke(new Action(this.ShowAccounts));
            MainManager.Tree.Changed += () => this.Dispatcher.BeginInvoke(new Action(this.ShowTree));
            MainManager.SelectTreeItem += aUUID => this.Dispatcher.BeginInvoke(new Action(() => this.SelectNode(aUUID)));
            MainManager.DisplayCenter += aKey => this.Dispatcher.BeginInvoke(new Action(() => this.mDisplays.ForEach(aDisplay => aDisplay(aKey))));
            TreeNodeFactory.TreeAddFun = (aKey, aModel) => this.Dispatcher.Invoke(() => MainManager.Tree.Add(aKey, aModel));
            TreeNodeFactory.TreeRemoveFun = (aKey, aUUID) => this.Dispatcher.Invoke(() => MainManager.Tree.Remove(aKey, aUUID));
            TreeNodeFactory.TreeUpdateNameFun = (aKey, aModel) => this.Dispatcher.Invoke(() => MainManager.Tree.UpdateName(aKey, aModel));
            TreeNodeFactory.TreeUpdatePauseFun = (aKey, aModel) => this.Dispatcher.Invoke(() => MainManager.Tree.UpdatePause(aKey, aModel));
        }

        /// <summary>
        /// 各表格页（在构建中的 Center 页）
        /// </summary>
        private void AddCenters()
        {
            CenterAccount _Account = new CenterAccount();
            CenterAccountHelper _AccountHelper = new CenterAccountHelper(_Account);
            this.AddCenter(EDataType.Account.GetAttachBinderData(), _Account, _AccountHelper.ToDisplayCenter, aShow => { });
            CenterPlan _Plan = new CenterPlan();
            CenterPlanHelper _PlanHelper = new CenterPlanHelper(_Plan);
            this.AddCenter(EDataType.Plan.GetAttachBinderData(), _Plan, _PlanHelper.ToDisplayCenter, _PlanHelper.ShowReportColumn);
            CenterGroup _Group = new CenterGroup();
            CenterGroupHelper _GroupHelper = new CenterGroupHelper(_Group);
            this.AddCenter(EDataType.Group.GetAttachBinderData(), _Group, _GroupHelper.ToDisplayCenter, _GroupHelper.ShowReportColumn);
            // 关键词、创意、子链、电话、橱窗、长子链页
            CenterKeyword _Keyword = new CenterKeyword();
            CenterKeywordHelper _KeywordHelper = new CenterKeywordHelper(_Keyword);
            this.AddCenter(EDataType.Keyword.GetAttachBinderData(), _Keyword, _KeywordHelper.ToDisplayCenter, aShow => _KeywordHelper.ShowReportColumn(aShow, FilterManager.ReportFilter.DeviceType));
            CenterIdea _Idea = new CenterIdea();
            CenterIdeaHelper _IdeaHelper = new CenterIdeaHelper(_Idea);
            this.AddCenter(EDataType.Idea.GetAttachBinderData(), _Idea, _IdeaHelper.ToDisplayCenter, _IdeaHelper.ShowReportColumn);
            CenterSublink _Sublink = new CenterSublink();
            CenterSublinkHelper _SublinkHelper = new CenterSublinkHelper(_Sublink);
            this.AddCenter(EDataType.Sublink.GetAttachBinderData(), _Sublink, _SublinkHelper.ToDisplayCenter, _SublinkHelper.ShowReportColumn);
            CenterPhone _Phone = new CenterPhone();
            CenterPhoneHelper _PhoneHelper = new CenterPhoneHelper(_Phone);
            this.AddCenter(EDataType.Phone.GetAttachBinderData(), _Phone, _PhoneHelper.ToDisplayCenter, _PhoneHelper.ShowReportColumn);
            CenterWindows _Windows = new CenterWindows();
            CenterWindowsHelper _WindowsHelper = new CenterWindowsHelper(_Windows);
            this.AddCenter(EDataType.Windows.GetAttachBinderData(), _Windows, _WindowsHelper.ToDisplayCenter, _WindowsHelper.ShowReportColumn);
            CenterLinks _Links = new CenterLinks();
            CenterLinksHelper _LinksHelper = new CenterLinksHelper(_Links);
            this.AddCenter(EDataType.Links.GetAttachBinderData(), _Links, _LinksHelper.ToDisplayCenter, _LinksHelper.ShowReportColumn);
            // 组下的蹊径、列表、短蹊径、移动/PC短子链
            CenterGuides _Guides = new CenterGuides();
            CenterGuidesHelper _GuidesHelper = new CenterGuidesHelper(_Guides);
            this.AddCenter(EDataType.Guides.GetAttachBinderData(), _Guides, _GuidesHelper.ToDisplayCenter, _GuidesHelper.ShowReportColumn);
            CenterLists _Lists = new CenterLists();
            CenterListsHelper _ListsHelper = new CenterListsHelper(_Lists);
            this.AddCenter(EDataType.Lists.GetAttachBinderData(), _Lists, _ListsHelper.ToDisplayCenter, _ListsHelper.ShowReportColumn);
            CenterMobileShortSublinks _MobileShortSublinks = new CenterMobileShortSublinks();
            CenterMobileShortSublinksHelper _MobileShortSublinksHelper = new CenterMobileShortSublinksHelper(_MobileShortSublinks);
            this.AddCenter(EDataType.MobileShortSublinks.GetAttachBinderData(), _MobileShortSublinks, _MobileShortSublinksHelper.ToDisplayCenter, _MobileShortSublinksHelper.ShowReportColumn);
            CenterPCShortSublinks _PCShortSublinks = new CenterPCShortSublinks();
            CenterPCShortSublinksHelper _PCShortSublinksHelper = new CenterPCShortSublinksHelper(_PCShortSublinks);
            this.AddCenter(EDataType.PCShortSublinks.GetAttachBinderData(), _PCShortSublinks, _PCShortSublinksHelper.ToDisplayCenter, _PCShortSublinksHelper.ShowReportColumn);
            CenterShortGuides _ShortGuides = new CenterShortGuides();
            CenterShortGuidesHelper _ShortGuidesHelper = new CenterShortGuidesHelper(_ShortGuides);
            this.AddCenter(EDataType.ShortGuides.GetAttachBinderData(), _ShortGuides, _ShortGuidesHelper.ToDisplayCenter, _ShortGuidesHelper.ShowReportColumn);
        }

        private void AddCenter(string aHeader, UIElement aControl, Action<DBKey> aDisplay, Action<bool> aReportColumn)
        {
            this.mTabs.Items.Add(new TabItem() { Header = aHeader, Content = aControl });
            this.mDisplays.Add(aDisplay);
            this.mReportColumns.Add(aReportColumn);
        }

        /// <summary>
        /// 报表开关：选中时在后台按日期范围下载当前账户的报表（BEditorReport），设置报表过滤，
        /// 各页显示（或隐藏）报表列并重新显示
        /// </summary>
        private void ShowReport()
        {
            DBKey _Key = MainManager.CurrentKey;
            bool _Show = this.mReport.IsChecked == true && _Key != null;
            DateTime _Start = this.mReportStart.SelectedDate ?? DateTime.Today;
            DateTime _End = this.mReportEnd.SelectedDate ?? DateTime.Today;
            EDeviceType _Device = this.mReportDevice.SelectedItem is EDeviceType ? (EDeviceType)this.mReportDevice.SelectedItem : EDeviceType.All;
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    if (_Show)
                    {
                        new BEditorReport(new TaskCommand() { Key = _Key }).Download(_Start, _End);
                    }
                    FilterManager.ReportFilter.StartDate = _Start;
                    FilterManager.ReportFilter.EndDate = _End;
                    FilterManager.ReportFilter.DeviceType = _Device;
                    FilterManager.ReportFilter.IsShowReport = _Show;
                    this.mReportColumns.ForEach(aShowColumn => aShowColumn(_Show));
                    MainManager.ToDisplayCenter(_Key);
                }
                catch (Exception ex)
                {
                    EditorLogger.Logger.Print.Error(ex);
                }
            });
        }

        private void EditorWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainManager.Accounts.Count == 0 && AccountManager.GetAccountList != null)
                {
                    MainManager.F_Editor_AddAccount(AccountManager.GetAccountList());
                }
                this.ShowAccounts();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Accounts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ResGetAccList _Account = this.mAccounts.SelectedItem as ResGetAccList;
                if (_Account != null && (MainManager.CurrentKey == null || MainManager.CurrentKey.Key != _Account.AccID.ToString()))
                {
                    long _ID = _Account.AccID;
                    System.Threading.Tasks.Task.Run(() => MainManager.OpenAccount(_ID));
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void ShowAccounts()
        {
            this.mAccounts.ItemsSource = MainManager.Accounts.ToList();
            this.mAccounts.SelectedItem = MainManager.Accounts.FirstOrDefault(aItem => MainManager.CurrentKey != null && aItem.AccID.ToString() == MainManager.CurrentKey.Key);
        }

        #region 树

        private void ShowTree()
        {
            this.mTree.Items.Clear();
            if (MainManager.CurrentKey != null && MainManager.Tree.Root != null)
            {
                this.mTree.Items.Add(NewItem(MainManager.Tree.Root));
            }
        }

        private static TreeViewItem NewItem(AccountTreeNode aNode)
        {
            TreeViewItem _Item = new TreeViewItem() { Header = aNode.Pause == EPause.pause ? aNode.Name + " (" + aNode.Pause.GetAttachBinderData() + ")" : aNode.Name, Tag = aNode, IsExpanded = aNode.ItemType == EDataType.Account };
            foreach (AccountTreeNode _Child in aNode.Children.ToList())
            {
                _Item.Items.Add(NewItem(_Child));
            }
            return _Item;
        }

        private void SelectNode(long aUUID)
        {
            TreeViewItem _Item = FindItem(this.mTree.Items, aUUID);
            if (_Item != null)
            {
                for (TreeViewItem _Parent = _Item.Parent as TreeViewItem; _Parent != null; _Parent = _Parent.Parent as TreeViewItem)
                {
                    _Parent.IsExpanded = true;
                }
                _Item.IsSelected = true;
                _Item.BringIntoView();
            }
        }

        private static TreeViewItem FindItem(ItemCollection aItems, long aUUID)
        {
            foreach (TreeViewItem _Item in aItems)
            {
                if (((AccountTreeNode)_Item.Tag).UUID == aUUID && ((AccountTreeNode)_Item.Tag).ItemType != EDataType.Account)
                {
                    return _Item;
                }
                TreeViewItem _Found = FindItem(_Item.Items, aUUID);
                if (_Found != null)
                {
                    return _Found;
                }
            }
            return null;
        }

        #endregion
    }
}
