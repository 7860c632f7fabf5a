/*
 * Four databases, numbered 0 to 3: editor, report, user and operation log.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum EDBType
    {
        [AttachBinderData("编辑器数据库")]
        EditorDB,
        [AttachBinderData("报告数据库")]
        EditorReport,
        [AttachBinderData("用户数据库")]
        EditorUser,
        [AttachBinderData("操作日志数据库")]
        EditorLog
    }
}
