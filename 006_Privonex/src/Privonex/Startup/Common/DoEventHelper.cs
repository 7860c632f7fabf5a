/*
 * Lets the UI catch up during long work on the dispatcher thread: DoEvent posts a
 * Background-priority callback and runs a nested frame, which processes higher-priority work such
 * as rendering and input until ExitFrames ends it.
 */
using System.Windows.Threading;

namespace Privonex.Startup.Common
{
    public class DoEventHelper
    {
        /// <summary>
        /// 刷新页面
        /// </summary>
        public static void DoEvent()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), frame);
            Dispatcher.PushFrame(frame);
        }

        //退出刷新
        private static object ExitFrames(object obj)
        {
            ((DispatcherFrame)obj).Continue = false;
            return null;
        }
    }
}
