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

        /// <summary>
        /// 校验通过的结果
        /// </summary>
        public static ValidResult GetValidationResult()
        {
            return new ValidResult();
        }

        /// <summary>
        /// 带错误码的校验结果
        /// </summary>
        public static ValidResult GetValidationResult(long aCode)
        {
            return new ValidResult() { IsError = true, ErrorCode = aCode, Message = GetErrorMessage(aCode) };
        }
    }
}
