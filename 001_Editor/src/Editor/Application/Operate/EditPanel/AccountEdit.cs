using Editor.Application.Logging;
using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Pro.Common;
using Pro.ExControls.Windows;
using Pro.QH360API.Common;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 账户页的编辑栏：账户信息、状态，预算与排除IP的修改（直接提交到平台）
    /// </summary>
    public class AccountEdit : UserControl
    {
        public TextBlock Text_Info { get; } = new TextBlock() { Margin = new Thickness(0, 0, 0, 4) };

        public TextBlock Text_Status { get; } = new TextBlock() { Margin = new Thickness(0, 0, 0, 4) };

        public TextBox TextBox_Budget { get; } = new TextBox() { Width = 120 };

        public Button Button_Budget { get; } = new Button() { Content = "修改预算", Margin = new Thickness(4, 0, 0, 0) };

        public TextBox TextBox_ExcludeIps { get; } = new TextBox() { Width = 320 };

        public Button Button_ExcludeIps { get; } = new Button() { Content = "修改排除IP", Margin = new Thickness(4, 0, 0, 0) };

        public AccountEdit()
        {
            StackPanel _Panel = new StackPanel() { Margin = new Thickness(0, 0, 0, 4) };
            _Panel.Children.Add(this.Text_Info);
            _Panel.Children.Add(this.Text_Status);
            _Panel.Children.Add(Row("预算", this.TextBox_Budget, this.Button_Budget));
            _Panel.Children.Add(Row("排除IP", this.TextBox_ExcludeIps, this.Button_ExcludeIps));
            this.Content = _Panel;
        }

        private static StackPanel Row(string aTitle, UIElement aBox, UIElement aButton)
        {
            StackPanel _Row = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 4) };
            _Row.Children.Add(new TextBlock() { Text = aTitle, Width = 60 });
            _Row.Children.Add(aBox);
            _Row.Children.Add(aButton);
            return _Row;
        }
    }

    /// <summary>
    /// 账户编辑栏的处理：载入账户行（本地库），预算与排除IP经 BAccount 提交到平台
    /// </summary>
    public class AccountEditHelper
    {
        private readonly AccountEdit mControl;

        private DBKey mKey;

        public AccountEditHelper(AccountEdit aControl)
        {
            this.mControl = aControl;
            this.mControl.Button_Budget.Click += (aSender, aArgs) => this.Submit(aKey =>
            {
                double _Budget;
                return double.TryParse(this.mControl.TextBox_Budget.Text, out _Budget) ? BAccount.EditBudgetOnline(aKey, _Budget) : null;
            });
            this.mControl.Button_ExcludeIps.Click += (aSender, aArgs) =>
            {
                string _Ips = this.mControl.TextBox_ExcludeIps.Text;
                this.Submit(aKey => BAccount.EditExcludeIpsOnline(aKey, _Ips));
            };
        }

        public void ToClear()
        {
            this.mKey = null;
            InvokeHelper.Invoke(this.mControl, () =>
            {
                this.mControl.Text_Info.Text = string.Empty;
                this.mControl.Text_Status.Text = string.Empty;
                this.mControl.TextBox_Budget.Text = string.Empty;
                this.mControl.TextBox_ExcludeIps.Text = string.Empty;
            });
        }

        /// <summary>
        /// 载入账户（本地库中的账户行）
        /// </summary>
        public void ToLoadData(DBKey aKey)
        {
            this.mKey = aKey;
            MAccount _Account = BAccount.GetByAccountID(aKey);
            InvokeHelper.Invoke(this.mControl, () =>
            {
                if (_Account == null)
                {
                    this.mControl.Text_Info.Text = aKey.Key;
                    return;
                }
                this.mControl.Text_Info.Text = string.Format("{0}  {1}  余额：{2}", _Account.Name, _Account.ComName, _Account.Balance);
                this.mControl.Text_Status.Text = _Account.OnlineStatus.GetAttachBinderData();
                this.mControl.TextBox_Budget.Text = _Account.Budget.ToString();
                this.mControl.TextBox_ExcludeIps.Text = _Account.ExcludeIps;
            });
        }

        /// <summary>
        /// 显示账户的状态（登录、配额等由宿主检查得出）
        /// </summary>
        public void ToSetStatus(DBKey aKey, EOnlineStatus aStatus)
        {
            if (this.mKey != null && aKey != null && this.mKey.Key == aKey.Key)
            {
                InvokeHelper.Invoke(this.mControl, () => this.mControl.Text_Status.Text = aStatus.GetAttachBinderData());
            }
        }

        /// <summary>
        /// 在后台提交，失败时显示平台的消息，成功后重新载入
        /// </summary>
        private void Submit(Func<DBKey, APIResult> aSubmit)
        {
            DBKey _Key = this.mKey;
            if (_Key == null)
            {
                return;
            }
            this.mControl.IsEnabled = false;
            Task.Run(() =>
            {
                try
                {
                    APIResult _Result = aSubmit(_Key);
                    if (_Result == null || _Result.Status != ResultStatus.Success)
                    {
                        InvokeHelper.Invoke(this.mControl, () => MessageDialog.Show(_Result == null ? "输入有误" : APIFailureHelper.GetFailureMessage(_Result.Failures), "提示"));
                    }
                    this.ToLoadData(_Key);
                }
                catch (Exception ex)
                {
                    EditorLogger.Logger.Print.Error(ex);
                }
                InvokeHelper.Invoke(this.mControl, () => this.mControl.IsEnabled = true);
            });
        }
    }
}
