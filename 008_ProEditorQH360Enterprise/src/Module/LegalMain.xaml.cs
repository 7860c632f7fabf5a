/*
 * User control that only wires its disclaimer button to a dialog showing the disclaimer text. The
 * handler is attached after InitializeComponent, and an exception from showing the dialog is
 * logged and does not escape the click.
 */
using Editor.Application;
using Pro.EditorQH360Enterprise.Manager;
using Pro.ExControls.Windows;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Pro.EditorQH360Enterprise.Module
{
    /// <summary>
    /// LegalMain.xaml 的交互逻辑
    /// </summary>
    public partial class LegalMain : UserControl
    {
        public LegalMain()
        {
            InitializeComponent();
            this.Button_Disclaimer.Click += (a, b) =>
            {
                try
                {
                    MessageDialog.Show($"窗口显示有些混乱的情况，请继续调整。{Environment.NewLine}即：重新绘制窗口，但窗口文件正式上线前需要使用原图片。" ,"免责声明");
                }
                catch (Exception ex)
                {
                    Log.Print.Error(ex);
                }
            };
        }
    }
}
