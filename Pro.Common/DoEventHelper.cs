using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;

namespace Pro.Common
{
    /// <summary>
    /// 刷新页面：在界面线程上处理 Dispatcher 中排队的消息；线程的同步上下文不是 Dispatcher 的（后台线程）时什么也不做
    /// </summary>
    public static class DoEventHelper
    {
        public static void DoEvent()
        {
            SynchronizationContext _Context = SynchronizationContext.Current;
            if (_Context == null || _Context.GetType().Name != "DispatcherSynchronizationContext")
            {
                return;
            }
            PushFrame();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void PushFrame()
        {
            Dispatcher _Dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            if (_Dispatcher == null)
            {
                return;
            }
            DispatcherFrame _Frame = new DispatcherFrame();
            _Dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), _Frame);
            Dispatcher.PushFrame(_Frame);
        }

        //退出刷新
        private static object ExitFrames(object aFrame)
        {
            ((DispatcherFrame)aFrame).Continue = false;
            return null;
        }
    }
}
