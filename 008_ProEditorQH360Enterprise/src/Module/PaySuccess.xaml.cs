/*
 * Popup window whose close button closes it; the handler is attached after InitializeComponent,
 * and an exception thrown during Close is logged instead of escaping the click handler.
 */
using Pro.ExControls.Windows;
using System;

namespace Pro.EditorQH360Enterprise.Module
{
    /// <summary>
    /// PaySuccess.xaml 的交互逻辑
    /// </summary>
    public partial class PaySuccess : PopupWindow
    {
        string mContent = string.Empty;
        public PaySuccess()
        {
            InitializeComponent();
            this.Button_Close.Click += (a, b) =>
            {
                try
                {
                    this.Close();
                }
                catch (Exception ex)
                {
                    Log.Print.Error("关闭了!!!!", ex);
                }
            };
        }
    }
}
