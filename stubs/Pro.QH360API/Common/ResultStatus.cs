// Stand-in for the ad platform's API client: the status of a call's result.

namespace Pro.QH360API.Common
{
    /// <summary>
    /// 接口调用结果状态
    /// </summary>
    public enum ResultStatus
    {
        /// <summary>
        /// 全部成功
        /// </summary>
        Success = 0,

        /// <summary>
        /// 批量调用中部分成功，失败项在 Failures 中
        /// </summary>
        PartialSuccess = 1,

        /// <summary>
        /// 调用失败（授权、参数或对象不存在）
        /// </summary>
        Failure = 2,

        /// <summary>
        /// 调用时出现异常（存储无法读写等）
        /// </summary>
        Exception = 3
    }

    /// <summary>
    /// 报告设备类型（请求中的 type 值）
    /// </summary>
    public enum ReportDeviceType
    {
        PC,
        Mobile,
        All
    }

    /// <summary>
    /// 报告级别（请求中的 level 值）
    /// </summary>
    public enum ReportLevel
    {
        account,
        creative,
        Sublink,
        keyword
    }
}
