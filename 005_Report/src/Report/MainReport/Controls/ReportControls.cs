using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Pro.ExControls.Windows;
using Report.Bll.BLLManager;
using Report.MainReport.Model;
using Report.Model.CommonEnum;

namespace Report.MainReport.Controls
{
    /// <summary>
    /// 账户下拉框的一项
    /// </summary>
    public class AccountSelectItem
    {
        public long AccounID { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name + " (" + AccounID + ")";
        }
    }

    /// <summary>
    /// 账户选择框：列出宿主的账户（AccountManager.D_GetAccountList），选中改变时回调账户ID
    /// </summary>
    public class AccountSelectComboBox : UserControl
    {
        private readonly ComboBox mCombo = new ComboBox();

        /// <summary>
        /// 选中改变（账户ID）
        /// </summary>
        public Action<long> SelectionChanged;

        public AccountSelectItem SelectedItem { get { return mCombo.SelectedItem as AccountSelectItem; } }

        public AccountSelectComboBox()
        {
            this.Content = mCombo;
            mCombo.SelectionChanged += (s, e) =>
            {
                if (this.SelectedItem != null && this.SelectionChanged != null)
                {
                    this.SelectionChanged(this.SelectedItem.AccounID);
                }
            };
        }

        /// <summary>
        /// 重新列出账户并选中该账户
        /// </summary>
        public void ToSelect(MoudleAccountViewModel aAccount)
        {
            var _Accounts = AccountManager.D_GetAccountList == null ? null : AccountManager.D_GetAccountList();
            var _Items = (_Accounts ?? new System.Collections.Generic.List<Privonex.MainSDK.Models.ResGetAccList>()).Select(a => new AccountSelectItem() { AccounID = a.AccID, Name = a.AccName }).ToList();
            mCombo.ItemsSource = _Items;
            mCombo.SelectedItem = _Items.FirstOrDefault(a => aAccount != null && a.AccounID == aAccount.VAccountID);
        }
    }

    /// <summary>
    /// 账户分组下拉框的一项（0 全部账户，1 共享账户，2 代理）
    /// </summary>
    public class AccountComboxItem
    {
        public string Text { get; set; }

        public int Value { get; set; }
    }

    /// <summary>
    /// 提示窗口：一段文字和确定按钮
    /// </summary>
    public class ReportNoticeWindow : PopupWindow
    {
        public TextBlock TextBlock_Desc = new TextBlock() { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) };

        public ReportNoticeWindow(string aTitle, string aText)
        {
            this.Title = aTitle;
            this.Width = 320;
            this.SizeToContent = SizeToContent.Height;
            this.ResizeMode = ResizeMode.NoResize;
            this.TextBlock_Desc.Text = aText;
            Button _Ok = new Button() { Content = "确定", IsDefault = true, Width = 80, HorizontalAlignment = HorizontalAlignment.Right };
            _Ok.Click += (s, e) => this.Close();
            StackPanel _Panel = new StackPanel() { Margin = new Thickness(16) };
            _Panel.Children.Add(this.TextBlock_Desc);
            _Panel.Children.Add(_Ok);
            this.Content = _Panel;
        }
    }

    /// <summary>
    /// 没有该时间类型的权限
    /// </summary>
    public class DateRangeLimit : ReportNoticeWindow
    {
        public DateRangeLimit(EDateType aDateType) : base("提示", "没有按此时间类型（" + aDateType + "）创建报告的权限，请开通报告权限。")
        {
        }
    }

    /// <summary>
    /// 没有该文件类型的权限
    /// </summary>
    public class FileTypeLimit : ReportNoticeWindow
    {
        public FileTypeLimit(FileExtension aFileType) : base("提示", "没有创建 " + aFileType + " 报告的权限，请开通报告权限。")
        {
        }
    }

    /// <summary>
    /// 报告已生成
    /// </summary>
    public class CloudReportSuccessWindow : ReportNoticeWindow
    {
        public CloudReportSuccessWindow() : base("提示", "报告已生成。")
        {
        }
    }
}
