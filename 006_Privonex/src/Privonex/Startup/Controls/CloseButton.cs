/*
 * Passes a click on Button_Close to the CloseCallback set by the host, so the control closes
 * nothing itself. Any exception thrown while wiring the handler or running the callback is logged
 * through MyLog and not rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Privonex.Startup.Log;

namespace Privonex.Startup.Controls
{
    /// <summary>
    /// 关闭按钮
    /// </summary>
    public partial class CloseButton : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CloseButton()
        {
            InitializeComponent();

            // This must come after InitializeComponent, which creates Button_Close from the XAML;
            // before that call the field is null.
            InitCloseButtonEvent();
        }

        #region 事件处理
        /// <summary>
        /// 初始化关闭按钮事件
        /// </summary>
        void InitCloseButtonEvent()
        {
            try
            {
                Button_Close.Click += CloseButton_Click;
            }
            catch (Exception exce)
            {
                MyLog.Log("<CloseButton>初始化关闭按钮事件", exce);
            }
        }

        /// <summary>
        /// 关闭按钮被点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // If the host's callback throws, the exception is logged here and goes no further than
            // this click handler.
            try
            {
                //如果关闭回调存在，执行回调
                if (CloseCallback != null)
                    CloseCallback();
            }
            catch (Exception exce)
            {
                MyLog.Log("<CloseButton>关闭按钮被点击", exce);
            }
        }
        #endregion

        /// <summary>
        /// 关闭回调
        /// </summary>
        public Action CloseCallback;
    }
}
