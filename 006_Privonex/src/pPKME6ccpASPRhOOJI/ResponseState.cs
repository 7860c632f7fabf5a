namespace pPKME6ccpASPRhOOJI
{
    /// <summary>
    /// 请求结果状态：失败时由WebExceptionStatus直接转换而来，故取值与之相同（0为成功）
    /// </summary>
    internal enum ResponseState
    {
        /// <summary>
        /// 尚未请求
        /// </summary>
        ALL = -1,

        /// <summary>
        /// 成功
        /// </summary>
        HTTP_SUCCESS = 0,

        /// <summary>
        /// 未知错误
        /// </summary>
        UnknownError = 16
    }
}
