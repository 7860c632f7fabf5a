namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 号码性质（电话的 TypeFlag 列；0 为普通号码）
    /// </summary>
    public enum EPhoneTypeFlags
    {
        /// <summary>
        /// 旧号码
        /// </summary>
        oldPhone = 1,
        /// <summary>
        /// 排除的号码
        /// </summary>
        excludePhone = 2
    }
}
