using pPKME6ccpASPRhOOJI;

namespace x1PmknMTNYmjXjJsM9
{
    /// <summary>
    /// 请求结果状态常量
    /// </summary>
    internal static class EFromHttpStatusCode
    {
        /// <summary>
        /// 请求成功
        /// </summary>
        internal const ResponseState WebOk = ResponseState.HTTP_SUCCESS;
    }
}
