using System.Windows.Threading;

namespace Pro.Common
{
    /// <summary>
    /// 刷新页面：处理当前线程消息队列中等待的界面消息
    /// </summary>
    public static class DoEventHelper
    {
        /// <summary>
        /// 刷新页面
        /// </summary>
        public static void DoEvent()
        {
            DispatcherFrame _Frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), _Frame);
            Dispatcher.PushFrame(_Frame);
        }

        /// <summary>
        /// 退出刷新
        /// </summary>
        private static object ExitFrames(object aFrame)
        {
            ((DispatcherFrame)aFrame).Continue = false;
            return null;
        }
    }
}
