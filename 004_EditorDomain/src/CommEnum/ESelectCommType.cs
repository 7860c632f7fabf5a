/*
 * Query detail level: Lite is 0, Default is 1 and Full is 2.
 */
namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 数据查询级别
    /// </summary>
    public enum ESelectCommType
    {
        Lite,
        Default,
        Full
    }
}
