using System;

namespace Pro.EditorQH360Enterprise.Common
{
    /// <summary>
    /// 依次执行一组动作：一个动作出错只记日志，后面的照常执行
    /// </summary>
    public static class NewParallel
    {
        public static void SerialInvoke(Action[] aActions)
        {
            if (aActions == null)
                return;
            foreach (Action _Action in aActions)
            {
                try
                {
                    _Action?.Invoke();
                }
                catch (Exception ex)
                {
                    Log.Print.Error("SerialInvoke", ex);
                }
            }
        }
    }
}
