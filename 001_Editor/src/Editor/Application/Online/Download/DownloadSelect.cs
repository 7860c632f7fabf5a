using Editor.Application.Command;
using Editor.Application.Logging;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Download;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.Online.Download
{
    /// <summary>
    /// 下载选择窗口：下载数据或质量度，整个账户或所选计划，是否清除本地其他数据；确定后打开下载窗口（<see cref="DownloadCommand.ShowDownloadWork"/>）
    /// </summary>
    public class DownloadSelect : Window
    {
        private readonly DBKey mKey;

        private readonly RadioButton mData = new RadioButton() { Content = "数据", GroupName = "Type", IsChecked = true, Margin = new Thickness(0, 0, 0, 4) };

        private readonly RadioButton mQuality = new RadioButton() { Content = "质量度", GroupName = "Type", Margin = new Thickness(0, 0, 0, 8) };

        private readonly RadioButton mAll = new RadioButton() { Content = "整个账户", IsChecked = true, Margin = new Thickness(0, 0, 0, 4) };

        private readonly RadioButton mPlans = new RadioButton() { Content = "所选计划", Margin = new Thickness(0, 0, 0, 4) };

        private readonly ListBox mPlanList = new ListBox() { SelectionMode = SelectionMode.Multiple, DisplayMemberPath = nameof(MPlan.Name), Height = 200 };

        private readonly CheckBox mClearOther = new CheckBox() { Content = "清除本地其他数据", Margin = new Thickness(0, 4, 0, 4) };

        public DownloadSelect(DBKey aKey)
        {
            this.mKey = aKey;
            this.Title = "下载";
            this.Width = 360;
            this.SizeToContent = SizeToContent.Height;
            Button _Ok = new Button() { Content = "下载", Padding = new Thickness(12, 2, 12, 2), Margin = new Thickness(0, 0, 4, 0), IsDefault = true };
            Button _Cancel = new Button() { Content = "取消", Padding = new Thickness(12, 2, 12, 2), IsCancel = true };
            StackPanel _Buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            _Buttons.Children.Add(_Ok);
            _Buttons.Children.Add(_Cancel);
            StackPanel _Panel = new StackPanel() { Margin = new Thickness(8) };
            foreach (UIElement _Item in new UIElement[] { this.mData, this.mQuality, this.mAll, this.mPlans, this.mPlanList, this.mClearOther, _Buttons })
            {
                _Panel.Children.Add(_Item);
            }
            this.Content = _Panel;
            this.mPlanList.ItemsSource = DownloadSelectWork.LocalPlans(aKey);
            _Ok.Click += this.Ok_Click;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<long> _PlanIDs = this.mPlanList.SelectedItems.Cast<MPlan>().Select(aPlan => aPlan.ID).ToList();
                DownloadSelectInfo _Info = DownloadSelectWork.ToSelectInfo(this.mAll.IsChecked == true, _PlanIDs, this.mClearOther.IsChecked == true, this.mQuality.IsChecked == true ? DownloadType.Quality : DownloadType.Data);
                if (_Info == null)
                {
                    MessageBox.Show(this, "请选择要下载的计划");
                    return;
                }
                Window _Owner = this.Owner;
                this.Close();
                DownloadCommand.ShowDownloadWork(this.mKey, _Info, _Owner);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
    }

    /// <summary>
    /// 下载选择的非界面部分：本地计划（有线上 ID 的才能按计划下载）与下载选择信息
    /// </summary>
    public static class DownloadSelectWork
    {
        public static List<MPlan> LocalPlans(DBKey aKey)
        {
            List<MPlan> _Plans = BPlan.GetList(DalFactory.DBManager.DBConn.GetConn(aKey), (List<SqlWhere>)null, null, null);
            return _Plans == null ? new List<MPlan>() : _Plans.Where(aPlan => aPlan.ID > 0).ToList();
        }

        /// <summary>
        /// 所选下载内容（数据或质量度），整个账户或所选计划（没有选计划时为 null）
        /// </summary>
        public static DownloadSelectInfo ToSelectInfo(bool aAllAccount, List<long> aPlanIDs, bool aClearOther, DownloadType aType = DownloadType.Data)
        {
            if (!aAllAccount && (aPlanIDs == null || aPlanIDs.Count == 0))
            {
                return null;
            }
            return new DownloadSelectInfo() { Type = aType, IsAllAccount = aAllAccount, PlanIDs = aAllAccount ? null : aPlanIDs, ClearOther = aClearOther };
        }
    }
}
