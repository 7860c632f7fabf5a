namespace Privonex.Startup.MyEnum
{
    /// <summary>
    /// Values are implicit, from Success as 0 to WebFailure as 5; inserting or reordering members
    /// renumbers every later one.
    /// </summary>
    public enum EResultStatus
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success,

        /// <summary>
        /// 部分成功，系统异常或软件异常
        /// </summary>
        SuccessWithFailure,
        /// <summary>
        /// 失败
        /// </summary>
        Failure,

        /// <summary>
        /// 系統異常
        /// </summary>
        SystemFailure,

        /// <summary>
        /// 軟件異常
        /// </summary>
        SoftFailure,

        /// <summary>
        /// WEB异常
        /// </summary>
        WebFailure
    }
}
