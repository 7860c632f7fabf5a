using System;
using System.Windows;
using System.Windows.Threading;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 在界面线程上执行：用对象自己的 Dispatcher（不是界面对象时用当前程序的），都没有时就地执行
    /// </summary>
    public static class InvokeHelper
    {
        private static Dispatcher GetDispatcher(object aObj)
        {
            DispatcherObject _Obj = aObj as DispatcherObject;
            if (_Obj != null)
            {
                return _Obj.Dispatcher;
            }
            return Application.Current == null ? null : Application.Current.Dispatcher;
        }

        /// <summary>
        /// 同步执行（经 Dispatcher）
        /// </summary>
        public static void Invoke(object aObj, Action aAction, DispatcherPriority aPriority = DispatcherPriority.Normal)
        {
            Dispatcher _Dispatcher = GetDispatcher(aObj);
            if (_Dispatcher == null)
            {
                aAction();
                return;
            }
            _Dispatcher.Invoke(aAction, aPriority);
        }

        /// <summary>
        /// 同步执行：已在界面线程上时直接执行
        /// </summary>
        public static void InvokeOnCheck(object aObj, Action aAction, DispatcherPriority aPriority = DispatcherPriority.Normal)
        {
            Dispatcher _Dispatcher = GetDispatcher(aObj);
            if (_Dispatcher == null || _Dispatcher.CheckAccess())
            {
                aAction();
                return;
            }
            _Dispatcher.Invoke(aAction, aPriority);
        }

        /// <summary>
        /// 异步执行（排入 Dispatcher 队列，不等待）
        /// </summary>
        public static void BeginInvoke(object aObj, Action aAction, DispatcherPriority aPriority = DispatcherPriority.Normal)
        {
            Dispatcher _Dispatcher = GetDispatcher(aObj);
            if (_Dispatcher == null)
            {
                aAction();
                return;
            }
            _Dispatcher.BeginInvoke(aAction, aPriority);
        }
    }
}
