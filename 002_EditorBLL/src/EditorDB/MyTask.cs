using System;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// AdvUploadHelper 分批处理的结果
    /// </summary>
    public class MyTask
    {
        public MyTaskResult Result { get; } = new MyTaskResult();
    }

    /// <summary>
    /// 分批处理是否完成（已提交），失败时的异常
    /// </summary>
    public class MyTaskResult
    {
        public bool IsSucceed;

        public Exception Exp;
    }
}
