using System.Linq;
using System.Windows;

namespace Pro.ExControls.Windows
{
    /// <summary>
    /// 消息对话框
    /// </summary>
    public static class MessageDialog
    {
        /// <summary>
        /// 显示消息（确定按钮）
        /// </summary>
        public static MessageBoxResult Show(string aText)
        {
            return Show(aText, string.Empty, MessageBoxButton.OK);
        }

        /// <summary>
        /// 显示带标题的消息（确定按钮）
        /// </summary>
        public static MessageBoxResult Show(string aText, string aTitle)
        {
            return Show(aText, aTitle, MessageBoxButton.OK);
        }

        /// <summary>
        /// 显示消息，返回点击的按钮
        /// </summary>
        public static MessageBoxResult Show(string aText, string aTitle, MessageBoxButton aButton)
        {
            Application _App = Application.Current;
            // Callers on worker threads are marshalled to the UI thread.
            if (_App != null && !_App.Dispatcher.CheckAccess())
            {
                return _App.Dispatcher.Invoke(() => Show(aText, aTitle, aButton));
            }
            MessageWindow _Window = new MessageWindow { Desc = aText, Title = aTitle, ButtonType = aButton };
            if (_App != null)
            {
                Window _Owner = _App.Windows.OfType<Window>().FirstOrDefault(aItem => aItem.IsActive) ?? _App.MainWindow;
                if (_Owner != null && _Owner != _Window && _Owner.IsVisible)
                {
                    _Window.Owner = _Owner;
                }
                else
                {
                    _Window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }
            _Window.ShowDialog();
            return _Window.Result;
        }
    }
}
