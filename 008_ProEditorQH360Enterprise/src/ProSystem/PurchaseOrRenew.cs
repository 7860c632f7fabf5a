using System;
using System.Windows;
using System.Windows.Controls;
using Privonex.MainSDK.Models;
using Pro.EditorQH360Enterprise.Config;
using Pro.EditorQH360Enterprise.Manager;

namespace Pro.EditorQH360Enterprise.ProSystem
{
    /// <summary>
    /// 购买或续费：显示本产品的权限与到期日，"购买/续费" 打开付款窗口
    /// </summary>
    public class PurchaseOrRenew : Window
    {
        private readonly TextBlock mStatus = new TextBlock() { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) };

        public PurchaseOrRenew()
        {
            Title = "购买/续费";
            Width = 320;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Button _Pay = new Button() { Content = "购买/续费", Padding = new Thickness(16, 4, 16, 4), HorizontalAlignment = HorizontalAlignment.Right };
            _Pay.Click += (s, e) =>
            {
                PaymentManager.ShowPaymentWindow("购买续费");
                ShowStatus();
            };
            StackPanel _Panel = new StackPanel() { Margin = new Thickness(16) };
            _Panel.Children.Add(mStatus);
            _Panel.Children.Add(_Pay);
            Content = _Panel;
            ShowStatus();
        }

        private void ShowStatus()
        {
            ResPermissions _Permission = null;
            if (PaymentManager.HasPermission(ProductConfig.ExecProductType) && UserManager.CurrrentPermission.TryGetValue(ProductConfig.ExecProductType, out _Permission))
                mStatus.Text = "当前权限：" + _Permission.PerName + Environment.NewLine + "到期日：" + _Permission.EDate.ToString("yyyy-MM-dd");
            else
                mStatus.Text = "当前没有有效的权限。";
        }
    }
}
