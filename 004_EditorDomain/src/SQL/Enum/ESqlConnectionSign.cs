/*
 * Condition joiner for SQL filters: OR is 0 and And is 1.
 */
using Pro.Common;

namespace Editor.Domain.SQL.Enum
{
    /// <summary>
    /// 条件连接符
    /// </summary>
    public enum ESqlConnectionSign
    {
        [AttachBinderData("或")]
        OR,
        [AttachBinderData("且")]
        And
    }
}
