using System.Windows;
using System.Windows.Controls;

namespace Pro.EditorQH360Enterprise.Controls.Account
{
    /// <summary>
    /// 帐户备注：确定后 ReturnResult 为 true，ReturnData 为备注
    /// </summary>
    public class AccountSetRemark : Window
    {
        public bool ReturnResult { get; private set; }

        public string ReturnData { get; private set; }

        private readonly TextBox mRemark = new TextBox() { MaxLength = 100, Margin = new Thickness(0, 4, 0, 8) };

        public AccountSetRemark(string aRemark)
        {
            Title = "备注";
            Width = 320;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            mRemark.Text = aRemark ?? "";
            Button _OK = new Button() { Content = "确定", IsDefault = true, Padding = new Thickness(16, 4, 16, 4), HorizontalAlignment = HorizontalAlignment.Right };
            _OK.Click += (s, e) =>
            {
                ReturnData = mRemark.Text.Trim();
                ReturnResult = true;
                Close();
            };
            StackPanel _Panel = new StackPanel() { Margin = new Thickness(16) };
            _Panel.Children.Add(new TextBlock() { Text = "备注" });
            _Panel.Children.Add(mRemark);
            _Panel.Children.Add(_OK);
            Content = _Panel;
        }
    }
}
