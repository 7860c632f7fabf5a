/*
 * SQL sort direction: Asc is 0 and Desc is 1.
 */
using Pro.Common;

namespace Editor.Domain.SQL.Enum
{
    /// <summary>
    /// 升序还是降序
    /// </summary>
    public enum ESqlOrder
    {
        [AttachBinderData("正序排列")]
        Asc,
        [AttachBinderData("倒序排列")]
        Desc
    }
}
