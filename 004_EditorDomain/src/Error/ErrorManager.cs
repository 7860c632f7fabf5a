using System.Collections.Generic;

namespace Editor.Domain.Error
{
    /// <summary>
    /// 错误码与错误信息
    /// </summary>
    public class ErrorManager
    {
        /// <summary>
        /// 错误码表（代码库中没有错误码文本，表为空）
        /// </summary>
        private static readonly Dictionary<long, string> _Messages = new Dictionary<long, string>();

        public static bool ExistErrorCode(long aCode)
        {
            return _Messages.ContainsKey(aCode);
        }

        public static string GetErrorMessage(long aCode)
        {
            string _Message;
            return _Messages.TryGetValue(aCode, out _Message) ? _Message : "";
        }
    }
}
