using Editor.DalInterface.EditorUser;
using Editor.DalSQLite.Basic;

namespace Editor.DalSQLite.EditorUser
{
    /// <summary>
    /// 表 JW_User 的数据访问（SQLite）
    /// </summary>
    public class DUser : DBasic, IUser
    {
    }
}
