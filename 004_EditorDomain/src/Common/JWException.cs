using System;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 编辑器的业务异常：出错的对象与错误类别
    /// </summary>
    public class JWException : Exception
    {
        public JWException(TargetTypeEnum aTarget, AppErrorEnum aError, Exception aInner = null)
            : base(aTarget + ": " + aError, aInner)
        {
            this.Target = aTarget;
            this.Error = aError;
        }

        public TargetTypeEnum Target { get; }

        public AppErrorEnum Error { get; }
    }

    /// <summary>
    /// 出错的对象
    /// </summary>
    public enum TargetTypeEnum
    {
        Library,
        Database_SQLite
    }

    /// <summary>
    /// 错误类别
    /// </summary>
    public enum AppErrorEnum
    {
        ParameterNull,
        DBError
    }
}
